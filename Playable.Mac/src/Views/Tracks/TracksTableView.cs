using System;
using AppKit;
using Foundation;
using Playable.Mac.Events;

namespace Playable.Mac.Views.Tracks
{
    /// <summary>
    /// The track list's table. Keys mapped in KeyActionMapper are handled while the table has
    /// focus; other keys go on up the responder chain.
    /// </summary>
    [Register("TracksTableView")]
    public class TracksTableView : NSTableView
    {
        public TracksTableView(IntPtr handle) : base(handle)
        {
        }

        internal KeyActionMapper KeyActionMapper { get; } = new KeyActionMapper();

        public override void KeyDown(NSEvent theEvent)
        {
            if (!KeyActionMapper.ProcessKeyEvent(theEvent))
            {
                base.KeyDown(theEvent);
            }
        }
    }
}
