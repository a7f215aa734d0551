/*
 * Info overlay shown during capture. It passes its view controller's Cancelled on as its own event
 * and then closes itself.
 */
using System;
using Playable.Application.RecordSession;
using Playable.Mac.Controls;

namespace Playable.Mac.Views.RecordSession
{
    internal class CapturingOverlay : InfoOverlay<CapturingOverlayViewController>, ICapturingOverlay
    {
        public CapturingOverlay()
        {
            ViewController.Cancelled += ViewControllerOnCancelled;
        }

        private void ViewControllerOnCancelled(object sender, EventArgs e)
        {
            // Cancelled is raised first, so handlers run before the overlay closes.
            Cancelled?.Invoke(this, EventArgs.Empty);
            Close();
        }

        public event EventHandler Cancelled;
    }
}
