/*
 * Rejects an unmodified Space gesture while the system's full keyboard access setting is on; every
 * other gesture is accepted.
 */
using AppKit;
using Playable.Application.Input;

namespace Playable.Mac.Events
{
    internal class KeyGestureAvailability
    {
        public static bool IsAvailableForUse(KeyGesture keyGesture)
        {
            if (keyGesture.Key == Key.Space && keyGesture.ModifierKeys == ModifierKeys.None &&
                NSApplication.SharedApplication.FullKeyboardAccessEnabled)
            {
                return false;
            }

            return true;
        }
    }
}
