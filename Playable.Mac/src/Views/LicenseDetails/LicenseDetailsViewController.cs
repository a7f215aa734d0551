/*
 * Two-way binds the license entry form to the license details view model held by the application
 * view model. Edits to the email and key fields are trimmed and written to the view model. The
 * view model's validity, result text and key text changes are pushed back to the controls on the
 * main thread. OK and Cancel first call the view model's accept or cancel method, then raise
 * UserResponded with the matching response. View model subscriptions are made in the constructor
 * and removed in Dispose, while control handlers are attached in ViewDidLoad.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Common.DependencyInjection;
using Playable.Application.Licensing.LicenseDetails;
using Playable.Application;
using Playable.Application.Events;
using Playable.Application.Users;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.LicenseDetails
{
    [Register("LicenseDetailsViewController")]
    public class LicenseDetailsViewController : NSViewController, IUserRespondable
    {
        private readonly ILicenseDetailsViewModel _viewModel;
        
        public event EventHandler<EventArgs<UserDialogResponse>> UserResponded;
        
        public LicenseDetailsViewController(IntPtr handle)
            : base(handle)
        {
            // The handle-only constructor takes no dependencies, so the view model is fetched from
            // the dependency container.
            var app = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _viewModel = app.LicenseDetailsViewModel;
            _viewModel.IsLicenseValidChanged += ViewModelOnIsLicenseValidChanged;
            _viewModel.ValidationResultTextChanged += ViewModelOnValidationResultTextChanged;
            _viewModel.LicenseKeyTextChanged += ViewModelOnLicenseKeyTextChanged;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            EmailTextField.Changed += EmailTextFieldOnChanged;
            LicenseKeyTextField.Changed += LicenseKeyTextFieldOnChanged;
            // Fills every control from the view model's current state, which may predate these
            // subscriptions.
            UpdateControls();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removing the handlers stops the shared view model from keeping this controller alive.
            _viewModel.IsLicenseValidChanged -= ViewModelOnIsLicenseValidChanged;
            _viewModel.ValidationResultTextChanged -= ViewModelOnValidationResultTextChanged;
            _viewModel.LicenseKeyTextChanged -= ViewModelOnLicenseKeyTextChanged;
        }

        private void UpdateControls()
        {
            // Null view model strings become empty field values.
            EmailTextField.StringValue = _viewModel.Email ?? "";
            LicenseKeyTextField.StringValue = _viewModel.LicenseKeyText ?? "";
            ResultLabel.StringValue = _viewModel.ValidationResultText ?? "";
            // OK stays disabled until the license is valid; ViewModelOnIsLicenseValidChanged keeps
            // it in step afterwards.
            OkButton.Enabled = _viewModel.LicenseIsValid;
            UpdateResultColor(_viewModel.LicenseIsValid);
        }


        private void ViewModelOnIsLicenseValidChanged(object sender, EventArgs<bool> e)
        {
            InvokeOnMainThread(() =>
            {
                OkButton.Enabled = e.Value;
                UpdateResultColor(e.Value);
            });
        }

        private void UpdateResultColor(bool isLicenseValid)
        {
            // A valid license shows the result in the normal label color, and an invalid one in
            // system red.
            ResultLabel.TextColor = isLicenseValid ? NSColor.LabelColor : NSColor.SystemRedColor;
        }

        private void ViewModelOnValidationResultTextChanged(object sender, EventArgs<string> e)
        {
            InvokeOnMainThread(() => { ResultLabel.StringValue = e.Value ?? ""; });
        }

        private void ViewModelOnLicenseKeyTextChanged(object sender, EventArgs<string> e)
        {
            InvokeOnMainThread(() => { LicenseKeyTextField.StringValue = e.Value ?? ""; });
        }

        private void EmailTextFieldOnChanged(object sender, EventArgs e)
        {
            var value = EmailTextField.StringValue.Trim();
            EmailTextField.StringValue = value;
            _viewModel.Email = value;
        }

        private void LicenseKeyTextFieldOnChanged(object sender, EventArgs e)
        {
            // Unlike the email, the key field is not rewritten here; it changes only when the view
            // model raises LicenseKeyTextChanged.
            _viewModel.LicenseKeyText = LicenseKeyTextField.StringValue.Trim();
        }

        [Export("okAction:")]
        private void OkAction(NSObject sender)
        {
            // Accept runs before UserResponded, so the entry is committed before listeners react
            // to the OK response.
            _viewModel.AcceptLicenseDetailsEntry();
            UserResponded?.Invoke(this, new EventArgs<UserDialogResponse>(UserDialogResponse.Ok));
        }

        [Export("cancelAction:")]
        private void CancelAction(NSObject sender)
        {
            // Cancel is passed to the view model before listeners get the Cancel response.
            _viewModel.CancelLicenseDetailsEntry();
            UserResponded?.Invoke(this, new EventArgs<UserDialogResponse>(UserDialogResponse.Cancel));
        }


        #region designer defined outlets
        [Outlet]
        private NSTextField EmailTextField { get; set; }
        
        [Outlet]
        private NSTextField LicenseKeyTextField { get; set; }
        
        [Outlet]
        private NSButton OkButton { get; set; }
        
        [Outlet]
        private NSTextField ResultLabel { get; set; }
        #endregion


        #region release of native resources
        /// <summary>
        /// Disposes and clears each connected outlet; outlets that are already null are skipped.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (EmailTextField != null)
            {
                EmailTextField.Dispose();
                EmailTextField = null;
            }
            
            if (LicenseKeyTextField != null)
            {
                LicenseKeyTextField.Dispose();
                LicenseKeyTextField = null;
            }
            
            if (OkButton != null)
            {
                OkButton.Dispose();
                OkButton = null;
            }
            
            if (ResultLabel != null)
            {
                ResultLabel.Dispose();
                ResultLabel = null;
            }
        }
        #endregion release of native resources
    }
}
