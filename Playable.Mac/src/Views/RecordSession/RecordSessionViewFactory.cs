/*
 * Creates the record session dialogs and overlays, a new instance for each call. The audio format
 * dialog gets its extension list and selection before it is returned. Its controller needs them
 * set early, because it copies them into the popup only when its view loads.
 */
using Playable.Application.RecordSession;

namespace Playable.Mac.Views.RecordSession
{
    public class RecordSessionViewFactory : IRecordSessionViewFactory
    {
        public IRecordSessionIntroDialog CreateNewIntroDialog()
        {
            return new RecordSessionIntroDialog();
        }

        public IGetAudioFormatDialog CreateNewGetAudioFormatDialog(string[] filenameExtensions, string selectedFilenameExtension)
        {
            var newDialog = new GetAudioFormatDialog();
            // Extensions are set before the selection, matching the order in which the controller
            // applies them to the popup.
            newDialog.FileExtensions = filenameExtensions;
            newDialog.SelectedFilenameExtension = selectedFilenameExtension;
            return newDialog;
        }

        public IAwaitingCaptureOverlay CreateNewAwaitingCaptureOverlay()
        {
            return new AwaitingCaptureOverlay();
        }

        public ICapturingOverlay CreateNewCapturingOverlay()
        {
            return new CapturingOverlay();
        }
    }
}
