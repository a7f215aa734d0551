/*
 * Converts modifier state both ways between AppKit's NSEventModifierMask and the app's
 * ModifierKeys, covering Control, Alt, Shift and Command only. Each direction ORs together one
 * result flag for every source flag that is fully set, and anything else is dropped.
 */
using AppKit;
using Playable.Application.Input;

namespace Playable.Mac.Events
{
    public static class KeyModifiers
    {
        public static ModifierKeys GetModifierKeys(this NSEventModifierMask flags)
        {
            return GetModifierKey(flags, NSEventModifierMask.ControlKeyMask, ModifierKeys.Control) |
                   GetModifierKey(flags, NSEventModifierMask.AlternateKeyMask, ModifierKeys.Alt) |
                   GetModifierKey(flags, NSEventModifierMask.ShiftKeyMask, ModifierKeys.Shift) |
                   GetModifierKey(flags, NSEventModifierMask.CommandKeyMask, ModifierKeys.Command);
        }

        /// <summary>
        /// E.g. Command, Shift and Caps Lock become Shift | Command, with Caps Lock dropped because
        /// it has no mapping.
        /// </summary>
        private static ModifierKeys GetModifierKey(NSEventModifierMask flags, NSEventModifierMask from, ModifierKeys to)
        {
            if ((flags & from) != from)
            {
                return ModifierKeys.None;
            }

            return to;
        }

        public static NSEventModifierMask GetModifierMask(this ModifierKeys modifierKeys)
        {
            return GetModifierMask(modifierKeys, ModifierKeys.Control, NSEventModifierMask.ControlKeyMask) |
                   GetModifierMask(modifierKeys, ModifierKeys.Alt, NSEventModifierMask.AlternateKeyMask) |
                   GetModifierMask(modifierKeys, ModifierKeys.Shift, NSEventModifierMask.ShiftKeyMask) |
                   GetModifierMask(modifierKeys, ModifierKeys.Command, NSEventModifierMask.CommandKeyMask);
        }

        /// <summary>
        /// The reverse mapping; ModifierKeys.None gives NSEventModifierMask.None because no check
        /// passes.
        /// </summary>
        private static NSEventModifierMask GetModifierMask(ModifierKeys modifierKeys, ModifierKeys from,
            NSEventModifierMask to)
        {
            if ((modifierKeys & from) != from)
            {
                return NSEventModifierMask.None;
            }

            return to;
        }
    }
}
