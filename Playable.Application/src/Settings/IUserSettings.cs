/*
 * Holds per-user preferences, each readable and writable. They cover auto-saving, a skipped update
 * version, the last project path, latency, master volume and skipping the record intro. License
 * details and the default wave colour are stored too, as are the last export format and folder.
 * IUserSettingsProvider exposes this object alongside a Save call.
 */
using BrivoTro.Licensing;
using Playable.Domain;

namespace Playable.Application.Settings
{
    public interface IUserSettings
    {
        // Properties.

        bool AutomaticallySaveChanges { get; set; }

        string SkipApplicationUpdateVersion { get; set; }

        string LastAccessedProjectFilePath { get; set; }

        int Latency { get; set; }

        decimal MasterVolume { get; set; }

        bool SkipRecordSessionIntro { get; set; }

        LicenseDetails LicenseDetails { get; set; }

        Color DefaultWaveColor { get; set; }

        AudioFormat LastUsedExportAudioFormat { get; set; }

        string LastUsedExportDirectory { get; set; }
    }
}
