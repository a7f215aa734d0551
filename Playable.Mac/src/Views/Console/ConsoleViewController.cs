/*
 * Shows the shared log in a text view: each written entry is appended in light gray with a newline
 * and the view scrolls to the end. It subscribes to the log on construction and unsubscribes on
 * dispose.
 */
using System;
using AppKit;
using Foundation;
using Playable.Common.Logging;

namespace Playable.Mac.Views.Console
{
    [Register("ConsoleViewController")]
    public partial class ConsoleViewController : NSViewController
    {
        #region Constructors
        public ConsoleViewController(IntPtr handle) : base(handle)
        {
            Log.Instance.LogWritten += LogWritten;
        }
        #endregion

        #region Event Handlers
        private void LogWritten(object sender, LogWrittenEventArgs e)
        {
            // Log entries can be written from any thread, so the text view is only touched on the
            // main thread.
            InvokeOnMainThread(() =>
            {
                ConsoleTextView.TextStorage.Append(new NSAttributedString(e.Value + Environment.NewLine, foregroundColor: NSColor.LightGray));
                // A zero-length range at the end of the text keeps the newest line in view.
                ConsoleTextView.ScrollRangeToVisible(new NSRange(ConsoleTextView.String.Length, 0));
            });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Log.Instance.LogWritten -= LogWritten;
        }
        #endregion
    }
}
