using System;
using System.Globalization;
using Playable.Application.Files;
using Playable.Application.Licensing.Trial;

namespace Playable.Mac.Services.Licensing
{
    /// <summary>
    /// Keeps the first-run date in a file, as UTC round-trip text like UserDefaultsAppRunInfoStore.
    /// </summary>
    internal abstract class FileAppRunInfoStore : IAppRunInfoStore
    {
        private readonly IFileService _fileService;
        private readonly string _filePath;

        protected FileAppRunInfoStore(IFileService fileService, string filePath)
        {
            _fileService = fileService;
            _filePath = filePath;
        }

        /// <summary>
        /// Null when the file is missing or its text is not a round-trip date.
        /// </summary>
        public DateTime? GetFirstRunDateTime()
        {
            string value = _fileService.ReadAllText(_filePath);
            if (value == null || !DateTime.TryParseExact(value, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime dateTime))
            {
                return null;
            }

            return dateTime;
        }

        public void SetFirstRunDateTime(DateTime value)
        {
            _fileService.WriteAllText(_filePath, value.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
