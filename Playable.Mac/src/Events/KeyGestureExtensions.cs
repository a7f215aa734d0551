/*
 * Builds the AppKit key-equivalent string for a gesture's key, F1 to F12 becoming the single
 * character of their NSFunctionKey code.
 */
using System.Collections.Generic;
using AppKit;
using Playable.Application.Input;

namespace Playable.Mac.Events
{
    public static class KeyGestureExtensions
    {
        private static readonly Dictionary<Key, NSFunctionKey> _functionKeyEquivalents = new Dictionary<Key, NSFunctionKey>
        {
            { Key.F1, NSFunctionKey.F1 },
            { Key.F2, NSFunctionKey.F2 },
            { Key.F3, NSFunctionKey.F3 },
            { Key.F4, NSFunctionKey.F4 },
            { Key.F5, NSFunctionKey.F5 },
            { Key.F6, NSFunctionKey.F6 },
            { Key.F7, NSFunctionKey.F7 },
            { Key.F8, NSFunctionKey.F8 },
            { Key.F9, NSFunctionKey.F9 },
            { Key.F10, NSFunctionKey.F10 },
            { Key.F11, NSFunctionKey.F11 },
            { Key.F12, NSFunctionKey.F12 },
        };

        public static string GetKeyEquivalent(this KeyGesture keyGesture)
        {
            if (!_functionKeyEquivalents.TryGetValue(keyGesture.Key, out var equivalent))
            {
                // Other keys use their lowercase name; the gesture's modifiers are never part of
                // the returned string.
                return keyGesture.GetKeyName().ToLowerInvariant();
            }

            // The function key value cast to char is the character AppKit expects for that key.
            return ((char) equivalent).ToString();
        }
    }
}
