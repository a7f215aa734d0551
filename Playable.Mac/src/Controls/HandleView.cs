/*
 * Draws a grab handle as triangles across the top or middle of a LineView. The handle watches the
 * line view's frame notifications and recomputes its own frame on the main thread whenever that
 * frame changes. The internal Show methods mark interaction states: each one sets the drawing
 * colour and animates the layer's opacity. The view starts fully transparent, so nothing is
 * visible until one of those methods runs.
 */
using System;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Playable.Application;
using Playable.Common;
using Playable.Mac.Drawing;
using Playable.Mac.Events;
using Playable.Mac.Extensions;
using Playable.Mac.Styling;
using Playable.ViewModels.Events;
using Foundation;

namespace Playable.Mac.Controls
{
    public enum HandleStyle { LeftRight, Left, Right }

    public class HandleView : NSView
    {
        /// <summary>
        /// Opacity rises with interaction: available 0.4, ready 0.7, grabbed 0.8, dragged and
        /// selected 1.
        /// </summary>
        private const int _handleHeight = 12;
        /// <summary>
        /// Extra points added on every side of the frame, so the rounded strokes are not clipped at
        /// the edges.
        /// </summary>
        private const int _framePadding = 1;
        private const float _opacityWhenAvailable = 0.4f;
        private const float _opacityWhenReady = 0.7f;
        private const float _opacityWhenGrabbed = 0.8f;
        private const float _opacityWhenDragged = 1f;
        private const float _opacityWhenSelected = 1f;
        private const float _handleSideLength = 8f;
        private readonly NSObject _lineViewFrameChangedNotificationObserver;
        private readonly NSView _lineView;
        private VerticalAlignment _alignment = VerticalAlignment.Center;
        private NSColor color = CurrentTheme.LineHandleColor;
        public event EventHandler<LocationInWindowEventArgs> MouseEnteredEvent;
        public event EventHandler<LocationInWindowEventArgs> MouseDraggedEvent;
        public event EventHandler<BooleanEventArgs> IsDraggingChanged;

        public VerticalAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                _alignment = value;
                // The frame depends on alignment, so changing the alignment recomputes it.
                UpdateFrame();
            }
        }

        public HandleStyle Style { get; set; }
        /// <summary>
        /// A flipped view puts y = 0 at the top, so the triangles drawn at y 0 sit along the
        /// handle's top edge.
        /// </summary>
        public override bool IsFlipped => true;

        public HandleView(LineView lineView)
        {
            _lineView = lineView;
            // The observer is held for the life of this view and removed in Dispose.
            _lineViewFrameChangedNotificationObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSView.FrameChangedNotification, HandleLineViewFrameChanged, _lineView);

            UpdateFrame();

            // The layer must exist before its opacity can be set. Starting at 0 keeps the handle
            // hidden until a Show call.
            WantsLayer = true;
            Layer.Opacity = 0;
            Color = CurrentTheme.LineHandleColor;
        }

        public CGRect GetCursorRect()
        {
            // This is a band 16 wide and 12 high, centred horizontally. For example, with a bounds
            // width of 100 it spans x 42 to 58.
            return new CGRect(Bounds.Width / 2 - _handleSideLength, 0, _handleSideLength * 2, _handleHeight);
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            CGContext context = NSGraphicsContext.CurrentContext?.CGContext;
            if (context == null)
            {
                return;
            }
            context.SetStrokeColor(Color.CGColor);
            // The fill always carries alpha 0.7, and the layer opacity multiplies on top of it, so
            // the fill never reaches full strength.
            context.SetFillColor(Color.CGColor.WithAlpha(_opacityWhenReady));
            context.SetLineCap(CGLineCap.Round);
            context.SetLineWidth(2);
            var centreX = (float)Frame.Width / 2;

            switch (Style)
            {
                case HandleStyle.LeftRight:
                    context.DrawLeftRightTriangles(centreX, 0, _handleSideLength);
                    break;
                case HandleStyle.Left:
                    context.DrawLeftTriangle(centreX, 0, _handleSideLength);
                    break;
                case HandleStyle.Right:
                    context.DrawRightTriangle(centreX, 0, _handleSideLength);
                    break;
            }
        }

        private void HandleLineViewFrameChanged(NSNotification obj)
        {
            UpdateFrame();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _lineViewFrameChangedNotificationObserver?.Dispose();
        }

        private void UpdateFrame()
        {
            // The work is queued rather than run at once, even from the main thread. The frame is
            // therefore not yet set when the constructor returns.
            BeginInvokeOnMainThread(() =>
            {
                var width = _lineView.Frame.Width;
                var height = _handleHeight;
                // Because width equals the line view's width, left is always 0. For example, a 200
                // × 50 line view with centre alignment gives top (50 - 12) / 2 = 19 and a frame of
                // (-1, 18, 202, 14).
                var left = (_lineView.Frame.Width - width) / 2;
                var top = Alignment == VerticalAlignment.Top ? 0 : (_lineView.Frame.Height - height) / 2;

                Frame = new CGRect(left - _framePadding, top - _framePadding, width + _framePadding * 2, height + _framePadding * 2);
                NeedsDisplay = true;
            });
        }

        internal void ShowIdle()
        {
            this.AnimateOpacity(0, 0.5f);
        }

        internal void ShowAvailable()
        {
            Color = CurrentTheme.LineHandleColor;
            // The duration depends on the current opacity; see GetOpacityAnimationDuration.
            this.AnimateOpacity(_opacityWhenAvailable, GetOpacityAnimationDuration(_opacityWhenAvailable), 0.25);
        }

        internal void ShowReady()
        {
            Color = CurrentTheme.LineHandleColor;
            this.AnimateOpacity(_opacityWhenReady, GetOpacityAnimationDuration(_opacityWhenReady));
        }

        internal void ShowGrabbed()
        {
            Color = CurrentTheme.LineHandleColorActive;
            this.AnimateOpacity(_opacityWhenGrabbed, 0.1f);
        }

        internal void ShowSelected()
        {
            Color = CurrentTheme.LineHandleColorActive;
            // After the fade in to full opacity, the handle keeps pulsing between 1 and the
            // grabbed level, using the 0.5 second figure.
            this.AnimateOpacity(_opacityWhenSelected, 0.1f, () =>
            {
                this.RepeatedlyAnimateOpacityBetween(1, _opacityWhenGrabbed, 0.5f);
            });
        }

        internal void ShowDragged()
        {
            Color = CurrentTheme.LineHandleColorActive;
            this.AnimateOpacity(_opacityWhenDragged, 0.1f);
        }

        private float GetOpacityAnimationDuration(float targetOpacity)
        {
            var currentOpacity = this.GetCurrentOpacity();

            // Fading in always takes 0.1 s. Fading out takes 1.5 s per unit of opacity: from 1
            // down to 0.4 takes 0.9 s, and from 0.7 down to 0.4 takes 0.45 s.
            if (targetOpacity > currentOpacity)
            {
                return 0.1f;
            }

            return Math.Abs(targetOpacity - currentOpacity) * 1.5f;
        }

        /// <summary>
        /// Every assignment, even of the same colour, asks for a redraw.
        /// </summary>
        private NSColor Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
                Redisplay();
            }
        }

        private void Redisplay()
        {
            // The redraw request always goes through the main thread, so the colour can be changed
            // from any thread.
            this.InvokeOnMainThread(() =>
            {
                NeedsDisplay = true;
            });
        }
    }
}
