namespace Playable.Application.Input
{
	/// <summary>
	/// Keys by position. The command table names keys as Windows does (D0, Enter, OemPeriod), the
	/// Mac key map as macOS does (Num0, Return, Period); the pairs share one value, so a decoded
	/// key finds the command gesture.
	/// </summary>
	public enum Key
	{
		None = 0,
		A, C, D, E, F, G, K, L, M, N, O, P, Q, R, S, T, X,
		D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Space, Enter, Tab, Escape, Delete, Home, End, Left, Right, UpArrow, DownArrow,
		OemPeriod, OemComma, OemPlus, OemMinus, Oem102, Slash,

		Num0 = D0, Num1 = D1, Num2 = D2, Num3 = D3, Num4 = D4, Num5 = D5, Num6 = D6, Num7 = D7, Num8 = D8, Num9 = D9,
		Return = Enter,
		LeftArrow = Left,
		RightArrow = Right,
		Period = OemPeriod,
		Comma = OemComma,
		Plus = OemPlus,
		Minus = OemMinus,
		Backslash = Oem102
	}
}
