/*
 * The tabs of the preferences window: general settings and shortcuts.
 */
namespace Playable.Mac.Views.Preferences
{
    public enum PreferencesWindowTab
    {
        General,
        Shortcuts
    }
}
