/*
 * Holds the update message and takes the user's chosen action, reporting message changes, the
 * user's response and closing through events; the view calls Shown once it is displayed.
 */
using Playable.Application.Events;
using System;

namespace Playable.Application.ApplicationUpdates
{
    public interface IApplicationUpdateAvailableViewModel
    {
        event EventHandler<EventArgs<string>> MessageChanged;
        event EventHandler<EventArgs<ApplicationUpdateAvailableUserResponse>> UserResponded;
        event EventHandler Closed;

        void Shown();

        string Message { get; }
        ApplicationUpdateAvailableUserAction UserAction { set; }
    }
}
