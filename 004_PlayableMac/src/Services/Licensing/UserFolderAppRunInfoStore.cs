using System;
using System.Globalization;
using System.IO;
using Playable.Application.Files;
using Playable.Application.Licensing.Trial;

namespace Playable.Mac.Services.Licensing
{
    /// <summary>
    /// Keeps the first-run date in a file in the user's application folder, as UTC round-trip
    /// text like UserDefaultsAppRunInfoStore.
    /// </summary>
    internal class UserFolderAppRunInfoStore : IAppRunInfoStore
    {
        private const string _fileName = ".FirstRun";

        private readonly IFileService _fileService;

        public UserFolderAppRunInfoStore(IFileService fileService)
        {
            _fileService = fileService;
        }

        private string FilePath => Path.Combine(_fileService.DefaultUserApplicationDirectory, _fileName);

        /// <summary>
        /// Null when the file is missing or its text is not a round-trip date.
        /// </summary>
        public DateTime? GetFirstRunDateTime()
        {
            string value = _fileService.ReadAllText(FilePath);
            if (value == null || !DateTime.TryParseExact(value, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime dateTime))
            {
                return null;
            }

            return dateTime;
        }

        public void SetFirstRunDateTime(DateTime value)
        {
            _fileService.WriteAllText(FilePath, value.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
