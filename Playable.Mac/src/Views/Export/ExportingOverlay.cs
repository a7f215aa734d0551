/*
 * An info overlay that shows export progress. When the user cancels in its view controller, it
 * raises Cancelled for its own listeners first and then closes itself.
 */
using System;
using Playable.Application.Export;
using Playable.Mac.Controls;

namespace Playable.Mac.Views.Export
{
    internal class ExportingOverlay : InfoOverlay<ExportingOverlayViewController>, IExportingOverlay
    {
        public event EventHandler Cancelled;
        
        public ExportingOverlay()
        {
            ViewController.Cancelled += ViewControllerOnCancelled;
        }
        
        private void ViewControllerOnCancelled(object sender, EventArgs e)
        {
            Cancelled?.Invoke(this, EventArgs.Empty);
            Close();
        }
    }
}
