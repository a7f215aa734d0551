/*
 * Declares a modal intro dialog that passes the user's response to a callback and exposes whether
 * to skip the intro.
 */
using System;
using Playable.Application.Users;

namespace Playable.Application.RecordSession
{
    public interface IRecordSessionIntroDialog
    {
        bool SkipIntro { get; }

        void ShowModal(Action<UserDialogResponse> onResponse);
    }
}
