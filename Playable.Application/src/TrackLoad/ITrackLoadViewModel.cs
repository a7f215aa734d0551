/*
 * Reports the loading of a track file through start and completion events, and the completion
 * event carries a FileLoadResult. It also exposes a message, a busy flag, a loaded flag and an
 * image name. Each of these has a matching event with a payload of its own type.
 */
using System;
using Playable.Application.Events;
using Playable.Application.Files;

namespace Playable.Application.TrackLoad
{
    public interface ITrackLoadViewModel
    {
        event EventHandler FileLoadStarted;

        event EventHandler<EventArgs<FileLoadResult>> FileLoadAttemptComplete;

        event EventHandler<EventArgs<string>> MessageChanged;

        event EventHandler<EventArgs<bool>> IsBusyChanged;

        event EventHandler<EventArgs<bool>> IsLoadedChanged;

        event EventHandler<EventArgs<string>> ImageNameChanged;

        string Message { get; }

        bool IsBusy { get; }

        bool IsLoaded { get; }

        string ImageName { get; }
    }
}
