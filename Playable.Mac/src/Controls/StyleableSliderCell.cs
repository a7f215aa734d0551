/*
 * Draws a slider bar in two colours: the full-width track uses BackgroundColor, and a filled
 * segment up to the current value uses ActiveColor. Changing either colour asks the control view
 * to redraw on the main thread. AppKit then calls DrawBar again with the new colours.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace Playable.Mac.Controls {
    /// <summary>
    /// SliderCell used in the player control row allowing changing the
    /// background and progress color.
    /// </summary>
    [Register(nameof(StyleableSliderCell))]
    public class StyleableSliderCell : NSSliderCell {
        /// <summary>
        /// Both colours start as this grey, so no progress segment is visible until ActiveColor is
        /// changed.
        /// </summary>
        private static readonly NSColor _sliderGray = NSColor.FromRgb(63, 69, 72);

        private NSColor _backgroundColor = _sliderGray;
        private NSColor _activeColor = _sliderGray;

        public StyleableSliderCell(IntPtr handle) : base(handle) {
        }

        public NSColor BackgroundColor {
            get => _backgroundColor;
            set {
                // Assigning an equal colour returns early and does not trigger a redraw.
                if(_backgroundColor.Equals(value)) {
                    return;
                }

                _backgroundColor = value;
                Redraw();
            }
        }

        public NSColor ActiveColor {
            get => _activeColor;
            set {
                if(_activeColor.Equals(value)) {
                    return;
                }

                _activeColor = value;
                Redraw();
            }
        }

        /// <summary>
        /// Redraws UI on the UI thread.
        /// </summary>
        private void Redraw() {
            // The setters may run on any thread, but NeedsDisplay is set on the main thread.
            InvokeOnMainThread(() => {
                ControlView.NeedsDisplay = true;
            });
        }

        public override void DrawBar(CGRect aRect, bool flipped) {
            var frame = aRect;
            // The bar is drawn 3 points high and shifted down 1 point within the rectangle AppKit
            // supplies.
            frame.Height = 3f;
            frame.Y += 1;

            // Example: MinValue 0, MaxValue 100 and DoubleValue 25 give progress 0.25. With a
            // 208-point-wide control, x = 0.25 × (208 - 8) = 50 points of filled bar.
            double progress = (DoubleValue - MinValue) / (MaxValue - MinValue);
            double x = progress * (ControlView.Frame.Width - 8);
            var progressFrame = frame;
            progressFrame.Width = (nfloat)x;

            // A corner radius of 1.5 is half the 3-point height, so both bars have fully rounded
            // ends.
            var backgroundBar = NSBezierPath.FromRoundedRect(frame, 1.5f, 1.5f);
            BackgroundColor.SetFill();
            backgroundBar.Fill();

            // The progress bar is filled after the background so it paints over the start of the
            // track.
            var backgroundProgressBar = NSBezierPath.FromRoundedRect(progressFrame, 1.5f, 1.5f);
            ActiveColor.SetFill();
            backgroundProgressBar.Fill();
        }
    }
}
