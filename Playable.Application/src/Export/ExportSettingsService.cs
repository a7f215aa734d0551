/*
 * Runs the export audio dialog and reports its outcome through a callback. It builds a view model
 * whose time range defaults to the selection when one exists, then shows the dialog modally. On
 * Ok, it turns the view model's choices into export arguments and saves the directory and format
 * to user settings. Whatever response the dialog hands back is forwarded to the caller's callback.
 */
using System;
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Domain;
using Playable.Domain.Export;

namespace Playable.Application.Export
{
    internal class ExportSettingsService : IExportSettingsService
    {
        private readonly IExportAudioDialogFactory _exportAudioDialogFactory;
        private readonly IUserSettingsProvider _userSettingsProvider;
        private readonly IExportAudioViewModelFactory _exportAudioViewModelFactory;

        public ExportSettingsService(IExportAudioDialogFactory exportAudioDialogFactory,
            IUserSettingsProvider userSettingsProvider, IExportAudioViewModelFactory exportAudioViewModelFactory)
        {
            _exportAudioDialogFactory = exportAudioDialogFactory;
            _userSettingsProvider = userSettingsProvider;
            _exportAudioViewModelFactory = exportAudioViewModelFactory;
        }

        public void GetExportSettings(string sourceTrackFilePath, bool hasSelection,
            Action<ExportSettingsResponse> onExportSettingsResponse)
        {
            // hasSelection also decides whether the selection option is offered at all.
            var selectedTimeRange = hasSelection ? TimeRangeOption.Selection : TimeRangeOption.Track;
            var viewModel = _exportAudioViewModelFactory.GetExportAudioViewModel(sourceTrackFilePath,
                hasSelection, selectedTimeRange);
            var responseHandler = GetResponseHandler(viewModel, onExportSettingsResponse);
            _exportAudioDialogFactory.CreateNewExportAudioDialog(viewModel).ShowModal(responseHandler);
        }

        private Action<UserDialogResponse> GetResponseHandler(IExportAudioViewModel exportAudioViewModel,
            Action<ExportSettingsResponse> onResponse)
        {
            return response =>
            {
                // Read when the dialog closes, so the arguments reflect the user's final edits.
                var exportArguments = response != UserDialogResponse.Ok
                    ? null
                    : new ExportArguments
                    {
                        TimeRangeOption = exportAudioViewModel.SelectedTimeRangeOption,
                        ExportFilePath = exportAudioViewModel.ExportFilePath
                    };

                if (response == UserDialogResponse.Ok)
                {
                    // Persisted only on Ok, so a cancelled dialog leaves the remembered directory
                    // and format unchanged.
                    _userSettingsProvider.Settings.LastUsedExportDirectory = exportAudioViewModel.ExportDirectory;
                    _userSettingsProvider.Settings.LastUsedExportAudioFormat = new AudioFormat
                        {FileTypeExtension = exportAudioViewModel.SelectedFileTypeExtension!};
                    _userSettingsProvider.Save();
                }

                // Called for every response; non-Ok responses arrive with null arguments.
                onResponse(new ExportSettingsResponse(response, exportArguments));
            };
        }
    }
}
