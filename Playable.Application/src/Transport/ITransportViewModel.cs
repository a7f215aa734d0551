/*
 * Holds transport control state. It takes an element width and the current track through set-only
 * properties. It snaps a time position, marks, zooms in and out, and raises a play-state event
 * carrying a PlayState.
 */
using System;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.Track;

namespace Playable.Application.Transport
{
    public interface ITransportViewModel
    {
        event EventHandler<EventArgs<PlayState>> PlayStateChanged;

        double ElementWidth { set; }

        ITrackViewModel TrackViewModel { set; }

        double GetSnappedTime(double timePosition);

        void Mark();

        void ZoomIn();

        void ZoomOut();
    }
}
