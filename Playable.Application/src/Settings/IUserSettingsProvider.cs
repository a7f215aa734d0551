/*
 * Exposes the current user settings object and a Save call for it.
 */
namespace Playable.Application.Settings
{
    public interface IUserSettingsProvider
    {
        IUserSettings Settings { get; }

        void Save();
    }
}
