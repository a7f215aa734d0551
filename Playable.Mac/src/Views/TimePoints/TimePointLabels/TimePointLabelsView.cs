/*
 * Draws a one-point border line along the strip's y = 0 edge, across its full width, and ends any
 * text editing in the window when the strip itself is clicked.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.TimePoints.TimePointLabels
{
    [Register(nameof(TimePointLabelsView))]
    public class TimePointLabelsView : NSView
    {
        public TimePointLabelsView(IntPtr handle) : base(handle)
        {
        }

        public override void MouseDown(NSEvent theEvent)
        {
            // Passing null makes the window itself the first responder, so a label that is being
            // edited loses focus and its editing ends.
            Window.MakeFirstResponder(null);
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);

            CGContext cgContext = NSGraphicsContext.CurrentContext?.CGContext;

            if (cgContext == null) {
                return;
            }

            var width = Frame.Width;

            cgContext.SetStrokeColor(ApplicationColors.BorderColor);
            cgContext.SetLineWidth(1);

            cgContext.MoveTo(0, 0);
            cgContext.AddLineToPoint(width, 0);
            cgContext.StrokePath();
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
