/*
 * Names the numeric key codes that key events carry, so handlers can compare keys by name. The
 * names follow physical keys, not typed characters: Equals is also the plus key. The digit codes
 * are out of order, so D0 to D9 cannot be worked out by adding an offset.
 */
namespace Playable.Mac.Events
{
    public enum KeyCode : ushort
    {
        A = 0,
        Backslash = 42,
        Comma = 43,
        C = 8,
        D = 2,
        D0 = 29,
        D1 = 18,
        D2 = 19,
        D3 = 20,
        D4 = 21,
        D5 = 23,
        D6 = 22,
        D7 = 26,
        D8 = 28,
        D9 = 25,
        Del = 117,
        Delete = 51,
        Down = 125,
        E = 14,
        End = 119,
        Enter = 36,
        Equals = 24, // Plus
        Escape = 53,
        F = 3,
        F5 = 96,
        G = 5,
        ForwardSlash = 44,
        Home = 115,
        K = 40,
        L = 37,
        Left = 123,
        M = 46,
        Minus = 27,
        N = 45,
        O = 31,
        P = 35,
        Period = 47,
        Q = 12,
        Right = 124,
        R = 15,
        S = 1,
        Space = 49,
        T = 17,
        Tab = 48,
        Up = 126,
        X = 7
    }
}
