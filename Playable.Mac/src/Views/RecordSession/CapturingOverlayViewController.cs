/*
 * Drives the capture overlay: a box filled with the theme's info overlay color, a spinning
 * indicator and a cancel button. Clicking cancel only raises Cancelled; the overlay that owns this
 * controller does the closing. Theming and the animation start happen in ViewDidLoad, once the
 * outlets are connected.
 */
using System;
using AppKit;
using Foundation;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.RecordSession
{
    [Register("CapturingOverlayViewController")]
    public class CapturingOverlayViewController : NSViewController
    {
        public CapturingOverlayViewController(IntPtr handle)
            : base(handle)
        {
        }

        public event EventHandler Cancelled;

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            Box.FillColor = CurrentTheme.InfoOverlayBackgroundColor;
            ProgressIndicator.StartAnimation(this);
        }

        [Export("cancelButtonAction:")]
        private void CancelButtonAction(NSObject sender)
        {
            // With no subscriber the click has no effect.
            Cancelled?.Invoke(this, EventArgs.Empty);
        }


        #region designer defined outlets
        [Outlet]
        private NSBox Box { get; set; }
        
        [Outlet]
        private NSProgressIndicator ProgressIndicator { get; set; }
        #endregion


        #region release of native resources

        /// <summary>
        /// Disposes and clears each connected outlet, so a later call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (Box != null)
            {
                Box.Dispose();
                Box = null;
            }
            
            if (ProgressIndicator != null)
            {
                ProgressIndicator.Dispose();
                ProgressIndicator = null;
            }
        }

        #endregion release of native resources
    }
}
