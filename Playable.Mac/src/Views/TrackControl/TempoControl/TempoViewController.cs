/*
 * Binds a TempoView to the application's current tempo view model in both directions. Each of the
 * model's seven events refreshes one part of the view on the main thread. View changes go back in
 * two ways: increment settings are written to the model on the main thread, while the tempo value
 * is broadcast as a "TrackTempoChanged" message. The constructor follows TempoViewModelChanged and
 * takes the current model. The setter swaps handlers and refreshes, which does nothing until
 * ViewDidLoad runs.
 */
using System;
using AppKit;
using Foundation;
using Playable.Application;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Application.Tempo;
using Playable.Messaging;
using Playable.Application.Events;

namespace Playable.Mac.Views.TrackControl.TempoControl
{
    [Register("TempoViewController")]
    public class TempoViewController : NSViewController
    {
        private ITempoViewModel _tempoViewModel;

        public TempoViewController(IntPtr handle) : base(handle)
        {
            var applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            applicationViewModel.TempoViewModelChanged += HandleTempoViewModelChanged;
            TempoViewModel = applicationViewModel.TempoViewModel;
        }

        /// <summary>
        /// Marshals to the main thread because the setter refreshes the TempoView.
        /// </summary>
        private void HandleTempoViewModelChanged(object sender, EventArgs<ITempoViewModel> e) =>
            InvokeOnMainThread(() => TempoViewModel = e.Value);

        [Outlet]
        private TempoView TempoView { get; set; }

        public override void ViewDidLoad()
        {
            TempoView.ValueChanged += TempoViewValueChanged;
            TempoView.IncrementEnabledChanged += TempoViewIncrementEnabledChanged;
            TempoView.IncrementValueChanged += TempoViewIncrementValueChanged;
            TempoView.IncrementLoopCountChanged += TempoViewIncrementLoopCountChanged;
            UpdateTempoView();
        }

        private ITempoViewModel TempoViewModel
        {
            get => _tempoViewModel;
            set
            {
                // Skipping the same instance keeps its seven handlers from being attached twice.
                if (ReferenceEquals(_tempoViewModel, value))
                {
                    return;
                }

                // Detaching from the old model first means its events can no longer change the
                // view after the switch.
                RemoveEventHandlers(_tempoViewModel);
                _tempoViewModel = value;
                AddEventHandlers(_tempoViewModel);
                UpdateTempoView();
            }
        }

        private void AddEventHandlers(ITempoViewModel tempoViewModel)
        {
            if (tempoViewModel == null)
            {
                return;
            }
            tempoViewModel.Activated += TempoViewModelOnActivated;
            tempoViewModel.TempoPercentageChanged += TempoViewModelOnTempoPercentageChanged;
            tempoViewModel.IncrementEnabledChanged += TempoViewModelOnIncrementEnabledChanged;
            tempoViewModel.IncrementPercentageChanged += TempoViewModelOnIncrementPercentageChanged;
            tempoViewModel.IncrementLoopCountChanged += TempoViewModelOnIncrementLoopCountChanged;
            tempoViewModel.RemainingIncrementLoopCountChanged += TempoViewModelOnRemainingIncrementLoopCountChanged;
            tempoViewModel.IncrementProgressIsVisibleChanged += TempoViewModelOnIncrementProgressIsVisibleChanged;
        }

        /// <summary>
        /// Must detach exactly the seven handlers that AddEventHandlers attaches. A null model is a
        /// no-op.
        /// </summary>
        private void RemoveEventHandlers(ITempoViewModel tempoViewModel)
        {
            if (tempoViewModel == null)
            {
                return;
            }
            tempoViewModel.Activated -= TempoViewModelOnActivated;
            tempoViewModel.TempoPercentageChanged -= TempoViewModelOnTempoPercentageChanged;
            tempoViewModel.IncrementEnabledChanged -= TempoViewModelOnIncrementEnabledChanged;
            tempoViewModel.IncrementPercentageChanged -= TempoViewModelOnIncrementPercentageChanged;
            tempoViewModel.IncrementLoopCountChanged -= TempoViewModelOnIncrementLoopCountChanged;
            tempoViewModel.RemainingIncrementLoopCountChanged -= TempoViewModelOnRemainingIncrementLoopCountChanged;
            tempoViewModel.IncrementProgressIsVisibleChanged -= TempoViewModelOnIncrementProgressIsVisibleChanged;
        }

        /// <summary>
        /// The model's Activated event moves keyboard focus to the tempo field.
        /// </summary>
        private void TempoViewModelOnActivated(object sender, EventArgs e) =>
            InvokeOnMainThread(TempoView.Focus);

        private void TempoViewModelOnTempoPercentageChanged(object sender, EventArgs e) =>
            InvokeOnMainThread(UpdateTempoViewTempoPercentage);

        private void TempoViewModelOnIncrementEnabledChanged(object sender, EventArgs e) =>
            InvokeOnMainThread(UpdateTempoViewIncrementEnabled);

        private void TempoViewModelOnIncrementPercentageChanged(object sender, EventArgs e) =>
            InvokeOnMainThread(UpdateTempoViewIncrementPercentage);

        private void TempoViewModelOnIncrementLoopCountChanged(object sender, EventArgs e) =>
            InvokeOnMainThread(UpdateTempoViewIncrementLoopCount);

        /// <summary>
        /// The bar's value is the remaining loop count and its maximum is the loop count. For
        /// example, 3 of 4 remaining fills three quarters of the bar.
        /// </summary>
        private void TempoViewModelOnRemainingIncrementLoopCountChanged(object sender, EventArgs e) =>
            InvokeOnMainThread(UpdateIncrementBarValue);

        private void TempoViewModelOnIncrementProgressIsVisibleChanged(object sender, EventArgs e) =>
            InvokeOnMainThread(UpdateIncrementBarVisibility);

        /// <summary>
        /// Refreshes every control from the current model. With a null model it shows the defaults:
        /// 100% tempo, increment 1, 1 loop, and the bar at 0 and hidden. Until the view loads there
        /// is nothing to refresh.
        /// </summary>
        private void UpdateTempoView()
        {
            if (!ViewLoaded)
            {
                return;
            }

            // The enabled state is set first; the other updates fill in values or their null-model
            // defaults.
            UpdateTempoViewEnabled();
            UpdateTempoViewTempoPercentage();
            UpdateTempoViewIncrementEnabled();
            UpdateTempoViewIncrementPercentage();
            UpdateTempoViewIncrementLoopCount();
            UpdateIncrementBarValue();
            UpdateIncrementBarVisibility();
        }

        private void UpdateTempoViewEnabled()
            => TempoView.Enabled = TempoViewModel != null;

        /// <summary>
        /// The cast truncates, so a tempo of 99.7 shows as 99.
        /// </summary>
        private void UpdateTempoViewTempoPercentage()
            => TempoView.TempoPercentage = TempoViewModel == null ? 100 : (int)TempoViewModel.TempoPercentage;

        private void UpdateTempoViewIncrementEnabled()
            => TempoView.IncrementEnabled = TempoViewModel != null && TempoViewModel.IncrementEnabled;

        private void UpdateTempoViewIncrementPercentage()
            => TempoView.IncrementPercentage = TempoViewModel?.IncrementPercentage.RoundToInt() ?? 1;

        private void UpdateTempoViewIncrementLoopCount()
            => TempoView.IncrementLoopCount = TempoViewModel?.IncrementLoopCount ?? 1;

        private void UpdateIncrementBarValue()
            => TempoView.IncrementBarValue = TempoViewModel?.RemainingIncrementLoopCount ?? 0;

        private void UpdateIncrementBarVisibility()
            => TempoView.IncrementBarIsVisible = TempoViewModel?.IncrementProgressIsVisible ?? false;

        /// <summary>
        /// The tempo is not written to the model here; it is sent as a message with the view's
        /// rounded value.
        /// </summary>
        private void TempoViewValueChanged(object sender, EventArgs e) =>
            MessageService.Instance.Send("TrackTempoChanged",
                TempoView.TempoPercentage);

        /// <summary>
        /// Writing the model may raise IncrementEnabledChanged, which sets the view to the same
        /// value, and TempoView's equality check ends that loop. With no model, the change stays in
        /// the view only.
        /// </summary>
        private void TempoViewIncrementEnabledChanged(object sender, EventArgs e)
        {
            if (TempoViewModel != null)
            {
                InvokeOnMainThread(() =>
                {
                    TempoViewModel.IncrementEnabled = TempoView.IncrementEnabled;
                });
            }
        }

        private void TempoViewIncrementValueChanged(object sender, EventArgs e)
        {
            if (TempoViewModel != null)
            {
                InvokeOnMainThread(() =>
                {
                    TempoViewModel.IncrementPercentage = TempoView.IncrementPercentage;
                });
            }
        }

        /// <summary>
        /// The loop count typed or stepped in the view is copied to the model. Nothing is written
        /// when there is no model.
        /// </summary>
        private void TempoViewIncrementLoopCountChanged(object sender, EventArgs e)
        {
            if (TempoViewModel != null)
            {
                InvokeOnMainThread(() =>
                {
                    TempoViewModel.IncrementLoopCount = TempoView.IncrementLoopCount;
                });
            }
        }

        /// <summary>
        /// Disposes the TempoView outlet if connected and clears the property.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (TempoView != null)
            {
                TempoView.Dispose();
                TempoView = null;
            }
        }
    }
}
