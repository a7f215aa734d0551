/*
 * Maps key gestures to handlers and runs the matching handler for a key event on the main thread.
 * Commands register each of their gestures, and plain actions are wrapped so they always report
 * the event as handled. ProcessKeyEvent turns the event into a gesture through KeyMap and the
 * modifier flags, drops gestures KeyGestureAvailability rejects, and returns whether a handler
 * took the event.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Playable.Application.Commands;
using Playable.Application.Input;
using Playable.Common.Logging;
using Playable.macOS.Services;

namespace Playable.Mac.Events
{
    internal class KeyActionMapper
    {
        private readonly Dictionary<KeyGesture, Func<bool>> _keyGestureActions
            = new Dictionary<KeyGesture, Func<bool>>();

        public void AddKeyMappings(params ApplicationCommand[] commands)
        {
            foreach (var command in commands)
            {
                foreach (var keyGesture in command.KeyGestures)
                {
                    AddKeyMapping(keyGesture, new Action(command.Execute));
                }
            }
        }

        public void AddKeyMapping(KeyGesture keyGesture, Action action)
        {
            // Dictionary.Add throws on a gesture already present, so each gesture can be
            // registered only once across both overloads.
            _keyGestureActions.Add(keyGesture, () =>
            {
                action();
                return true;
            });
        }

        public void AddKeyMapping(KeyGesture keyGesture, Func<bool> func)
        {
            _keyGestureActions.Add(keyGesture, func);
        }

        public bool ProcessKeyEvent(NSEvent theEvent)
        {
            var keyGesture = GetKeyGestureOrNull(theEvent);
            if (!keyGesture.HasValue)
            {
                return false;
            }

            if (!KeyGestureAvailability.IsAvailableForUse(keyGesture.Value))
            {
                return false;
            }

            if (!_keyGestureActions.TryGetValue(keyGesture.Value, out var action))
            {
                return false;
            }

            // Read after InvokeOnMain returns; it stays true unless the handler has run and
            // returned false by then.
            var result = true;

            TaskRunner.Instance.InvokeOnMain(() =>
            {
                Log.Instance.Information($"Invoking action for key gesture {keyGesture.Value.GetDescription()}");
                result = action();
            });

            return result;
        }

        public static KeyGesture? GetKeyGestureOrNull(NSEvent theEvent)
        {
            var maybeKey = KeyMap.GetKeyOrNull(theEvent.KeyCode);
            if (!maybeKey.HasValue)
            {
                return null;
            }

            // Only Control, Alt, Shift and Command are carried over, so other flags such as Caps
            // Lock do not change the gesture.
            var modifierKeys = theEvent.ModifierFlags.GetModifierKeys();

            return new KeyGesture(maybeKey.Value, modifierKeys);
        }
    }
}
