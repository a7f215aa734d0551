/*
 * Flag values for modifier keys, each a power of two so combinations add up, for example
 * Control|Shift equals 1+4=5.
 */
using System;

namespace Playable.Application.Input
{
	[Flags]
	public enum ModifierKeys
    {
		None = 0,
        Control = 1,
        Alt = 2,
        Shift = 4,
        Command = 8
	}
}
