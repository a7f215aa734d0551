/*
 * Managed NSWindowController subclass for dialog windows, adding no behavior beyond its base.
 */
using AppKit;
using Foundation;

namespace Playable.Mac
{
    [Register("DialogWindowController")]
    public class DialogWindowController : NSWindowController
    {
        public DialogWindowController(System.IntPtr handle) : base(handle) { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
