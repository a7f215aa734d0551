/*
 * Drives a progress overlay for exporting: a box filled with the theme's info overlay color, a
 * spinning indicator and a cancel button. Clicking cancel raises Cancelled and does nothing else;
 * closing is left to whoever listens. Theming and the animation start happen in ViewDidLoad, once
 * the outlets are connected.
 */
using System;
using AppKit;
using Foundation;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.Export
{
    [Register("ExportingOverlayViewController")]
    public class ExportingOverlayViewController : NSViewController
    {
        public ExportingOverlayViewController(IntPtr handle)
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
        /// Disposes the box and indicator if connected and clears them, so repeated calls are
        /// harmless.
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
