/*
 * Connects a PitchView to the application's current pitch view model. The constructor follows
 * PitchViewModelChanged, takes the current model and subscribes to the "TrackPitchActivated"
 * message. The model's value reaches the view only when the model is replaced or the view loads,
 * because no model events are attached. Edits in the view are not written to the model; they are
 * sent as a "TrackPitchChanged" message carrying the semitone value.
 */
using System;
using AppKit;
using Foundation;
using Playable.Application;
using Playable.Application.Pitch;
using Playable.Common.DependencyInjection;
using Playable.Messaging;
using Playable.Application.Events;

namespace Playable.Mac.Views.TrackControl.PitchControl
{
    [Register("PitchViewController")]
    public class PitchViewController : NSViewController
    {
        private IPitchViewModel _pitchViewModel;

        public PitchViewController(IntPtr handle) : base(handle)
        {
            var application = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            application.PitchViewModelChanged += HandlePitchViewModelChanged;
            PitchViewModel = application.PitchViewModel;
            MessageService.Instance.Subscribe(this, "TrackPitchActivated", HandleTrackPitchActivatedMessage);
        }

        /// <summary>
        /// Marshals to the main thread because the setter updates the PitchView.
        /// </summary>
        private void HandlePitchViewModelChanged(object sender, EventArgs<IPitchViewModel> e) =>
            InvokeOnMainThread(() => PitchViewModel = e.Value);

        private IPitchViewModel PitchViewModel
        {
            get => _pitchViewModel;
            set
            {
                // Only replacing the model refreshes the view. Later pitch changes inside the same
                // model are not shown here.
                if (ReferenceEquals(_pitchViewModel, value))
                {
                    return;
                }

                _pitchViewModel = value;
                UpdatePitchView();
            }
        }

        [Outlet]
        private PitchView PitchView { get; set; }

        public override void ViewDidLoad()
        {
            // Limits are set before the first UpdatePitchView, so the initial value is placed
            // within -24 to 24.
            PitchView.MinValue = -24;
            PitchView.MaxValue = 24;
            PitchView.ValueChanged += PitchView_ValueChanged;
            UpdatePitchView();
        }

        /// <summary>
        /// With no model the view is disabled and reset to its own default value. Until the view
        /// loads there is no PitchView; ViewDidLoad makes the first update.
        /// </summary>
        private void UpdatePitchView()
        {
            if (!ViewLoaded)
            {
                return;
            }

            PitchView.Enabled = _pitchViewModel != null;
            PitchView.PitchSemitones = _pitchViewModel?.Pitch ?? PitchView.DefaultValue;
        }

        /// <summary>
        /// Broadcasts the new value rather than writing PitchViewModel, so this controller needs no
        /// model to report an edit.
        /// </summary>
        private void PitchView_ValueChanged(object sender, EventArgs e) =>
            MessageService.Instance.Send("TrackPitchChanged",
                PitchView.PitchSemitones);

        /// <summary>
        /// Handles "TrackPitchActivated" by giving the PitchView keyboard focus on the main thread.
        /// </summary>
        private void HandleTrackPitchActivatedMessage() => InvokeOnMainThread(() => PitchView.Focus());

        private void ReleaseDesignerOutlets()
        {
            if (PitchView != null)
            {
                PitchView.Dispose();
                PitchView = null;
            }
        }
    }
}
