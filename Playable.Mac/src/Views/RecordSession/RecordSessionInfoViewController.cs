/*
 * Intro dialog controller with a skip-intro checkbox bound to the SkipIntro property. The property
 * is copied into the checkbox once in ViewDidLoad, and each checkbox click copies the state back.
 * A value set after the view loads is therefore stored but not shown. OK and Cancel record the
 * matching Response.
 */
using System;
using AppKit;
using Foundation;
using Playable.Application.Users;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.RecordSession
{
    [Register("RecordSessionInfoViewController")]
    public class RecordSessionInfoViewController : UserRespondableViewController
    {
        public RecordSessionInfoViewController(IntPtr handle)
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
            UpdateSkipIntroControlFromProperty();
        }

        
        public bool SkipIntro { get; set; }


        private void UpdateSkipIntroControlFromProperty()
        {
            // True maps to On and false to Off; the mixed state is never set here.
            SkipIntroCheckbox.State = SkipIntro ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        private void UpdateSkipIntroPropertyFromControl()
        {
             // Any state other than On, including Mixed, reads as false.
             SkipIntro = SkipIntroCheckbox.State == NSCellStateValue.On;
        }
        
        
        [Outlet]
        private NSButton SkipIntroCheckbox { get; set; }

        [Action("SkipIntroAction:")]
        private void SkipIntroAction(NSButton sender)
        {
            UpdateSkipIntroPropertyFromControl();
        }

        [Action("CancelButtonAction:")]
        private void CancelButtonAction(NSButton sender)
        {
            Response = UserDialogResponse.Cancel;
        }

        [Action("OkButtonAction:")]
        private void OkButtonAction(NSButton sender)
        {
            Response = UserDialogResponse.Ok;
        }
        
        
        /// <summary>
        /// Disposes and clears the checkbox outlet if it is connected.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (SkipIntroCheckbox != null)
            {
                SkipIntroCheckbox.Dispose();
                SkipIntroCheckbox = null;
            }
        }
    }
}
