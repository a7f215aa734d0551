/*
 * Exposes the last used export file type extension from user settings and falls back to the WAV
 * type's extension when none is stored.
 */
using Playable.Application.Files;
using Playable.Application.Settings;
using Playable.Domain;

namespace Playable.Application.Export
{
    internal class ExportSettings : IExportSettings
    {
        private static readonly string _defaultFileTypeExtension = FileTypes.Wav.Extension;
        private readonly IUserSettingsProvider _userSettingsProvider;

        public ExportSettings(IUserSettingsProvider userSettingsProvider)
        {
            _userSettingsProvider = userSettingsProvider;
        }

        public string LastUsedExportFileTypeExtensionOrDefault
        {
            get => _userSettingsProvider.Settings.LastUsedExportAudioFormat?.FileTypeExtension ??
                   _defaultFileTypeExtension;
            // Replaces the stored format with one that holds only the extension; no Save call is
            // made here.
            set => _userSettingsProvider.Settings.LastUsedExportAudioFormat = new AudioFormat
                {FileTypeExtension = value};
        }
    }
}
