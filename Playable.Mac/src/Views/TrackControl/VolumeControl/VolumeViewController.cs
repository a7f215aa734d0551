/*
 * Binds the application's current volume view model to the master volume, track gain and pan
 * sliders and their labels, in both directions. Model events are marshalled to the main thread and
 * copied into private cached properties, and each property's setter rewrites its controls only
 * when the value really changes. Slider and button actions write straight back to the view model
 * and do nothing while it is null. Swapping the view model moves the handlers from the old one to
 * the new one and then refreshes every control, so the outlets must be connected before the first
 * assignment, which happens in ViewDidLoad.
 */
using Foundation;
using System;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Playable.Application;
using Playable.Application.Events;
using Playable.Application.Settings;
using Playable.Application.Track;
using Playable.Application.Volume;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Domain;
using Playable.Mac.Controls;
using Playable.Mac.Extensions;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.TrackControl.VolumeControl
{
    /// <summary>
    /// Two-way binding between the volume view model and the master, track gain and pan sliders.
    /// </summary>
    [Register("VolumeViewController")]
    public class VolumeViewController : NSViewController
    {
        /// <summary>
        /// This is held for the controller's lifetime because ViewDidLoad reads its VolumeViewModel
        /// for the first binding.
        /// </summary>
        private readonly IApplicationViewModel _applicationViewModel;
        private IVolumeViewModel _volumeViewModel;
        /// <summary>
        /// These are cached copies of what the controls show. The property setters compare against
        /// them, so a control is written only when its value differs.
        /// </summary>
        private decimal _masterVolume;
        private decimal _gain;
        private decimal _panPercentage;
        private bool _panIsEnabled;

        public VolumeViewController(IntPtr handle) : base(handle)
        {
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            // Later swaps of the volume view model arrive through this event, while the first
            // binding waits for ViewDidLoad.
            _applicationViewModel.VolumeViewModelChanged += HandleVolumeViewModelChanged;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Track gain runs from the slider minimum up to ×5. Master volume and pan keep their
            // designer ranges.
            TrackVolumeSlider.MaxValue = (double)ApplicationSettings.MaxTrackGain;

            // Bound in ViewDidLoad, unlike the other controllers, because the update methods write
            // to outlets immediately.
            VolumeViewModel = _applicationViewModel.VolumeViewModel;
        }
        
        private void HandleVolumeViewModelChanged(object sender,
            EventArgs<IVolumeViewModel> e)
        {
            InvokeOnMainThread(() =>
            {
                VolumeViewModel = e.Value;
            });
        }
        
        private IVolumeViewModel VolumeViewModel
        {
            get => _volumeViewModel;
            set
            {
                // This is a reference check, so assigning the same view model again neither
                // rebinds handlers nor refreshes the controls.
                if (_volumeViewModel == value)
                {
                    return;
                }

                // The old handlers come off before the field changes, so events from the previous
                // view model can no longer reach the controls.
                RemoveEventHandlers(_volumeViewModel);
                
                _volumeViewModel = value;

                AddEventHandlers(_volumeViewModel);

                // Pushes every value to the controls. With a null view model, the defaults are 1.0
                // volume, 1.0 gain, pan 0 and pan disabled.
                OnVolumeViewModelChanged();
            }
        }

        private void RemoveEventHandlers(IVolumeViewModel volumeViewModel)
        {
            // Null occurs when there is no previous view model or no new one, and in that case
            // there is nothing to detach.
            if (volumeViewModel == null)
            {
                return;
            }

            volumeViewModel.MasterVolumeChanged -= HandleVolumeViewModelMasterVolumeChanged;
            volumeViewModel.TrackVolumeChanged -= HandleVolumeViewModelTrackVolumeChanged;
            volumeViewModel.PanIsAvailableChanged -= HandleVolumeViewModelPanIsAvailableChanged;
            volumeViewModel.PanValueChanged -= HandleVolumeViewModelPanValueChanged;
        }

        private void AddEventHandlers(IVolumeViewModel volumeViewModel)
        {
            if (volumeViewModel == null)
            {
                return;
            }

            volumeViewModel.MasterVolumeChanged += HandleVolumeViewModelMasterVolumeChanged;
            volumeViewModel.TrackVolumeChanged += HandleVolumeViewModelTrackVolumeChanged;
            volumeViewModel.PanIsAvailableChanged += HandleVolumeViewModelPanIsAvailableChanged;
            volumeViewModel.PanValueChanged += HandleVolumeViewModelPanValueChanged;
        }

        private void HandleVolumeViewModelMasterVolumeChanged(object sender, EventArgs e)
        {
            // The handler re-reads the value from the current view model rather than from the
            // event, and it runs on the main thread because it writes to a slider.
            InvokeOnMainThread(UpdateMasterVolume);
        }

        private void HandleVolumeViewModelTrackVolumeChanged(object sender, EventArgs e)
        {
            InvokeOnMainThread(UpdateTrackVolume);
        }

        private void HandleVolumeViewModelPanValueChanged(object sender, EventArgs<decimal> e)
        {
            // The pan event carries its value, which is used directly instead of re-reading the
            // view model.
            InvokeOnMainThread(() =>
            {
                UpdatePan(e.Value);
            });
        }

        private void HandleVolumeViewModelPanIsAvailableChanged(object sender, EventArgs<bool> e)
        {
            InvokeOnMainThread(() =>
            {
                UpdatePanIsEnabled(e.Value);
            });
        }

        /// <summary>
        /// The backing fields start at 0 and false, so defaults equal to those values do not
        /// trigger a control update.
        /// </summary>
        private void OnVolumeViewModelChanged()
        {
            UpdateMasterVolume();

            UpdateTrackVolume();

            UpdatePanIsEnabled(VolumeViewModel?.PanIsAvailable ?? false);

            UpdatePan(VolumeViewModel?.Pan ?? 0.0m);
        }

        private void UpdateMasterVolume()
        {
            MasterVolume = VolumeViewModel?.MasterVolume ?? 1.0m;
        }
        
        private void UpdateTrackVolume()
        {
            Gain = VolumeViewModel?.TrackGain ?? Track.DefaultGain;
        }

        private void UpdatePanIsEnabled(bool isEnabled)
        {
            PanIsEnabled = isEnabled;
        }

        private void UpdatePan(decimal panValue)
        {
            // The view model stores pan as -1…1 and the slider works in percent, so -0.25 becomes
            // -25.
            PanPercentage = panValue * 100.0m;
        }

        private bool PanIsEnabled
        {
            get => _panIsEnabled;
            set
            {
                // The pan controls are restyled only on a real change, so repeated availability
                // events cost nothing.
                if (_panIsEnabled == value)
                {
                    return;
                }

                _panIsEnabled = value;
                OnPanIsEnabledChanged();
            }
        }

        private decimal PanPercentage
        {
            get => _panPercentage;
            set
            {
                // Equal values are ignored, so feedback from the slider's own change event does
                // not repeat the UI update.
                if (_panPercentage.Equals(value))
                {
                    return;
                }

                _panPercentage = value;
                OnPanChanged();
            }
        }

        private decimal MasterVolume
        {
            get => _masterVolume;
            set
            {
                if (_masterVolume.Equals(value))
                {
                    return;
                }

                _masterVolume = value;
                OnMasterVolumeChanged();
            }
        }
        
        private decimal Gain
        {
            get => _gain;
            set
            {
                if (_gain.Equals(value))
                {
                    return;
                }

                _gain = value;
                OnGainChanged();
            }
        }
        
        private void OnMasterVolumeChanged()
        {
            // The decimal value is converted to double for the slider, and
            // MasterVolumeSliderChanged does the reverse conversion.
            MasterVolumeSlider.DoubleValue = (double)MasterVolume;
        }

        private void OnGainChanged()
        {
            TrackVolumeSlider.DoubleValue = (double) Gain;
            // The label is refreshed together with the slider, so both show the same gain.
            UpdateGainValueLabel();
        }
        
        private void OnPanIsEnabledChanged()
        {
            // The title, reset button, slider and value label all follow the one flag, and the two
            // labels switch between the system label colour and the disabled text colour.
            PanningTitleLabel.TextColor = PanIsEnabled ? NSColor.LabelColor : NSColor.DisabledControlText;
            PanningResetButton.Enabled = PanIsEnabled;
            PanningSlider.Enabled = PanIsEnabled;
            PanningValueLabel.TextColor = PanIsEnabled ? NSColor.LabelColor : NSColor.DisabledControlText;
        }

        private void OnPanChanged()
        {
            PanningSlider.DoubleValue = (double) PanPercentage;
            UpdatePanValueLabel();
        }

        private void UpdatePanValueLabel()
        {
            // The direction comes from the rounded value, so a pan that rounds to 0 shows no L or
            // R prefix.
            var intPanPercentage = Round.RoundToInt(PanPercentage);
            var positivePanPercentage = Math.Abs(intPanPercentage);
            // Negative means left. For example, -24.6 rounds to -25 and shows "L 25%", and 0 shows
            // "0%".
            var panDirection = intPanPercentage < 0 ? "L " : intPanPercentage > 0 ? "R " : "";
            var panText = $"{panDirection}{positivePanPercentage}%";
            PanningValueLabel.StringValue = panText;
        }

        private void UpdateGainValueLabel()
        {
            // Zero is shown as "0" rather than "×0". Other values keep one decimal at most, so
            // 1.25 shows "×1.3" and 2 shows "×2".
            if (Gain == 0)
            {
                GainValueLabel.StringValue = "0";
                return;
            }
            
            // The custom format 0.# drops a trailing zero and keeps at most one decimal, so 0.5
            // shows "×0.5".
            GainValueLabel.StringValue = $"×{Gain:0.#}";
        }

        [Export("masterVolumeSliderChanged:")]
        void MasterVolumeSliderChanged(NSSlider slider)
        {
            // Slider moves made while no view model is bound are dropped, and the slider keeps its
            // moved position until the next update.
            if (VolumeViewModel == null)
            {
                return;
            }

            var masterVolume = MasterVolumeSlider.DoubleValue;
            // Only the view model is written here. The cached MasterVolume changes only when the
            // model raises MasterVolumeChanged.
            VolumeViewModel.MasterVolume = (decimal)masterVolume;
        }

        [Export("trackVolumeSliderChanged:")]
        void TrackVolumeSliderChanged(NSSlider slider)
        {
            if (VolumeViewModel == null)
            {
                return;
            }

            // The gain label is not touched here. It changes only through Gain when the model
            // reports TrackVolumeChanged.
            VolumeViewModel.TrackGain = (decimal)TrackVolumeSlider.DoubleValue;
        }

        [Export("panningSliderChanged:")]
        void PanningSliderChanged(NSSlider slider)
        {
            if (VolumeViewModel == null)
            {
                return;
            }

            // The slider value is divided by 100 to give the view model its -1…1 pan. For example,
            // 30 becomes 0.3.
            var panValue = (decimal)PanningSlider.DoubleValue / 100.0m;
            // As with the other sliders, the cached PanPercentage and the pan label update only
            // through PanValueChanged from the model.
            VolumeViewModel.Pan = panValue;
        }

        [Export("centerButtonClicked:")]
        void CenterButtonClicked(NSButton button)
        {
            if (VolumeViewModel == null)
            {
                return;
            }

            // This centres the pan in the view model. The slider and label move only when the
            // model reports PanValueChanged.
            VolumeViewModel.Pan = 0.0m;
        }

        [Export("resetTrackGainClicked:")]
        void ResetTrackGainClicked(NSButton button)
        {
            if (VolumeViewModel == null)
            {
                return;
            }

            // 1.0 is unity gain, the same default used when there is no view model.
            VolumeViewModel.TrackGain = Track.DefaultGain;
        }

        // Gain
        [Outlet]
        private NSTextField GainValueLabel { get; set; }

        [Outlet]
        private NSSlider MasterVolumeSlider { get; set; }

        [Outlet]
        private NSButton PanningResetButton { get; set; }

        [Outlet]
        private Slider PanningSlider { get; set; }
        
        [Outlet]
        private StyleableSliderCell PanningSliderCell { get; set; }

        [Outlet]
        private NSTextField PanningTitleLabel { get; set; }
        
        [Outlet]
        private NSTextField PanningValueLabel { get; set; }

        [Outlet]
        private NSSlider TrackVolumeSlider { get; set; }

        /// <summary>
        /// Each connected outlet is disposed and its property cleared, and outlets that are already
        /// null are skipped.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (GainValueLabel != null)
            {
                GainValueLabel.Dispose();
                GainValueLabel = null;
            }

            if (MasterVolumeSlider != null)
            {
                MasterVolumeSlider.Dispose();
                MasterVolumeSlider = null;
            }

            if (PanningSlider != null)
            {
                PanningSlider.Dispose();
                PanningSlider = null;
            }

            if (PanningSliderCell != null)
            {
                PanningSliderCell.Dispose();
                PanningSliderCell = null;
            }

            if (PanningValueLabel != null)
            {
                PanningValueLabel.Dispose();
                PanningValueLabel = null;
            }

            if (TrackVolumeSlider != null)
            {
                TrackVolumeSlider.Dispose();
                TrackVolumeSlider = null;
            }

            if (PanningTitleLabel != null)
            {
                PanningTitleLabel.Dispose();
                PanningTitleLabel = null;
            }

			if (PanningResetButton != null) {
				PanningResetButton.Dispose ();
				PanningResetButton = null;
			}
        }
    }
}
