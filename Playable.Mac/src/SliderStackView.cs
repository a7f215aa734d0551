/*
 * An NSStackView subclass that has only the handle constructor AppKit needs to create it from a
 * nib.
 */
using System;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using Playable.Common;

namespace Playable.Mac
{
    public class SliderStackView : NSStackView
    {
        #region Constructors
        public SliderStackView(IntPtr handle) : base(handle) { }
        #endregion
    }
}
