using System;

using AppKit;
using Foundation;

namespace Playable.Mac.Views.Console
{
    [Register("ConsoleWindowController")]
    public partial class ConsoleWindowController : NSWindowController
    {
        #region Constructors
        public ConsoleWindowController(IntPtr handle) : base(handle) { }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// MainWindow is null when no main window is open; the console then loads as a window of
        /// its own.
        /// </summary>
        public override void WindowDidLoad()
        {
            // Set the ConsoleWindow as a child of the MainWindow.
            // This will make the ConsoleWindow float above the
            // MainWindow, but without keeping it in focus.
            NSApplication.SharedApplication.MainWindow?.AddChildWindow(Window, NSWindowOrderingMode.Above);
        }
        #endregion
    }
}
