/*
 * Managed NSWindow subclass for dialog windows, with no behavior of its own.
 */
using System;
using AppKit;
using Foundation;

namespace Playable.Mac
{
    [Register("DialogWindow")]
    public class DialogWindow : NSWindow
    {
        public DialogWindow(IntPtr handle) : base(handle) { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
