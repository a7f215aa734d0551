namespace Playable.Application.Input
{
	/// <summary>
	/// A key with its modifiers. Gestures with the same key and modifiers are equal; the default
	/// gesture (Key.None) means no shortcut.
	/// </summary>
	public readonly record struct KeyGesture(Key Key, ModifierKeys ModifierKeys = ModifierKeys.None);
}
