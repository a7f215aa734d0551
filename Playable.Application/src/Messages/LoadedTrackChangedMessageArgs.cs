/*
 * Carries the track view model that has just become the loaded track, for messages about that
 * change.
 */
using Playable.Application.Track;

namespace Playable.Application.Messages;

public class LoadedTrackChangedMessageArgs : MessageArgs
{
    public LoadedTrackChangedMessageArgs(ITrackViewModel viewModel)
    {
        LoadedTrackViewModel = viewModel;
    }

    public ITrackViewModel LoadedTrackViewModel { get; }
}
