/*
 * Controller for the overlay that waits for a capture. On load, its box is filled with the current
 * theme's info overlay background colour. The cancel button only raises Cancelled; the controller
 * does not close or hide anything itself, so closing is up to whoever handles the event.
 */
using System;
using AppKit;
using Foundation;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.Export.RecordSession
{
    [Register("AwaitingCaptureOverlayViewController")]
    public class AwaitingCaptureOverlayViewController : NSViewController
    {
        public event EventHandler Cancelled;
        
        public AwaitingCaptureOverlayViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            Box.FillColor = CurrentTheme.InfoOverlayBackgroundColor;
        }
        
        [Export("cancelButtonAction:")]
        private void CancelButtonAction(NSObject sender)
        {
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        [Outlet]
        private NSBox Box { get; set; }
        
        private void ReleaseDesignerOutlets()
        {
            if (Box != null)
            {
                Box.Dispose();
                Box = null;
            }
        }
    }
}
