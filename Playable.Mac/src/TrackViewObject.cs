/*
 * Wraps a track view model in an NSObject so AppKit bindings can read its file name under the key
 * "FileName", forwarded to the model's Filename.
 */
using AppKit;
using Foundation;
using Playable.Application.Track;
using Playable.Audio;

namespace Playable.Mac
{
    public class TrackViewObject : NSObject
    {
        public TrackViewObject(ITrackViewModel trackViewModel)
        {
            TrackViewModel = trackViewModel;
        }

        public ITrackViewModel TrackViewModel { get; set; }

        [Export("FileName")]
        public string FileName { get { return TrackViewModel.Filename; } }
    }
}
