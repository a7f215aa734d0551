/*
 * Shows export progress: it keeps the progress text and message in fields and pushes them into its
 * text fields on the main thread. A value set before the view loads is kept in its field and
 * applied in ViewDidLoad, because the update methods return early while the outlets are still
 * null. ViewDidLoad also starts the progress indicator animating. The cancel button records Cancel
 * as the inherited Response, which is how the owning dialog learns of it.
 */
using System;
using AppKit;
using Foundation;
using Playable.Application.Users;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.Export
{
    [Register("ExportingAudioViewController")]
    public class ExportingAudioViewController : UserRespondableViewController
    {
        /// <summary>
        /// Latest progress text; null shows as an empty field.
        /// </summary>
        private string _progressText;
        /// <summary>
        /// Latest message; null shows the default "Exporting audio..." text.
        /// </summary>
        private string _message;


        public ExportingAudioViewController(IntPtr handle)
            : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            ProgressIndicator.StartAnimation(this);

            UpdateProgressText();
            UpdateMessage();
        }

        public string ProgressText
        {
            set
            {
                // An unchanged value skips a redundant main-thread dispatch.
                if (_progressText == value)
                {
                    return;
                }

                _progressText = value;
                UpdateProgressText();
            }
        }
        
        public string Message
        {
            set
            {
                if (_message == value)
                {
                    return;
                }

                _message = value;
                UpdateMessage();
            }
        }
        
        private void UpdateProgressText()
        {
 
            // Before the view loads the outlet is null, so nothing is written yet; ViewDidLoad
            // applies the stored value later.
            if(ProgressTextField == null) {
                return;
            }
    
            // The assignment is marshaled to the main thread, as AppKit controls require.
            InvokeOnMainThread(() => { ProgressTextField.StringValue = _progressText ?? ""; });
        }
    

        private void UpdateMessage()
        {
            if(MessageTextField == null) {
                return;
            }
    
            // A null message falls back to a default text, unlike the progress text, which falls
            // back to empty.
            InvokeOnMainThread(() => { MessageTextField.StringValue = _message ?? "Exporting audio..."; });
        }

        #region action methods
        
        [Export("cancelButtonAction:")]
        private void CancelButtonAction(NSObject sender)
        {
            Response = UserDialogResponse.Cancel;
        }
        #endregion

        
        #region designer defined outlets
        [Outlet]
        private NSTextField MessageTextField { get; set; }
        
        [Outlet]
        private NSProgressIndicator ProgressIndicator { get; set; }
        
        [Outlet]
        private NSTextField ProgressTextField { get; set; }
        #endregion


        #region release of native resources

        /// <summary>
        /// Disposes each connected outlet and sets it to null, so a second call finds nothing left
        /// to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ProgressIndicator != null)
            {
                ProgressIndicator.Dispose();
                ProgressIndicator = null;
            }
            
            
            if (ProgressTextField != null)
            {
                ProgressTextField.Dispose();
                ProgressTextField = null;
            }
            
            
            if (MessageTextField != null)
            {
                MessageTextField.Dispose();
                MessageTextField = null;
            }
        }

        #endregion release of native resources
    }
}
