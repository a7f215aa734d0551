/*
 * Registers itself with ControllerRegistry when it is constructed and makes its view layer-backed
 * once the view has loaded.
 */
using Foundation;
using AppKit;
using System;
using Playable.Mac.Controls;
using Playable.Mac.Views.WaveArea.PlayPosition;

namespace Playable.Mac.Views.WaveArea.WaveOverlay
{
	public partial class WaveOverlayViewController : NSViewController
	{
		public WaveOverlayViewController (IntPtr handle) : base (handle)
		{
            ControllerRegistry.Instance.Add(this);
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();            
            // With WantsLayer set, the view draws through a Core Animation layer.
            View.WantsLayer = true;
        }
    }
}
