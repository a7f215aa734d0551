using Foundation;

namespace Playable.Mac.Views.Console
{
    partial class ConsoleViewController
    {
        [Outlet]
        AppKit.NSTextView ConsoleTextView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (ConsoleTextView != null)
            {
                ConsoleTextView.Dispose();
                ConsoleTextView = null;
            }
        }
    }
}
