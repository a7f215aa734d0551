/*
 * Drives the trial notification view. It shows the trial message from the resolved trial view
 * model and forwards the buy, enter-license, continue and exit button actions to that model.
 * ConfigureForReminder and ConfigureForExpired set the title straight away, and record which of
 * the continue and exit buttons to hide. Those flags reach the buttons only when UpdateControls
 * runs from ViewDidLoad. For the configure call to change the buttons, it therefore has to come
 * before the view loads.
 */
using System;

using AppKit;

using Foundation;

using Playable.Application.Licensing.Trial;
using Playable.Common.DependencyInjection;

namespace Playable.Mac.Views.TrialNotification
{
    [Register("TrialNotificationViewController")]
    public class TrialNotificationViewController
        : UserRespondableViewController
    {
        private readonly ITrialViewModel _trialViewModel;

        /// <summary>
        /// Both flags start false, so if neither configure method is called, both buttons are
        /// shown.
        /// </summary>
        private bool _hideContinueTrialButton;
        private bool _hideExitPlayableButton;

        public TrialNotificationViewController(IntPtr handle) 
            : base(handle)
        {
            _trialViewModel = DependencyContainer.Instance.Resolve<ITrialViewModel>();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            UpdateControls();
        }

        private void UpdateControls()
        {
            // TrialReminderMessage is used in both configurations, so the expired notice shows the
            // same message property as the reminder.
            MessageTextField.StringValue = _trialViewModel.TrialReminderMessage;
            UpdateContinueTrialButton();
            UpdateExitPlayableButton();
        }

        private void UpdateContinueTrialButton()
        {
            ContinueTrialButton.Hidden = _hideContinueTrialButton;
        }

        private void UpdateExitPlayableButton()
        {
            ExitPlayableButton.Hidden = _hideExitPlayableButton;
        }

        public void ConfigureForReminder()
        {
            Title = "Trial";

            _hideContinueTrialButton = false;
            // Reminder layout: continue is offered and exit is hidden. ConfigureForExpired sets
            // the reverse.
            _hideExitPlayableButton = true;
        }

        public void ConfigureForExpired()
        {
            Title = "Trial Expired";

            _hideContinueTrialButton = true;
            _hideExitPlayableButton = false;
        }

        /// <summary>
        /// Selectors exported so the storyboard's buttons can target them. Each one only forwards
        /// to the trial view model and ignores the sender.
        /// </summary>
        [Export("buyLicense:")]
        private void BuyLicense(NSObject sender)
        {
            _trialViewModel.RequestBuyLicense();
        }

        [Export("enterLicense:")]
        private void EnterLicense(NSObject sender)
        {
            _trialViewModel.EnterLicenseDetails();
        }
        
        [Export("continueTrial:")]
        private void ContinueTrial(NSObject sender)
        {
            _trialViewModel.ContinueTrial();
        }
        
        [Export("exitPlayable:")]
        private void ExitPlayable(NSObject sender)
        {
            _trialViewModel.ExitApplication();
        }

        [Outlet]
        private NSButton BuyLicenseButton { get; set; }

        [Outlet]
        private NSButton ContinueTrialButton { get; set; }

        [Outlet]
        private NSButton ExitPlayableButton { get; set; }

        [Outlet]
        private NSTextField MessageTextField { get; set; }

        /// <summary>
        /// Disposes and clears each of the four outlets that is set, so repeated calls skip outlets
        /// already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ContinueTrialButton != null)
            {
                ContinueTrialButton.Dispose();
                ContinueTrialButton = null;
            }

            if (ExitPlayableButton != null)
            {
                ExitPlayableButton.Dispose();
                ExitPlayableButton = null;
            }

            if (BuyLicenseButton != null)
            {
                BuyLicenseButton.Dispose();
                BuyLicenseButton = null;
            }

            if (MessageTextField != null)
            {
                MessageTextField.Dispose();
                MessageTextField = null;
            }
        }
    }
}
