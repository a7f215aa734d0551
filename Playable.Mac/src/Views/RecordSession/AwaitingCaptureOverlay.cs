/*
 * Info overlay shown while awaiting capture. It relays its view controller's Cancelled as its own
 * Cancelled event and then closes itself.
 */
using System;
using Playable.Application.RecordSession;
using Playable.Mac.Controls;
using Playable.Mac.Views.Export.RecordSession;

namespace Playable.Mac.Views.RecordSession
{
    internal class AwaitingCaptureOverlay : InfoOverlay<AwaitingCaptureOverlayViewController>, IAwaitingCaptureOverlay
    {
        public AwaitingCaptureOverlay()
        {
            ViewController.Cancelled += ViewControllerOnCancelled;
        }

        private void ViewControllerOnCancelled(object sender, EventArgs e)
        {
            // Listeners run before Close, while the overlay is still open.
            Cancelled?.Invoke(this, EventArgs.Empty);
            Close();
        }

        public event EventHandler Cancelled;
    }
}
