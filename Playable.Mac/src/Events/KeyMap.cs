/*
 * Translates macOS virtual key codes from key events into the app's Key values, giving null for
 * any code not in the table.
 */
using System.Collections.Generic;
using Playable.Application.Input;

namespace Playable.Mac.Events
{
    /// <summary>
    /// Although KeyMap derives from Dictionary, lookups read only the static table, so entries
    /// added to an instance are never consulted.
    /// </summary>
    public class KeyMap : Dictionary<ushort, Key>
    {
        /// <summary>
        /// Codes 117 and 51 both map to Delete, so either yields the same gesture; 96 is the only
        /// function-key code, so other F-keys never produce a gesture.
        /// </summary>
        private static readonly Dictionary<ushort, Key> _keyMap = new Dictionary<ushort, Key>
        {
            { 0, Key.A },
            { 42, Key.Backslash },
            { 8, Key.C },
            { 43, Key.Comma },
            { 2, Key.D },
            { 29, Key.Num0 },
            { 18, Key.Num1 },
            { 19, Key.Num2 },
            { 20, Key.Num3 },
            { 21, Key.Num4 },
            { 23, Key.Num5 },
            { 22, Key.Num6 },
            { 26, Key.Num7 },
            { 28, Key.Num8 },
            { 25, Key.Num9 },
            { 117, Key.Delete },
            { 51, Key.Delete },
            { 125, Key.DownArrow },
            { 14, Key.E },
            { 119, Key.End },
            { 36, Key.Return },
            { 24, Key.Plus },
            { 53, Key.Escape },
            { 3, Key.F },
            { 96, Key.F5 },
            { 44, Key.Slash },
            { 5, Key.G },
            { 115, Key.Home },
            { 40, Key.K },
            { 37, Key.L },
            { 123, Key.LeftArrow },
            { 46, Key.M },
            { 27, Key.Minus },
            { 45, Key.N },
            { 31, Key.O },
            { 35, Key.P },
            { 12, Key.Q },
            { 47, Key.Period },
            { 15, Key.R },
            { 124, Key.RightArrow },
            { 1, Key.S },
            { 49, Key.Space },
            { 17, Key.T },
            { 48, Key.Tab },
            { 126, Key.UpArrow },
            { 7, Key.X }
        };

        /// <summary>
        /// E.g. code 49 gives Space, while 50 is not listed and gives null.
        /// </summary>
        public static Key? GetKeyOrNull(ushort keyCode)
        {
            if (!_keyMap.TryGetValue(keyCode, out var key))
            {
                return null;
            }

            return key;
        }
    }
}
