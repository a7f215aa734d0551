/*
 * A view that fills itself with the theme's disabled colour and swallows mouse-down, to cover
 * controls that should not respond. The Register name lets Objective-C and interface files create
 * it through the handle constructor.
 */
using System;
using AppKit;
using CoreGraphics;
using Playable.Mac.Styling;
using Foundation;

namespace Playable.Mac.Controls
{
	[Register ("DisabledOverlay")]
	public class DisabledOverlay : NSView
    {
        public DisabledOverlay(IntPtr handle) : base(handle)
        {
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);

            CGContext context = NSGraphicsContext.CurrentContext?.CGContext;
            // Without a current graphics context there is nothing to draw into.
            if (context == null)
            {
                return;
            }

            context.SetFillColor(CurrentTheme.DisabledOverlayColor.CGColor);
            context.FillRect(Frame);
        }

        /// <summary>
        /// The empty override keeps the press from travelling to the responders behind the overlay.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
