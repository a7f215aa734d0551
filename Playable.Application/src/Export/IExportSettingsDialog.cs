/*
 * Modal dialog whose chosen time range and user response are read after ShowModal.
 */
using Playable.Application.Users;
using Playable.Domain;

namespace Playable.Application.Export
{
    public interface IExportSettingsDialog
    {
        void ShowModal();
        TimeRangeOption SelectedTimeRangeOption { get; }
        UserDialogResponse Response { get; }
    }
}
