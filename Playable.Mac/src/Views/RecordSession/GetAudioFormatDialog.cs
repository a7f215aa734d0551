/*
 * Dialog that asks for an audio file extension. It forwards the choices and the initial selection
 * to its view controller, and SelectedFilenameExtension reads back whatever the user last picked
 * in the popup.
 */
using Playable.Application.RecordSession;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.RecordSession
{
    internal class GetAudioFormatDialog : Dialog<RecordSessionGetAudioFormatViewController>, IGetAudioFormatDialog
    {
        public string[] FileExtensions
        {
            set { ViewController.FileExtensions = value; }
        }

        public string SelectedFilenameExtension
        {
            get { return ViewController.SelectedFileExtension; }
            set { ViewController.SelectedFileExtension = value; }
        }
    }
}
