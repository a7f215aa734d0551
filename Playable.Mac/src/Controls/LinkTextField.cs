/*
 * Makes a text field behave like a link. It shows a pointing-hand cursor over its bounds and
 * underlines its text while the mouse is over it. A mouse-down raises Clicked instead of the
 * normal click handling.
 */
using System;
using AppKit;
using CoreText;
using Foundation;

namespace Playable.Mac.Controls
{
    [Register("LinkTextField")]
    public class LinkTextField : NSTextField
    {
        public LinkTextField(IntPtr handle) : base(handle)
        {
        }

        public override void ResetCursorRects()
        {
            base.ResetCursorRects();
            AddCursorRect(Bounds, NSCursor.PointingHandCursor);
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            // ForegroundColorFromContext keeps the field's usual text colour, so only the
            // underline changes.
            var attributes = new CTStringAttributes
            {
                ForegroundColorFromContext = true,
                UnderlineStyle = CTUnderlineStyle.Single,
            };

            var attributedString = new NSAttributedString(StringValue, attributes);
            AttributedStringValue = attributedString;
        }

        public override void MouseExited(NSEvent theEvent)
        {
            // The same text without attributes removes the underline again.
            AttributedStringValue = new NSAttributedString(StringValue);
        }

        public override void MouseDown(NSEvent theEvent)
        {
            // Base MouseDown is not called, so the field's default click handling does not run.
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Clicked;
    }
}
