/*
 * Supplies read-only application settings. These are an app id and debug and developer flags,
 * trial and reminder lengths, and an update notification timeout. Web addresses cover the site,
 * buying, contact, releases and APIs. A download interval and a legacy theming switch complete the
 * set. Durations are TimeSpan values, so they can be added directly to DateTime values such as the
 * first-run time.
 */
using System;

namespace Playable.Application.Settings
{
    public interface IApplicationSettings
    {
        // Properties.

        string AppId { get; }

        bool IsDebug { get; }

        bool IsDeveloperContext { get; }

        TimeSpan TrialLength { get; }

        TimeSpan TrialReminderPeriod { get; }

        TimeSpan UpdateAvailableNotificationTimeout { get; }

        string BrivoTroDomain { get; }

        string BrivoTroWebsiteUrl { get; }

        string PlayableUrl { get; }

        string BuyPageUrl { get; }

        string ContactUrl { get; }

        string PlayableReleaseUrl { get; }

        string BrivoTroApiUrl { get; }

        string PlayableApiUrl { get; }

        string LatestVersionApiUrl { get; }

        TimeSpan PreCloudFileDownloadInterval { get; }

        bool UseLegacyTheming { get; }
    }
}
