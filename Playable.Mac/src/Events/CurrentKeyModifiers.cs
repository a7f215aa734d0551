/*
 * Reports which modifier keys are held, either from the global current modifier state or from a
 * given event. The static properties all read CurrentModifierMask, which drops Caps Lock, so the
 * "Only" checks compare the exact remaining set. The event extensions mask only to the
 * device-independent bits and keep Caps Lock, so with Caps Lock on IsCommandKeyOnly and
 * IsCommandShiftKeysOnly return false.
 */
using System;
using System.Linq;
using AppKit;

namespace Playable.Mac.Events
{
    public static class CurrentKeyModifiers
    {
        public static NSEventModifierMask CurrentModifierMask
        {
            get
            {
                // Keeps the device-independent modifier bits, 16 to 31, and drops the
                // device-specific low bits and Caps Lock so that equality checks work.
                return NSEvent.CurrentModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask & ~NSEventModifierMask.AlphaShiftKeyMask;
            }
        }

        /// <summary>
        /// True when no modifier is held; Caps Lock on its own still counts as none.
        /// </summary>
        public static bool IsNone => CurrentModifierMask == 0;

        public static bool HasShift => (CurrentModifierMask & NSEventModifierMask.ShiftKeyMask) > 0;

        public static bool HasControl => (CurrentModifierMask & NSEventModifierMask.ControlKeyMask) > 0; 
        
        public static bool HasCommand => (CurrentModifierMask & NSEventModifierMask.CommandKeyMask) > 0; 

        /// <summary>
        /// With Shift and Command held, HasShift is true but IsShiftOnly is false.
        /// </summary>
        public static bool IsShiftOnly => CurrentModifierMask == NSEventModifierMask.ShiftKeyMask;

        public static bool IsControlOnly => CurrentModifierMask == NSEventModifierMask.ControlKeyMask;

        public static bool IsCommandOnly => CurrentModifierMask == NSEventModifierMask.CommandKeyMask;
        
        public static bool IsCommandKeyOnly(this NSEvent @event)
        {
            return (@event.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask) == NSEventModifierMask.CommandKeyMask;
        }
        
        public static bool IsCommandShiftKeysOnly(this NSEvent @event)
        {
            return (@event.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask) == (NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask);
        }

        /// <summary>
        /// Returns every enum member whose bits are all set in the event's flags, so a zero-valued
        /// member such as None is always included and a combined mask only when all its bits are
        /// set.
        /// </summary>
        public static NSEventModifierMask[] GetModifierMasks(this NSEvent @event)
        {
            return Enum.GetValues(typeof(NSEventModifierMask)).Cast<NSEventModifierMask>()
                .Where(modifierMask => (@event.ModifierFlags & modifierMask) == modifierMask).ToArray();
        }

        /// <summary>
        /// Has needs every bit of mask to be held, so an empty mask gives true; Is needs an exact
        /// match.
        /// </summary>
        public static bool Has(NSEventModifierMask mask)
        {
            return (CurrentModifierMask & mask) == mask;
        }

        public static bool Is(NSEventModifierMask mask)
        {
            return CurrentModifierMask == mask;
        }
    }
}
