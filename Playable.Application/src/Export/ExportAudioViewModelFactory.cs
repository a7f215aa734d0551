/*
 * Creates a new export view model for each request, combining the file, settings and format
 * services held here with the track path and time range options passed in.
 */
using Playable.Application.Audio;
using Playable.Application.Files;
using Playable.Application.Settings;
using Playable.Domain;

namespace Playable.Application.Export
{
    internal class ExportAudioViewModelFactory : IExportAudioViewModelFactory
    {
        private readonly IExportFormatProvider _exportFormatProvider;
        private readonly IExportSettings _exportSettings;
        private readonly IFileService _fileService;
        private readonly IUserSettingsProvider _userSettingsProvider;

        public ExportAudioViewModelFactory(IExportFormatProvider exportFormatProvider, IExportSettings exportSettings,
            IFileService fileService, IUserSettingsProvider userSettingsProvider)
        {
            _exportFormatProvider = exportFormatProvider;
            _exportSettings = exportSettings;
            _fileService = fileService;
            _userSettingsProvider = userSettingsProvider;
        }

        public IExportAudioViewModel GetExportAudioViewModel(string sourceTrackFilePath, bool allowSelectionOption,
            TimeRangeOption selectedTimeRangeOption)
        {
            // Each call returns a new instance, so no dialog state survives from one export to the
            // next; directory and type carry over only through user settings.
            return new ExportAudioViewModel(_fileService, _userSettingsProvider,
                sourceTrackFilePath, allowSelectionOption, selectedTimeRangeOption,
                _exportFormatProvider, _exportSettings);
        }
    }
}
