using System.Collections.Generic;
using System.Linq;

namespace Playable.Application.Input
{
	public static class KeyGestureText
	{
		/// <summary>
		/// The character the key types, as a menu key equivalent wants it ("." for OemPeriod, "="
		/// for OemPlus); keys without one give AppKit's function-key characters.
		/// </summary>
		public static string GetKeyName(this KeyGesture keyGesture) => keyGesture.Key switch
		{
			>= Key.D0 and <= Key.D9 => ((char)('0' + (keyGesture.Key - Key.D0))).ToString(),
			Key.OemPeriod => ".",
			Key.OemComma => ",",
			Key.OemPlus => "=",
			Key.OemMinus => "-",
			Key.Oem102 => "\\",
			Key.Slash => "/",
			Key.Space => " ",
			Key.Enter => "\r",
			Key.Tab => "\t",
			Key.Escape => "\u001b",
			Key.Delete => "\b",
			Key.Left => "\uF702",
			Key.Right => "\uF703",
			Key.UpArrow => "\uF700",
			Key.DownArrow => "\uF701",
			Key.Home => "\uF729",
			Key.End => "\uF72B",
			_ => keyGesture.Key.ToString()
		};

		/// <summary>
		/// The modifier symbols in macOS order, then the key, for example "⇧⌘S".
		/// </summary>
		public static string GetDescription(this KeyGesture keyGesture)
		{
			var modifiers = keyGesture.ModifierKeys;
			var text = (modifiers.HasFlag(ModifierKeys.Control) ? "⌃" : "") +
				(modifiers.HasFlag(ModifierKeys.Alt) ? "⌥" : "") +
				(modifiers.HasFlag(ModifierKeys.Shift) ? "⇧" : "") +
				(modifiers.HasFlag(ModifierKeys.Command) ? "⌘" : "");

			return text + keyGesture.Key switch
			{
				Key.Space => "Space",
				Key.Enter => "↩",
				Key.Tab => "⇥",
				Key.Escape => "⎋",
				Key.Delete => "⌫",
				Key.Left => "←",
				Key.Right => "→",
				Key.UpArrow => "↑",
				Key.DownArrow => "↓",
				Key.Home => "↖",
				Key.End => "↘",
				_ => keyGesture.GetKeyName()
			};
		}

		public static string GetDescription(this IEnumerable<KeyGesture> keyGestures) =>
			string.Join(", ", keyGestures.Select(g => g.GetDescription()));
	}
}
