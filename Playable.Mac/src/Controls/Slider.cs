/*
 * A slider whose mouse handling can be turned off: while DragOnlyWhenOver is true, HitTest returns
 * null, so the slider receives no clicks or drags.
 */
using System;
using AppKit;
using CoreGraphics;
using Playable.Common;
using Foundation;

namespace Playable.Mac.Controls
{
	[Register ("Slider")]
	public class Slider : NSSlider
	{
        public Slider(IntPtr handle) : base(handle)
        {
        }

        public Slider(CGRect frame) : base(frame)
        {
        }

        public override NSView HitTest(CGPoint aPoint)
        {
            if (DragOnlyWhenOver)
            {
                return null;
            }
            return base.HitTest(aPoint);
        }

        public bool DragOnlyWhenOver { get; set; }
    }
}
