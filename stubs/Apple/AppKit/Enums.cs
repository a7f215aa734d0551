// Stands in for AppKit's enumerations that the Mac code names, with Apple's header values.
using System;

namespace AppKit
{
    public enum NSAlertStyle : ulong { Warning = 0, Informational = 1, Critical = 2 }
    public enum NSAlertButtonReturn : long { First = 1000, Second = 1001, Third = 1002 }
    public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now = 1, Later = 2 }
    public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
    [Flags] public enum NSDragOperation : ulong { None = 0, Copy = 1, Link = 2, Generic = 4, Private = 8, Move = 16, Delete = 32 }
    [Flags] public enum NSLayoutFormatOptions : ulong { None = 0 }
    public enum NSLineBreakMode : ulong { ByWordWrapping = 0, CharWrapping = 1, Clipping = 2, TruncatingHead = 3, TruncatingTail = 4, TruncatingMiddle = 5 }
    public enum NSModalResponse : long { Cancel = 0, OK = 1, Stop = -1000, Abort = -1001, Continue = -1002 }
    [Flags] public enum NSTrackingAreaOptions : ulong { MouseEnteredAndExited = 0x01, MouseMoved = 0x02, CursorUpdate = 0x04, ActiveWhenFirstResponder = 0x10, ActiveInKeyWindow = 0x20, ActiveInActiveApp = 0x40, ActiveAlways = 0x80, InVisibleRect = 0x200 }
    public enum NSViewLayerContentsRedrawPolicy : long { Never = 0, OnSetNeedsDisplay = 1, DuringViewResize = 2, BeforeViewResize = 3 }
    [Flags] public enum NSViewResizingMask : ulong { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }
    public enum NSWindowButton : ulong { CloseButton = 0, MiniaturizeButton = 1, ZoomButton = 2, ToolbarButton = 3, DocumentIconButton = 4 }
    public enum NSWindowOrderingMode : long { Below = -1, Out = 0, Above = 1 }
    [Flags] public enum NSWindowStyle : ulong { Borderless = 0, Titled = 1, Closable = 2, Miniaturizable = 4, Resizable = 8, FullSizeContentView = 1 << 15, FullScreenWindow = 1 << 14 }

    /// <summary>Characters of the function keys (NSEvent.h), as menu key equivalents carry them.</summary>
    public enum NSFunctionKey
    {
        UpArrow = 0xF700, DownArrow = 0xF701, LeftArrow = 0xF702, RightArrow = 0xF703,
        F1 = 0xF704, F2 = 0xF705, F3 = 0xF706, F4 = 0xF707, F5 = 0xF708, F6 = 0xF709, F7 = 0xF70A, F8 = 0xF70B, F9 = 0xF70C, F10 = 0xF70D, F11 = 0xF70E, F12 = 0xF70F,
        Delete = 0xF728, Home = 0xF729, End = 0xF72B, PageUp = 0xF72C, PageDown = 0xF72D
    }

    public enum NSEventType : ulong
    {
        LeftMouseDown = 1, LeftMouseUp = 2, RightMouseDown = 3, RightMouseUp = 4, MouseMoved = 5, LeftMouseDragged = 6, RightMouseDragged = 7,
        MouseEntered = 8, MouseExited = 9, KeyDown = 10, KeyUp = 11, FlagsChanged = 12, ScrollWheel = 22
    }

    [Flags]
    public enum NSEventMask : ulong
    {
        LeftMouseDown = 1 << 1, LeftMouseUp = 1 << 2, RightMouseDown = 1 << 3, RightMouseUp = 1 << 4, MouseMoved = 1 << 5, LeftMouseDragged = 1 << 6, RightMouseDragged = 1 << 7,
        MouseEntered = 1 << 8, MouseExited = 1 << 9, KeyDown = 1 << 10, KeyUp = 1 << 11, FlagsChanged = 1 << 12, ScrollWheel = 1 << 22, AnyEvent = ulong.MaxValue
    }

    /// <summary>Modifier flags of an event (device-independent bits 16-23 of NSEvent.h).</summary>
    [Flags]
    public enum NSEventModifierMask : ulong
    {
        None = 0, AlphaShiftKeyMask = 1 << 16, ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19, CommandKeyMask = 1 << 20,
        NumericPadKeyMask = 1 << 21, HelpKeyMask = 1 << 22, FunctionKeyMask = 1 << 23, DeviceIndependentModifierFlagsMask = 0xffff0000
    }
}
