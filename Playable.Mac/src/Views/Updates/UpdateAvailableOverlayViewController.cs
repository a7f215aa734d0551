/*
 * Presents an update-available message in an info overlay, and turns its download, skip and
 * dismiss buttons into a user action written to the update view model. The overlay class
 * subscribes to the model's Closed event so it can close itself, then hands the model to its view
 * controller. The controller keeps that model permanently and subscribes to its message changes.
 * When the view loads, it shows the current message and reports to the model that it was shown.
 * Every write to the message field is queued to the main thread, whether it comes from loading or
 * from the change event.
 */
using System;

using AppKit;

using Foundation;

using Playable.Application.ApplicationUpdates;
using Playable.Application.Events;
using Playable.Mac.Controls;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.Updates
{
    [Register("UpdateAvailableOverlayViewController")]
    public class UpdateAvailableOverlayViewController
        : NSViewController
    {
        private IApplicationUpdateAvailableViewModel _viewModel;

        public UpdateAvailableOverlayViewController(IntPtr handle) 
            : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            Box.FillColor = CurrentTheme.InfoOverlayBackgroundColor;

            UpdateFromViewModel();

            // Shown is reported only after the message has been placed in the field. With no model
            // set, nothing is reported.
            ViewModel?.Shown();
        }

        public IApplicationUpdateAvailableViewModel ViewModel
        {
            private get { return _viewModel; }
            set
            {
                // Once a non-null model is held, any further assignment throws. Assigning null
                // first leaves the field empty, so a later assignment still succeeds.
                if (_viewModel != null)
                {
                    throw new InvalidOperationException("Cannot set view model once set.");    
                }

                _viewModel = value;

                // A null model is stored without subscribing, and Subscribe returns early for it.
                Subscribe(_viewModel);
            }
        }

        private void Subscribe(IApplicationUpdateAvailableViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            viewModel.MessageChanged += ViewModelOnMessageChanged;
        }

        private void ViewModelOnMessageChanged(object sender, EventArgs<string> e)
        {
            // The message carried by the event is used directly rather than read back from the
            // model.
            SetMessageTextField(e.Value);
        }

        private void UpdateFromViewModel()
        {
            if (ViewModel != null)
            {
                SetMessageTextField(ViewModel.Message);
            }
        }

        private void SetMessageTextField(string message)
        {
            InvokeOnMainThread(() =>
            {
                // A null message is shown as empty text.
                MessageTextField.StringValue = message ?? "";
            });
        }

        /// <summary>
        /// Each button action does nothing when no model is set. Otherwise it passes the user's
        /// choice on by setting UserAction.
        /// </summary>
        [Export("download:")]
        private void Download(NSObject sender)
        {
            if (ViewModel != null)
            {
                ViewModel.UserAction = ApplicationUpdateAvailableUserAction.Download;
            }
        }

        [Export("skipUpdate:")]
        private void SkipUpdate(NSObject sender)
        {
            if (ViewModel != null)
            {
                ViewModel.UserAction = ApplicationUpdateAvailableUserAction.SkipUpdate;
            }
        }

        [Export("dismiss:")]
        private void Dismiss(NSObject sender)
        {
            if (ViewModel != null)
            {
                ViewModel.UserAction = ApplicationUpdateAvailableUserAction.Dismiss;
            }
        }

        [Outlet]
        private NSBox Box { get; set; }

        [Outlet]
        private NSTextField MessageTextField { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (Box != null)
            {
                Box.Dispose();
                Box = null;
            }

            if (MessageTextField != null)
            {
                MessageTextField.Dispose();
                MessageTextField = null;
            }
        }
    }

    internal class ApplicationUpdateAvailableOverlay
        : InfoOverlay<UpdateAvailableOverlayViewController>, IApplicationUpdateAvailableView
    {
        public ApplicationUpdateAvailableOverlay(IApplicationUpdateAvailableViewModel viewModel)
        {
            // When the model raises Closed, this overlay closes itself through ViewModelOnClosed.
            viewModel.Closed += ViewModelOnClosed;

            // Handing the model on throws if the controller already holds a non-null model.
            ViewController.ViewModel = viewModel;
        }

        private void ViewModelOnClosed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
