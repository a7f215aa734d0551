/*
 * Declares a modal dialog that passes the user's response to a callback and exposes the selected
 * filename extension.
 */
using System;
using Playable.Application.Users;

namespace Playable.Application.RecordSession
{
    public interface IGetAudioFormatDialog
    {
        string SelectedFilenameExtension { get; }

        void ShowModal(Action<UserDialogResponse> onResponse);
    }
}
