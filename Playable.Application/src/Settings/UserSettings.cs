using BrivoTro.Licensing;
using Newtonsoft.Json;
using Playable.Domain;

namespace Playable.Application.Settings
{
    public class UserSettings : IUserSettings
    {
        public bool AutomaticallySaveChanges { get; set; } = true;
        /// <summary>
        /// Defaults come from UserSettingsDefaults so a fresh settings object and a reset agree on
        /// values.
        /// </summary>
        public decimal MasterVolume { get; set; } = UserSettingsDefaults.MasterVolume;
        /// <summary>
        /// Replaced when read: Json.NET would otherwise fill the default colour already here,
        /// whose components are read-only, and the saved colour would be lost.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Domain.Color DefaultWaveColor { get; set; } = UserSettingsDefaults.DefaultWaveColor;
        public string SkipApplicationUpdateVersion { get; set; }
        public string LastAccessedProjectFilePath { get; set; }
        /// <summary>
        /// Latency is held in milliseconds; UserSettingsLatencyProvider divides it by 1000 to get
        /// seconds.
        /// </summary>
        public int Latency { get; set; }
        public bool SkipRecordSessionIntro { get; set; }
        public LicenseDetails LicenseDetails { get; set; }
        public AudioFormat LastUsedExportAudioFormat { get; set; }
        public string LastUsedExportDirectory { get; set; }
        public TimeRangeOption LastUsedExportTimeRangeOption { get; set; }
    }
}
