/*
 * Paints the time selection as a block in the theme's selection colour, inset on the left by
 * Margin, and takes no part in mouse handling.
 */
using AppKit;
using CoreGraphics;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.WaveArea.TimeSelection
{
    internal class SelectionRangeView : NSView
    {
        public float Margin
        {
            get;
            set;
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            var context = NSGraphicsContext.CurrentContext?.CGContext;
            // No current graphics context means there is nothing to draw into, so the view skips
            // painting.
            if (context == null)
                return;
            var width = Frame.Width;
            var height = Frame.Height;
            context.SetFillColor(CurrentTheme.WaveSelectionColor.CGColor);
            // The width is reduced by Margin so the fill ends at the right edge: with a frame
            // width of 200 and Margin 8, it covers x from 8 to 200.
            context.FillRect(new CGRect(Margin, 0, width - Margin, height));
        }
        
        public override NSView HitTest(CGPoint aPoint)
        {
            // Returning null takes this view out of hit testing, so clicks reach the views beneath
            // it.
            return null;
        }
    }
}
