/*
 * Drives a record session for a track view model that is set from outside through a set-only
 * property. It offers file extensions to choose from and reports state changes as a string event.
 * Initiate, Continue and Cancel are the calls that step it.
 */
using System;
using Playable.Application.Events;
using Playable.Application.Track;

namespace Playable.Application.RecordSession
{
    public interface IRecordSessionViewModel
    {
        event EventHandler<EventArgs<string>> StateChanged;

        string[] FilenameExtensions { get; }

        string SelectedFileTypeExtension { get; set; }

        ITrackViewModel TrackViewModel { set; }

        void Initiate();

        void Continue();

        void Cancel();
    }
}
