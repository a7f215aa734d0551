/*
 * A color well that also closes the shared color panel whenever it stops being the active well.
 */
using AppKit;
using Foundation;

namespace Playable.Mac.Controls
{
    [Register("ColorWell")]
    public class ColorWell : NSColorWell
    {
        public ColorWell(System.IntPtr handle) : base(handle)
        {
        }

        public override void Deactivate()
        {
            base.Deactivate();

            NSColorPanel.SharedColorPanel.Close();
        }
    }
}
