/*
 * Window controller for the About window. Once the window loads it is centred on the app's main
 * window, or on its own screen when there is no main window.
 */
using System;
using AppKit;
using Foundation;
using Playable.Mac.Extensions;

namespace Playable.Mac.Views.About
{
    [Register("AboutWindowController")]
    public class AboutWindowController : NSWindowController
    {
        public AboutWindowController(IntPtr handle) : base(handle)
        {
        }
        
        public override void WindowDidLoad()
        {
            Window.CenterOn(NSApplication.SharedApplication.MainWindow);
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
