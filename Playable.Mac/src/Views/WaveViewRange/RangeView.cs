/*
 * Draws a panel-coloured background with a thumb rectangle marking Range as a share of Maximum.
 * Mouse down, drag and up are forwarded as points in this view's coordinates, so subscribers
 * decide what a click or drag changes. The Maximum and Range setters request a redraw on the main
 * thread only when the value actually differs.
 */
using System;
using AppKit;
using Playable.Common;
using CoreGraphics;
using Foundation;
using Playable.Mac.Drawing;
using Playable.Application.Events;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.WaveViewRange
{
    [Register("RangeView")]
    public class RangeView : NSView
    {
        private double _maximum;

        private DoubleRange _range;

        public event EventHandler<EventArgs<Point>> MouseDownEvent;

        public event EventHandler<EventArgs<Point>> MouseDraggedEvent;

        public event EventHandler<EventArgs<Point>> MouseUpEvent;

        public RangeView(IntPtr handle) : base(handle)
        {
        }

        public double Maximum
        {
            get => _maximum;
            set
            {
                if (_maximum.Equals(value))
                {
                    return;
                }

                _maximum = value;
                InvokeOnMainThread(() => NeedsDisplay = true);
            }
        }

        public DoubleRange Range
        {
            get => _range;
            set
            {
                if (_range.Equals(value))
                {
                    return;
                }

                _range = value;
                InvokeOnMainThread(() => NeedsDisplay = true);
            }
        }

        /// <summary>
        /// A click in an inactive window is delivered as a mouse-down instead of only activating
        /// the window.
        /// </summary>
        public override bool AcceptsFirstMouse(NSEvent theEvent) => true;

        public override void MouseDown(NSEvent theEvent)
        {
            // A null view converts from window coordinates into this view's coordinates.
            var locationInTarget = ConvertPointFromView(theEvent.LocationInWindow, null);
            MouseDownEvent?.Invoke(this, new EventArgs<Point>(new Point(locationInTarget.X, locationInTarget.Y)));
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            var locationInTarget = ConvertPointFromView(theEvent.LocationInWindow, null);
            MouseDraggedEvent?.Invoke(this, new EventArgs<Point>(new Point(locationInTarget.X, locationInTarget.Y)));
        }

        public override void MouseUp(NSEvent theEvent)
        {
            var locationInTarget = ConvertPointFromView(theEvent.LocationInWindow, null);
            MouseUpEvent?.Invoke(this, new EventArgs<Point>(new Point(locationInTarget.X, locationInTarget.Y)));
        }

        public override void DrawRect(CGRect dirtyRect)
        {

            var context = NSGraphicsContext.CurrentContext.CGContext;
            context.SetFillColor(CurrentTheme.PanelBackgroundColor.CGColor);
            context.FillRect(dirtyRect);

            DrawThumb();
        }

        /// <summary>
        /// The thumb spans Range.Start / Maximum to Range.End / Maximum of the width, inset 2
        /// points on every side. With Maximum 200, a range of 50–150 and a width of 400, the span
        /// is 100 to 300, giving a rectangle at x 102 with width 196. The fill and the 2-point
        /// stroke are colours derived from the panel background with factors 0.9 and 0.8.
        /// </summary>
        private void DrawThumb()
        {
            var startProportion = Range.Start / Maximum;
            var endProportion = Range.End / Maximum;

            var left = startProportion * Bounds.Width;
            var width = endProportion * Bounds.Width - left;
            var rect = new CGRect(left + 2, 2, width - 4, Bounds.Height - 4);
            var context = NSGraphicsContext.CurrentContext.CGContext;
            context.SetFillColor(CurrentTheme.PanelBackgroundColor.CGColor.MultiplyAwayFromMidPoint(0.9f));
            context.FillRect(rect);
            context.SetLineWidth(2);
            context.SetStrokeColor(CurrentTheme.PanelBackgroundColor.CGColor.MultiplyAwayFromMidPoint(0.8f));
            context.StrokeRect(rect);

        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
