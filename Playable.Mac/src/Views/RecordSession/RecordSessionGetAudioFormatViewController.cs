/*
 * Presents a list of file extensions in a popup and tracks the selected one. FileExtensions and
 * SelectedFileExtension are plain storage that reaches the popup only in ViewDidLoad, so both must
 * be set before the view loads; later changes do not update the popup. Choosing an item copies its
 * title back into SelectedFileExtension. OK and Cancel record the matching Response.
 */
using Playable.Mac.Controls.Dialogs;
using System;
using AppKit;
using Foundation;
using Playable.Application.Users;

namespace Playable.Mac.Views.RecordSession
{
    [Register("RecordSessionGetAudioFormatViewController")]
    public class RecordSessionGetAudioFormatViewController : UserRespondableViewController
    {
        public RecordSessionGetAudioFormatViewController(IntPtr handle)
            : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            UpdateControls();
        }


        private void UpdateControls()
        {
            // The list must be filled first, because selecting an extension needs an item with
            // that title to exist.
            SetFileExtensions(FileExtensions);
            SetSelectedFileExtension(SelectedFileExtension);
        }

        
        public string[] FileExtensions { get; set; }

        public string SelectedFileExtension { get; set; }


        private void SetFileExtensions(string[] fileExtensions)
        {
            // Clearing first removes any items from the interface file, so the popup holds exactly
            // the given extensions.
            FileExtensionsPopup.RemoveAllItems();
            FileExtensionsPopup.AddItems(fileExtensions);
        }

        private void SetSelectedFileExtension(string fileExtension)
        {
            FileExtensionsPopup.SelectItem(fileExtension);
        }


        #region action methods
        
        [Export("cancelButtonAction:")]
        private void CancelButtonAction(NSObject sender)
        {
            Response = UserDialogResponse.Cancel;
        }

        [Export("okButtonAction:")]
        private void OkButtonAction(NSObject sender)
        {
            Response = UserDialogResponse.Ok;
        }

        [Export("fileExtensionsPopUpAction:")]
        private void FileExtensionsPopUpAction(NSPopUpButton popUpButton)
        {
            // Item titles are the extension strings that were added, so the title is the chosen
            // extension.
            SelectedFileExtension = popUpButton.SelectedItem.Title;
        }
        #endregion


        #region designer defined outlets
        [Outlet]
        private NSPopUpButton FileExtensionsPopup { get; set; }
        #endregion


        #region release of native resources
        /// <summary>
        /// Disposes and clears the popup outlet if it is connected.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (FileExtensionsPopup != null)
            {
                FileExtensionsPopup.Dispose();
                FileExtensionsPopup = null;
            }
        }
        #endregion release of native resources
    }
}
