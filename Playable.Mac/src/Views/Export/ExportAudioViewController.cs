/*
 * Binds the export audio dialog's controls to an export view model in both directions. Control
 * actions and filename edits write into the view model. Five view model change events are pushed
 * back into the controls. A full refresh runs when the view loads and whenever a different view
 * model is assigned. The refresh does nothing until the view has loaded, so a view model set
 * earlier is applied from ViewDidLoad. The OK and Cancel buttons only set Response on the base
 * class.
 */
using System;
using AppKit;
using Foundation;
using Playable.Application;
using Playable.Application.Export;
using Playable.Application.Users;
using Playable.Domain;

namespace Playable.Mac.Views.Export
{
    [Register("ExportAudioViewController")]
    public class ExportAudioViewController : UserRespondableViewController
    {
        private IExportAudioViewModel _viewModel;

        public ExportAudioViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            InitializeControls();
        }

        public IExportAudioViewModel ViewModel
        {
            get { return _viewModel; }
            // Assigning the same instance is ignored, which avoids detaching and re-attaching
            // handlers. Otherwise the old model is unhooked before the new one is hooked, so a
            // replaced view model can no longer drive these controls.
            set
            {
                if (_viewModel == value)
                    return;

                RemoveHandlers(_viewModel);
                _viewModel = value;
                AddHandlers(_viewModel);
                UpdateControls();
            }
        }

        private void InitializeControls()
        {
            InitializeExportFilenameTextField();
            UpdateControls();
        }

        private void InitializeExportFilenameTextField()
        {
            ExportFilenameTextField.Changed += ExportFilenameTextFieldOnChanged;
        }

        private void ExportFilenameTextFieldOnChanged(object sender, EventArgs e)
        {
            if (ViewModel == null)
                return;

            // Each edit of the text field is written straight into the view model, where validity
            // and warning text can change and come back through the change events.
            ViewModel.ExportFilename = ExportFilenameTextField.StringValue;
        }

        private void UpdateControls()
        {
            // Outlets are not connected before the view loads, so an early call returns here, and
            // ViewDidLoad calls this again through InitializeControls.
            if (!ViewLoaded)
                return;

            if (ViewModel == null)
                return;

            SetAllowSelectionOption(ViewModel.AllowSelectionOption);
            SetSelectedExportTimeRange(ViewModel.SelectedTimeRangeOption);
            SetSelectedExportFilename(ViewModel.ExportFilename);
            SetSelectedExportDirectory(ViewModel.ExportDirectory);
            // The pop-up's items are rebuilt before the selected extension is applied. Selecting
            // first would be lost when the items are replaced.
            SetFileExtensions(ViewModel.FileTypeExtensions);
            SetSelectedFileTypeExtension(ViewModel.SelectedFileTypeExtension);
            SetExportFilenameWarningText(ViewModel.ExportFilenameWarningText);
            SetIsValid(ViewModel.IsValid);
        }

        private void RemoveHandlers(IExportAudioViewModel viewModel)
        {
            if (viewModel == null)
                return;

            viewModel.SelectedFileTypeExtensionChanged -= HandleViewModelSelectedFileTypeExtensionChanged;
            viewModel.ExportDirectoryChanged -= HandleViewModelExportDirectoryChanged;
            viewModel.ExportFilenameChanged -= HandleViewModelExportFilenameChanged;
            viewModel.ExportFilenameWarningTextChanged -= HandleViewModelExportFilenameWarningTextChanged;
            viewModel.IsValidChanged -= HandleViewModelIsValidChanged;
        }

        private void AddHandlers(IExportAudioViewModel viewModel)
        {
            if (viewModel == null)
                return;

            viewModel.SelectedFileTypeExtensionChanged += HandleViewModelSelectedFileTypeExtensionChanged;
            viewModel.ExportDirectoryChanged += HandleViewModelExportDirectoryChanged;
            viewModel.ExportFilenameChanged += HandleViewModelExportFilenameChanged;
            viewModel.ExportFilenameWarningTextChanged += HandleViewModelExportFilenameWarningTextChanged;
            viewModel.IsValidChanged += HandleViewModelIsValidChanged;
        }

        private void HandleViewModelSelectedFileTypeExtensionChanged(object sender, Application.Events.EventArgs<string> e)
        {
            SetSelectedFileTypeExtension(e.Value);
        }

        private void HandleViewModelExportDirectoryChanged(object sender, Application.Events.EventArgs<string> e)
        {
            SetSelectedExportDirectory(e.Value);
        }

        private void HandleViewModelExportFilenameChanged(object sender, Application.Events.EventArgs<string> e)
        {
            SetSelectedExportFilename(e.Value);
        }

        private void HandleViewModelExportFilenameWarningTextChanged(object sender, Application.Events.EventArgs<string> e)
        {
            SetExportFilenameWarningText(e.Value);
        }

        private void HandleViewModelIsValidChanged(object sender, Application.Events.EventArgs<bool> e)
        {
            SetIsValid(e.Value);
        }

        private void SetAllowSelectionOption(bool value)
        {
            ExportSelectionRadioButton.Enabled = value;
        }

        private void SetSelectedExportTimeRange(TimeRangeOption timeRangeOption)
        {
            // Selection is shown only when both the view model asks for it and allows it. Example:
            // Selection requested while AllowSelectionOption is false shows the Track radio button
            // as on.
            var allowedTimeRangeOption = timeRangeOption == TimeRangeOption.Selection && ViewModel.AllowSelectionOption
                ? TimeRangeOption.Selection 
                : TimeRangeOption.Track; // Can only choose Selection if ViewModel says that's OK.

            ExportTrackRadioButton.State = allowedTimeRangeOption == TimeRangeOption.Track
                ? NSCellStateValue.On
                : NSCellStateValue.Off;

            ExportSelectionRadioButton.State = allowedTimeRangeOption == TimeRangeOption.Selection
                ? NSCellStateValue.On
                : NSCellStateValue.Off;
        }

        private void SetSelectedExportFilename(string exportFilename)
        {
            ExportFilenameTextField.StringValue = exportFilename;
        }

        private void SetExportFilenameWarningText(string warningText)
        {
            // A null warning is shown as an empty field.
            ExportFilenameWarningTextField.StringValue = warningText ?? "";
        }

        private void SetIsValid(bool isValid)
        {
            // Should only update the UI from the UI thread
            InvokeOnMainThread(() =>
            {
                OkButton.Enabled = isValid;
            });
        }

        private void SetSelectedExportDirectory(string exportDirectory)
        {
            ExportDirectoryTextField.StringValue = exportDirectory;
        }

        private void SetFileExtensions(string[] fileExtensions)
        {
            FileExtensionsPopUp.RemoveAllItems();
            FileExtensionsPopUp.AddItems(fileExtensions);
        }

        private void SetSelectedFileTypeExtension(string fileTypeExtension)
        {
            // A null extension leaves the pop-up's current selection unchanged.
            if (fileTypeExtension != null)
            {
                FileExtensionsPopUp.SelectItem(fileTypeExtension);
            }
        }

        [Outlet]
        private NSTextField ExportDirectoryTextField { get; set; }

        [Outlet]
        private NSTextField ExportFilenameTextField { get; set; }

        [Outlet]
        private NSTextField ExportFilenameWarningTextField { get; set; }

        [Outlet]
        private NSButton ExportSelectionRadioButton { get; set; }

        [Outlet]
        private NSButton ExportTrackRadioButton { get; set; }

        [Outlet]
        private NSPopUpButton FileExtensionsPopUp { get; set; }

        [Outlet]
        private NSButton OkButton { get; set; }

        [Action("CancelButtonAction:")]
        private void CancelButtonAction(NSButton sender)
        {
            Response = UserDialogResponse.Cancel;
        }

        [Action("ExportTimeRangeRadioButtonAction:")]
        private void ExportTimeRangeRadioButtonAction(NSButton sender)
        {
            // Any sender other than the selection radio button is treated as Track.
            var timeRangeOption = sender == ExportSelectionRadioButton
                ? TimeRangeOption.Selection
                : TimeRangeOption.Track;

            ViewModel.SelectedTimeRangeOption = timeRangeOption;
        }

        [Action("FileExtensionsPopUpAction:")]
        private void FileExtensionsPopUpAction(NSPopUpButton sender)
        {
            // The selected item's title is taken as the extension, so titles must equal the
            // strings given to SetFileExtensions.
            ViewModel.SelectedFileTypeExtension = sender.SelectedItem.Title;
        }

        [Action("OkButtonAction:")]
        private void OkButtonAction(NSButton sender)
        {
            Response = UserDialogResponse.Ok;
        }

        [Action("SaveAsAction:")]
        private void SaveAsAction(NSButton sender)
        {
            // The view model handles the request for a file path. Any change to the directory or
            // filename returns to the controls through its change events.
            ViewModel.FilePathRequested();
        }

        private void ReleaseDesignerOutlets()
        {
            if (ExportDirectoryTextField != null)
            {
                ExportDirectoryTextField.Dispose();
                ExportDirectoryTextField = null;
            }

            if (ExportFilenameTextField != null)
            {
                ExportFilenameTextField.Dispose();
                ExportFilenameTextField = null;
            }

            if (ExportFilenameWarningTextField != null)
            {
                ExportFilenameWarningTextField.Dispose();
                ExportFilenameWarningTextField = null;
            }

            if (ExportSelectionRadioButton != null)
            {
                ExportSelectionRadioButton.Dispose();
                ExportSelectionRadioButton = null;
            }

            if (ExportTrackRadioButton != null)
            {
                ExportTrackRadioButton.Dispose();
                ExportTrackRadioButton = null;
            }

            if (FileExtensionsPopUp != null)
            {
                FileExtensionsPopUp.Dispose();
                FileExtensionsPopUp = null;
            }

            if (OkButton != null)
            {
                OkButton.Dispose();
                OkButton = null;
            }
        }
    }
}
