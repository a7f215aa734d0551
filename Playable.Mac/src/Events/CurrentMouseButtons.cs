/*
 * Reads the global pressed-mouse-button bitmask, where bit 0 is the left button and bit 1 the
 * right.
 */
using AppKit;

namespace Playable.Mac.Events
{
    public static class CurrentMouseButtons
    {
        public static bool IsLeft => (NSEvent.CurrentPressedMouseButtons & 1) != 0;
        public static bool IsRight => (NSEvent.CurrentPressedMouseButtons & 2) != 0;
    }
}
