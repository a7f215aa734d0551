/*
 * Gathers the application's fixed limits and defaults as constants, plus instance values that
 * depend on the build, the runtime context, the operating system and the environment.
 */
using Flurl;
using Playable.Domain;
using System;

namespace Playable.Application.Settings
{
    public class ApplicationSettings : IApplicationSettings
    {
        public const string ApplicationName = "Playable";
        public const string CompanyName = "BrivoTro";

        public const string UserSettingsFileName = "settings.json";
        public const string ProjectFileNameExtension = "playable";
        public const string ProjectFileNameDottedExtension = "." + ProjectFileNameExtension;

        /// <summary>
        /// Gain range from -96 to 0, with the default at the top of the range.
        /// </summary>
        public const float EqBandMinimumGain = -96f;
        public const float EqBandMaximumGain = 0f;
        public const float EqBandDefaultGain = 0f;
        public const float EqLowFrequency = 20f;
        public const float EqHighFrequency = 20000f;

        public const float EqBandBandwidthOctaveMultiplier = 0.023f;

        public static readonly decimal DefaultMasterVolume = 1.0m;
        /// <summary>
        /// Gains are factors where 1.0 is 100%, so 5.0 allows up to 500%.
        /// </summary>
        public static readonly decimal MaxTrackGain = 5.0m; // 500%
        public static readonly decimal MinTempoPercentage = 10; // 10%
        public static readonly decimal MaxTempoPercentage = 500; // 500%
        public static readonly decimal DefaultTempoPercentage = 100; // 100%
        public static readonly decimal MinTempoIncrementPercentage = -100; // -100%
        public static readonly decimal MaxTempoIncrementPercentage = 100; // 100%
        public static readonly decimal DefaultTempoIncrementPercentage = 1; // 1%
        public const int MinTempoIncrementLoopCount = 1;
        public const int MaxTempoIncrementLoopCount = 10;
        public const int DefaultTempoIncrementLoopCount = 1;

        public const double TimePointSkipDistanceTime = 0.5;

        public const int SnapViewDistance = 7;

        public const int TimeTextDecimalPlaces = 2;

        /// <summary>
        /// 20 ms gives 50 polls of the play position per second.
        /// </summary>
        public static readonly TimeSpan PlayPositionPollingInterval = TimeSpan.FromMilliseconds(20);

        /// <summary>
        /// Upper bound for the latency setting, which the latency provider divides by 1000, so at
        /// most one second.
        /// </summary>
        public const int MaxLatencyMilliseconds = 1000;

        public const double MinimumSelectionViewWidth = 2;

        public const double MinimumViewTimeRangeDuration = 1; // 1s

        public string AppId => "com.brivotro.playable";

        private static bool _isDebug;

        private readonly IRuntimeContext _runtimeContext;
        private readonly Platform.IOperatingSystem _operatingSystem;

        public ApplicationSettings(IRuntimeContext runtimeContext, Platform.IOperatingSystem operatingSystem)
        {
            _runtimeContext = runtimeContext;
            _operatingSystem = operatingSystem;
            SetIsDebug();
        }

        /// <summary>
        /// Conditional("DEBUG") drops calls to this method from builds compiled without DEBUG, so
        /// _isDebug stays false there. The static field is shared by every instance.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static void SetIsDebug() => _isDebug = true;

        public bool IsDebug => _isDebug;
        /// <summary>
        /// True for debug builds or when the runtime context reports a developer.
        /// </summary>
        public bool IsDeveloperContext => IsDebug || _runtimeContext.IsDeveloper;

        /// <summary>
        /// The 5-day reminder period is shorter than the 7-day trial.
        /// </summary>
        public TimeSpan TrialLength => TimeSpan.FromDays(7);
        public TimeSpan TrialReminderPeriod => TimeSpan.FromDays(5);

        public TimeSpan UpdateAvailableNotificationTimeout =>  TimeSpan.FromSeconds(10);

        public string BrivoTroDomain => "brivotro.com";
        public string BrivoTroWebsiteUrl => $"https://{BrivoTroDomain}/";
        /// <summary>
        /// PlayableUrl uses the project file extension constant as its path segment, so changing
        /// that extension also changes every URL built on it, PlayableApiUrl included.
        /// </summary>
        public string PlayableUrl => Url.Combine(BrivoTroWebsiteUrl, ProjectFileNameExtension);

        public string BuyPageUrl => Url.Combine(PlayableUrl, "buy");
        public string ContactUrl => Url.Combine(BrivoTroWebsiteUrl, "contact");
        public string PlayableReleaseUrl => Url.Combine(PlayableUrl, "release");
        public string BrivoTroApiUrl => Url.Combine(BrivoTroWebsiteUrl, "api");
        /// <summary>
        /// The environment variable PLAYABLE_API_URL, where set, points the web API at another server,
        /// such as the local stand-in in stubs/UpdateServer.
        /// </summary>
        public string PlayableApiUrl => Environment.GetEnvironmentVariable("PLAYABLE_API_URL") ??
            Url.Combine(BrivoTroApiUrl, ProjectFileNameExtension);
        /// <summary>
        /// Follows PlayableApiUrl, so an environment override also moves this endpoint.
        /// </summary>
        public string LatestVersionApiUrl => Url.Combine(PlayableApiUrl, "latest-version");

        public TimeSpan PreCloudFileDownloadInterval => TimeSpan.FromSeconds(1);

        /// <summary>
        /// Legacy theming is used exactly when the operating system reports no theming support.
        /// </summary>
        public bool UseLegacyTheming => !_operatingSystem.SupportsTheming;
    }
}
