/*
 * Loads or reloads one file asynchronously and reports the start, each attempt's result, message
 * text, busy state and visible state through events; CancelLoad asks a load in progress to stop.
 */
using Playable.Application.Events;
using System;
using System.Threading.Tasks;

namespace Playable.Application.Files
{
    public interface IFileLoader
    {
        event EventHandler LoadStarted;
        event EventHandler<EventArgs<FileLoadResult>> LoadAttemptComplete;
        event EventHandler<EventArgs<string>> MessageChanged;
        event EventHandler<EventArgs<bool>> IsBusyChanged;
        event EventHandler<EventArgs<FileLoaderVisibleState>> VisibleStateChanged;

        Task LoadAsync();
        Task ReloadAsync();
        void CancelLoad();
    }
}
