/*
 * Reports mouse presses and drags inside the view through the MousePositioned event, passing the
 * raw NSEvent so listeners can read its location. It keeps one mouse-moved tracking area over its
 * current bounds, rebuilt whenever AppKit asks for tracking areas to be updated.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Playable.Mac
{
    [Register("SliderStackViewContainer")]
    public partial class SliderStackViewContainer : NSView
    {
        #region Events
        public event EventHandler<NSEvent> MousePositioned;
        #endregion

        #region Constructors
        public SliderStackViewContainer(IntPtr handle) : base(handle) { }
        #endregion

        #region Overridden Methods
        public override void UpdateTrackingAreas()
        {
            base.UpdateTrackingAreas();

            // remove all tracking areas - reduces memory footprint over time
            foreach (var existingTrackingArea in TrackingAreas())
            {
                RemoveTrackingArea(existingTrackingArea);
            }

            // The area uses the current Bounds, so it must be rebuilt after a resize; it reports
            // only while the window is key.
            var opts = NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveInKeyWindow;
            var trackingArea = new NSTrackingArea(Bounds, opts, this, null);
                                          
            AddTrackingArea(trackingArea);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Press and drag raise the same event, so a listener handles a click and a drag alike.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            MousePositioned?.Invoke(this, theEvent);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            MousePositioned?.Invoke(this, theEvent);
        }
        #endregion
    }
}
