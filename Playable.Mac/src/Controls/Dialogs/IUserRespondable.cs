/*
 * The event a dialog's view controller raises with the user's answer.
 */
using System;
using Playable.Application.Users;

namespace Playable.Mac.Controls.Dialogs
{
    public interface IUserRespondable
    {
        event EventHandler<Application.Events.EventArgs<UserDialogResponse>> UserResponded;
    }
}
