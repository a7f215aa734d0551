/*
 * Export dialog shown modally; the user's response is handed to the given callback.
 */
using System;
using Playable.Application.Users;

namespace Playable.Application.Export
{
	public interface IExportAudioDialog
	{
        void ShowModal(Action<UserDialogResponse> onResponse);
	}
}
