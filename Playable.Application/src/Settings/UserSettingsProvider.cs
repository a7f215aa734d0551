/*
 * Loads user settings from a JSON file in the application support folder when constructed and
 * writes them back on Save. Any load problem falls back to default settings.
 */
using Newtonsoft.Json;
using Playable.Application.Files;
using Playable.Common.Logging;
using System;
using System.IO;

namespace Playable.Application.Settings
{
    internal class UserSettingsProvider : IUserSettingsProvider
    {
        public IUserSettings Settings { get; private set; }

        private readonly IFileService _fileService;

        private readonly string _settingsPath;

        public UserSettingsProvider(IFileService fileService, IFolderPathProvider folderPathProvider)
        {
            _fileService = fileService;

            _settingsPath = Path.Combine(folderPathProvider.ApplicationSupportAppFolder, ApplicationSettings.UserSettingsFileName);

            // Loading in the constructor means Settings is set before any caller can read it.
            Load();
        }

        public void Save()
        {
            var text = JsonConvert.SerializeObject(Settings, Formatting.Indented);

            // The whole file is replaced with the current settings.
            _fileService.WriteAllText(_settingsPath, text);
        }

        private void Load()
        {
            // A missing file gives defaults without any read.
            if (!_fileService.FileExists(_settingsPath))
            {
                Settings = new UserSettings();
                return;
            }

            var text = _fileService.ReadAllText(_settingsPath);
            if (text == null)
            {
                Settings = new UserSettings();
                return;
            }

            try
            {
                // Empty text or the JSON literal null deserializes to null, which falls back to
                // defaults.
                Settings = JsonConvert.DeserializeObject<UserSettings>(text) ?? new UserSettings();
            }
            catch (Exception e)
            {
                // Malformed JSON is logged and replaced by defaults; the file itself is left as it
                // was until the next Save.
                Log.Instance.Error(e);
                Settings = new UserSettings();
            }
        }
    }
}
