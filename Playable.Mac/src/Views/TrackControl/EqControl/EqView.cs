/*
 * Binds a row of gain sliders to the equalizer bands of the track the application view model has
 * selected. The controller's constructor subscribes to selection changes and takes the current
 * selection. The selection setter moves the band and active-state handlers from the old track to
 * the new one, then refreshes the view. ViewDidLoad builds one slider per Track.EqBandCount into
 * the stack view; slider index i always stands for EqBands[i], in both directions. Slider actions
 * and pointer positions write band gains, and each band's GainChanged event writes its slider
 * back. EqView is an empty registered NSView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Mac.Controls;
using Playable.Application;
using Playable.Application.Track;
using Playable.Domain;
using Playable.Application.Events;
using Playable.Application.Settings;

namespace Playable.Mac.Views.TrackControl.EqControl
{
    [Register("EqView")]
    public class EqView : NSView
    {
        public EqView(IntPtr handle) : base(handle)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("EqViewController")]
    public class EqViewController : NSViewController
    {
        private ITrackViewModel _selectedTrackViewModel;

        /// <summary>
        /// Null until ViewDidLoad calls LoadSliders. Position in this array is the only link
        /// between a slider and its band, used by GetBandForSlider, EqBand_GainChanged and
        /// UpdateEqSliderValues.
        /// </summary>
        private NSSlider[] _sliders;

        public EqViewController(IntPtr handle) : base(handle)
        {
            // The view is not loaded yet, so setting the selection here attaches handlers, but
            // UpdateView returns before touching any slider or outlet.
            var applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            applicationViewModel.SelectedTrackChanged += HandleSelectedTrackViewModelChanged;
            SelectedTrackViewModel = applicationViewModel.SelectedTrackViewModel;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Sliders must exist before UpdateView, which indexes _sliders on every path.
            LoadSliders();
            UpdateView();
            SliderStackViewContainer.MousePositioned += SliderStackViewContainer_MousePositioned;
        }

        /// <summary>
        /// Marshals onto the main thread because the setter ends in UpdateView, which touches
        /// AppKit controls.
        /// </summary>
        private void HandleSelectedTrackViewModelChanged(object sender, EventArgs<ITrackViewModel> e) =>
            InvokeOnMainThread(() => SelectedTrackViewModel = e.Value);

        /// <summary>
        /// Sets the gain of the band under the pointer from the pointer's height within that
        /// slider. Nothing happens with no track or with the EQ inactive. Only the first slider
        /// whose horizontal extent contains the point is used. A point beside every slider changes
        /// nothing.
        /// </summary>
        private void SliderStackViewContainer_MousePositioned(object sender, NSEvent theEvent)
        {
            if (SelectedTrackViewModel == null || !SelectedTrackViewModel.EqIsActive)
            {
                return;
            }

            foreach (var slider in _sliders)
            {
                // A null view converts from window coordinates into this slider's coordinates.
                var locationInSlider = slider.ConvertPointFromView(theEvent.LocationInWindow, null);
                if (locationInSlider.X < 0 || locationInSlider.X > slider.Bounds.Width)
                {
                    continue;
                }

                // Subtracting half the knob from the bottom and the whole knob from the height
                // maps the span the knob's centre can travel to 0–1.
                var knobHeight = slider.KnobThickness;
                var minKnobY = knobHeight / 2;
                var sliderHeight = slider.Bounds.Height - knobHeight;

                // Example with a knob thickness of 10, a height of 110 and Y of 57: 57 - 2 - 5 =
                // 50, and 50 / 100 = 0.5, so the value is the midpoint of the range. Y at 7 or
                // below clamps to 0 and gives MaxValue. Y at 107 or above gives MinValue.
                var cgTopPortion = Constrain.InRange(locationInSlider.Y - 2 - minKnobY, 0, sliderHeight) / sliderHeight;
                var value = slider.MaxValue - (cgTopPortion * (slider.MaxValue - slider.MinValue));
                // Only the band is written here; the slider moves through EqBand_GainChanged when
                // the band raises GainChanged.
                GetBandForSlider(slider).Gain = (float)value;
                return;
            }
        }

        private ITrackViewModel SelectedTrackViewModel
        {
            get => _selectedTrackViewModel;
            set
            {
                // Reassigning the same model is skipped, so its handlers are never attached twice.
                if (ReferenceEquals(_selectedTrackViewModel, value))
                {
                    return;
                }

                // Handlers come off the old track first, so its bands can no longer move these
                // sliders after the switch.
                RemoveEventHandlers(_selectedTrackViewModel);
                _selectedTrackViewModel = value;
                AddEventHandlers(_selectedTrackViewModel);
                UpdateView();
            }
        }

        /// <summary>
        /// A null model has nothing attached. This must detach exactly what AddEventHandlers
        /// attaches.
        /// </summary>
        private void RemoveEventHandlers(ITrackViewModel trackViewModel)
        {
            if (trackViewModel == null)
            {
                return;
            }

            trackViewModel.EqIsActiveChanged -= TrackViewModel_EqIsActiveChanged;
            foreach (var eqBand in trackViewModel.EqBands)
            {
                eqBand.GainChanged -= EqBand_GainChanged;
            }
        }

        private void AddEventHandlers(ITrackViewModel trackViewModel)
        {
            if (trackViewModel == null)
            {
                return;
            }
            trackViewModel.EqIsActiveChanged += TrackViewModel_EqIsActiveChanged;
            foreach (var eqBand in trackViewModel.EqBands)
            {
                eqBand.GainChanged += EqBand_GainChanged;
            }
        }

        private void TrackViewModel_EqIsActiveChanged(object sender, EventArgs e) => UpdateEqControlsState();

        /// <summary>
        /// Finds the slider by the band's position in the selected track's EqBands. It relies on
        /// that order matching the order of _sliders.
        /// </summary>
        private void EqBand_GainChanged(object sender, EventArgs e)
        {
            var selectedTrackViewModel = SelectedTrackViewModel;
            var eqBand = (EqBand)sender;
            var index = Array.IndexOf(selectedTrackViewModel.EqBands, eqBand);
            var slider = _sliders[index];
            slider.FloatValue = eqBand.Gain;
        }

        private void LoadSliders()
        {
            _sliders = GetNewSliders();
            foreach (var slider in _sliders)
            {
                SliderStackView.AddArrangedSubview(slider);
            }
        }

        /// <summary>
        /// The slider count comes from Track.EqBandCount, not from the selected track.
        /// UpdateEqSliderValues assumes no track has more bands than this.
        /// </summary>
        private NSSlider[] GetNewSliders()
        {
            var sliders = new NSSlider[Track.EqBandCount];
            for (var i = 0; i < sliders.Length; i++)
            {
                sliders[i] = GetNewSlider();
            }

            return sliders;
        }

        private NSSlider GetNewSlider()
        {
            // The stack view arranges the sliders. The initial frame only gives width 3 and the
            // stack's current height. The range and starting value come from ApplicationSettings.
            // Target and Action route every slider to SliderValueChanged.
            return new Slider(new CGRect(0, 0, 3, SliderStackView.Frame.Height))
            {
                MinValue = ApplicationSettings.EqBandMinimumGain,
                MaxValue = ApplicationSettings.EqBandMaximumGain,
                FloatValue = ApplicationSettings.EqBandDefaultGain,
                DragOnlyWhenOver = true,
                Target = this,
                Action = new ObjCRuntime.Selector("sliderValueChanged:")
            };
        }

        /// <summary>
        /// Action sent by each slider. The slider's index picks the band that receives its value.
        /// </summary>
        [Export("sliderValueChanged:")]
        private void SliderValueChanged(NSSlider slider)
        {
            if (SelectedTrackViewModel == null)
            {
                return;
            }
            GetBandForSlider(slider).Gain = slider.FloatValue;
        }

        private EqBand GetBandForSlider(NSSlider slider)
        {
            var index = Array.IndexOf(_sliders, slider);
            return SelectedTrackViewModel.EqBands[index];
        }

        /// <summary>
        /// Sets every band of the selected track to the default gain. The sliders follow through
        /// GainChanged.
        /// </summary>
        [Export("reset:")]
        private void Reset(NSObject sender)
        {
            if (SelectedTrackViewModel == null)
            {
                return;
            }
            foreach (var band in SelectedTrackViewModel.EqBands)
            {
                band.Gain = ApplicationSettings.EqBandDefaultGain;
            }
        }

        /// <summary>
        /// Writes the checkbox state to the model. The controls change when the model raises
        /// EqIsActiveChanged, which calls UpdateEqControlsState.
        /// </summary>
        [Export("activeChanged:")]
        private void ActiveChanged(NSObject sender)
        {
            if (SelectedTrackViewModel == null)
            {
                return;
            }
            var isActive = ((NSButton)sender).State == NSCellStateValue.On;
            SelectedTrackViewModel.EqIsActive = isActive;
        }

        /// <summary>
        /// Assumes a selected track; UpdateView handles the null case before calling this.
        /// </summary>
        private void UpdateEqControlsState()
        {
            var isActive = SelectedTrackViewModel.EqIsActive;
            SetEnabled(isActive);
        }

        /// <summary>
        /// The checkbox is never disabled, only set to match, so the user can always turn the EQ
        /// back on.
        /// </summary>
        private void SetEnabled(bool isEnabled)
        {
            foreach (var control in _sliders)
            {
                control.Enabled = isEnabled;
            }
            ResetButton.Enabled = isEnabled;
            ActiveCheckbox.State = isEnabled ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        /// <summary>
        /// ResetView is the null-model path; the other helpers assume a track is selected. Until
        /// the view loads there are no sliders or outlets; ViewDidLoad makes the first update.
        /// </summary>
        private void UpdateView()
        {
            if (!ViewLoaded)
            {
                return;
            }

            if (SelectedTrackViewModel == null)
            {
                ResetView();
                return;
            }

            UpdateEqControlsState();
            UpdateEqSliderValues();
        }

        /// <summary>
        /// Copies each band's gain to the slider at the same index.
        /// </summary>
        private void UpdateEqSliderValues()
        {
            var bands = SelectedTrackViewModel.EqBands;
            for (var i = 0; i < bands.Length; i++)
            {
                var band = bands[i];
                var slider = _sliders[i];
                slider.FloatValue = band.Gain;
            }
        }

        /// <summary>
        /// With no selected track, every slider shows the default gain and all controls are
        /// disabled.
        /// </summary>
        private void ResetView()
        {
            foreach (var slider in _sliders)
            {
                slider.FloatValue = ApplicationSettings.EqBandDefaultGain;
            }

            SetEnabled(false);
        }

        [Outlet]
        private NSButton ActiveCheckbox { get; set; }

        [Outlet]
        private NSButton ResetButton { get; set; }

        [Outlet]
        private NSStackView SliderStackView { get; set; }

        [Outlet]
        private SliderStackViewContainer SliderStackViewContainer { get; set; }

        /// <summary>
        /// Disposes each connected outlet and clears the property, skipping any that are already
        /// null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ActiveCheckbox != null)
            {
                ActiveCheckbox.Dispose();
                ActiveCheckbox = null;
            }

            if (SliderStackView != null)
            {
                SliderStackView.Dispose();
                SliderStackView = null;
            }

            if (SliderStackViewContainer != null)
            {
                SliderStackViewContainer.Dispose();
                SliderStackViewContainer = null;
            }

            if (ResetButton != null)
            {
                ResetButton.Dispose();
                ResetButton = null;
            }
        }
    }
}
