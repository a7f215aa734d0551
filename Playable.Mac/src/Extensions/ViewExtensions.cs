/*
 * Helpers that act only on a view's direct subviews: one removes them all, and the other enables
 * or disables those that are controls.
 */
using AppKit;

namespace Playable.Mac.Extensions
{
    public static class ViewExtensions
    {
        public static void ClearSubviews(this NSView view)
        {
            foreach (var subview in view.Subviews)
                subview.RemoveFromSuperview();
        }

        public static void SetControlsEnabled(this NSView view, bool value)
        {
            foreach (var subview in view.Subviews)
            {
                if (subview is NSControl control)
                {
                    control.Enabled = value;
                }
            }
        }
    }
}
