using AppKit;

namespace Playable.Mac.Extensions
{
    public static class NSEventExtensions
    {
        /// <summary>
        /// True only when Shift is the sole modifier held; the device-dependent bits (left or right
        /// Shift) and Caps Lock are ignored, and any other modifier, or none, gives false.
        /// </summary>
        public static bool IsShiftOnly(this NSEvent @event)
        {
            return (@event.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask & ~NSEventModifierMask.AlphaShiftKeyMask) == NSEventModifierMask.ShiftKeyMask;
        }
    }
}
