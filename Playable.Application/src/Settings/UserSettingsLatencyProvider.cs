/*
 * Gives the audio services the user's latency setting in seconds, reading it in milliseconds on
 * each access: 250 becomes 0.25.
 */
using Playable.Application.Settings;
using Playable.Services.Audio;

namespace Playable.Application.Settings
{
    internal class UserSettingsLatencyProvider : ILatencyProvider
    {
        private readonly IUserSettingsProvider _userSettingsProvider;

        public UserSettingsLatencyProvider(IUserSettingsProvider userSettingsProvider)
        {
            _userSettingsProvider = userSettingsProvider;
        }

        public double LatencySeconds => _userSettingsProvider.Settings.Latency / 1000.0;
    }
}
