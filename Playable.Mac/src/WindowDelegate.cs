using AppKit;
using Foundation;

namespace Playable.Mac
{
    using Native;

    using System;

    // A delegate is a way for an NSWindow to communicate interesting
    // events, for instance when the window is about to close.
    public class WindowDelegate : NSWindowDelegate
    {
        public WindowDelegate() { }

        public Func<bool> GetWindowShouldClose { get; set; }

        public event EventHandler WindowWillClose;

        public override bool WindowShouldClose(NSObject sender)
        {
            // With no callback set, the window may always close.
            return GetWindowShouldClose?.Invoke() ?? true;
        }

        public override void WillClose(NSNotification notification)
        {
            WindowWillClose?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler WindowDidBecomeKey;

        public override void DidBecomeKey(NSNotification notification)
        {
            WindowDidBecomeKey?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler WindowDidResignKey;

        public override void DidResignKey(NSNotification notification)
        {
            WindowDidResignKey?.Invoke(this, EventArgs.Empty);
        }
    }
}
