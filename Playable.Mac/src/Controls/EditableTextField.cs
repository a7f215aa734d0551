/*
 * Lets a text field act on the standard editing shortcuts while it has focus: Command with X, C,
 * V, Z or A, and Command-Shift-Z, become cut, copy, paste, undo, select-all and redo actions. Each
 * action is sent to the responder chain. A shortcut that no responder takes goes on to the default
 * key-equivalent handling.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using Playable.Mac.Events;

namespace Playable.Mac.Controls
{
    [Register("EditableTextField")]
    public class EditableTextField : NSTextField
    {
        public EditableTextField(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// A null target in SendAction makes the application search for a handler starting at the
        /// first responder. SendAction returns false when no responder handles the action, and the
        /// shortcut then falls through instead of being swallowed.
        /// </summary>
        public override bool PerformKeyEquivalent(NSEvent @event)
        {
            // Only key-down events are translated; every other event type goes straight to the
            // base handling.
            if (@event.Type != NSEventType.KeyDown)
                return base.PerformKeyEquivalent(@event);

            if (CurrentKeyModifiers.IsCommandKeyOnly(@event))
            {
                switch (@event.CharactersIgnoringModifiers)
                {
                    case "x":
                        if (NSApplication.SharedApplication.SendAction(new Selector("cut:"), null, this))
                            return true;
                        break;

                    case "c":
                        if (NSApplication.SharedApplication.SendAction(new Selector("copy:"), null, this))
                            return true;
                        break;

                    case "v":
                        if (NSApplication.SharedApplication.SendAction(new Selector("paste:"), null, this))
                            return true;
                        break;

                    case "z":
                        if (NSApplication.SharedApplication.SendAction(new Selector("undo:"), null, this))
                            return true;
                        break;

                    case "a":
                        if (NSApplication.SharedApplication.SendAction(new Selector("selectAll:"), null, this))
                            return true;
                        break;
                }
            }
            else if (CurrentKeyModifiers.IsCommandShiftKeysOnly(@event))
            {
                // CharactersIgnoringModifiers still reflects Shift, so Command-Shift-Z arrives as
                // an uppercase "Z" and not "z".
                switch (@event.CharactersIgnoringModifiers)
                {
                    case "Z":
                        if (NSApplication.SharedApplication.SendAction(new Selector("redo:"), null, this))
                            return true;
                        break;
                }
            }

            // Reached for unmatched keys, other modifier combinations, or an action no responder
            // handled.
            return base.PerformKeyEquivalent(@event);
        }
    }
}
