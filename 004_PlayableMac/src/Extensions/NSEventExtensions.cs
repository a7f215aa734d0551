using AppKit;

namespace Playable.Mac.Extensions
{
    public static class NSEventExtensions
    {
        /// <summary>
        /// True only when Shift is the sole flag; any other modifier, or none, gives false.
        /// </summary>
        public static bool IsShiftOnly(this NSEvent @event)
        {
            return @event.ModifierFlags == NSEventModifierMask.ShiftKeyMask;
        }
    }
}
