/*
 * A storyboard segue that swaps a window's content view controller for the destination instead of
 * opening a new window. Perform picks the window from the source. If the source is a window
 * controller, it uses that controller's window. If the source is a view controller, it uses the
 * window of that controller's view. If the source is neither, it falls back to the application's
 * key window.
 */
using Foundation;
using AppKit;

namespace Playable.Mac.Views.Preferences
{
    [Register ("ReplaceViewSegue")]
	public class ReplaceViewSegue
        : NSStoryboardSegue
	{
        public ReplaceViewSegue()
        {
        }

        public ReplaceViewSegue(string identifier, NSObject sourceController, NSObject destinationController) : base(identifier, sourceController, destinationController)
        {
        }

        public ReplaceViewSegue(System.IntPtr handle) : base(handle)
        {
        }

        public ReplaceViewSegue(NSObjectFlag x) : base(x)
        {
        }

        public override void Perform()
        {
            // A destination that is not a view controller becomes null, and null is then what gets
            // assigned as the window's content.
            var destination = DestinationController as NSViewController;
            var source = SourceController as NSWindowController;

            if (source != null)
            {
                var sourceWindow = source.Window;
                sourceWindow.ContentViewController = destination;
                sourceWindow.ContentViewController?.RemoveFromParentViewController();
            }
            else
            {
                var sourceController = SourceController as NSViewController;

                if (sourceController == null)
                {
                    // With no usable source controller, the window that is key when the segue runs
                    // is the one whose content is replaced.
                    var sourceWindow = NSApplication.SharedApplication.KeyWindow;
                    sourceWindow.ContentViewController = destination;
                    sourceWindow.ContentViewController?.RemoveFromParentViewController();
                    return;
                }

                sourceController.View.Window.ContentViewController = destination;
                // The source view controller is detached from its parent only after its window's
                // content has been replaced.
                sourceController.RemoveFromParentViewController();
            }
        }
    }
}
