/*
 * Default user-settings values; DefaultWaveColor builds a new colour on each read, so callers
 * never share one instance.
 */
using Playable.Domain;

namespace Playable.Application.Settings
{
    public static class UserSettingsDefaults
    {
        public static Domain.Color DefaultWaveColor => new Domain.Color(0.75f, 0.12f, 0.24f, 1f);

        public static readonly decimal MasterVolume = 1.0m;
    }
}
