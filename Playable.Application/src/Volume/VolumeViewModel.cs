/*
 * Links a track's gain, pan and pan availability with the application-wide master volume.
 * MasterVolume has no storage of its own and passes straight through to the application view
 * model, whose VolumeChanged is re-raised as MasterVolumeChanged until Deactivate is called. When
 * the track finishes a load attempt, gain, pan availability and pan are copied from the track.
 * Later sets of TrackGain or Pan write back to the track and raise the matching event, but only
 * when the value actually changed.
 */
using System;
using Playable.Application.Activation;
using Playable.Application.Events;
using Playable.Application.Track;

namespace Playable.Application.Volume {
    public class VolumeViewModel : IVolumeViewModel, IDeactivatable {
        private readonly IApplicationViewModel _applicationViewModel;
        private readonly ITrackViewModel _trackViewModel;

        public event EventHandler MasterVolumeChanged;
        public event EventHandler TrackVolumeChanged;
        public event EventHandler<EventArgs<bool>> PanIsAvailableChanged;
        public event EventHandler<EventArgs<decimal>> PanValueChanged;
        
        public VolumeViewModel(IApplicationViewModel applicationViewModel, ITrackViewModel trackViewModel) {
            _applicationViewModel = applicationViewModel;
            _applicationViewModel.VolumeChanged += ApplicationViewModelVolumeChanged;
            _trackViewModel = trackViewModel;
            _trackViewModel.FileLoadAttemptComplete += HandleTrackViewModelFileLoadAttemptComplete;
            _trackViewModel.ChannelCountChanged += TrackViewModelChannelCountChanged;
            // MasterVolume has no backing field, so this assigns the application's current volume
            // back to the application itself.
            MasterVolume = _applicationViewModel.Volume;
        }

        private void HandleTrackViewModelFileLoadAttemptComplete(object sender, EventArgs e) {
            UpdateFromTrackViewModel();
        }

        /// <summary>
        /// Copying goes through the TrackGain and Pan setters, so a value that differs from the
        /// stored one is also written back to the track view model and raises its change event.
        /// </summary>
        private void UpdateFromTrackViewModel() {
            TrackGain = _trackViewModel.Gain;
            UpdatePanIsAvailable(_trackViewModel.ChannelCount);
            UpdatePanValue(_trackViewModel.Pan);
        }

        private void ApplicationViewModelVolumeChanged(object sender, EventArgs e) => 
            MasterVolumeChanged?.Invoke(this, e);

        private void TrackViewModelChannelCountChanged(object sender, EventArgs<int> e) => 
            UpdatePanIsAvailable(e.Value);

        /// <summary>
        /// Pan is offered only for exactly two channels: 2 gives true, while 1 or 6 give false.
        /// </summary>
        private void UpdatePanIsAvailable(int channelCount) => PanIsAvailable = channelCount == 2;

        private void UpdatePanValue(decimal panValue) => Pan = panValue;

        public decimal MasterVolume {
            get => _applicationViewModel.Volume;
            set => _applicationViewModel.Volume = value;
        }

        public decimal TrackGain {
            get => _trackVolume;
            set {
                // An equal value returns early, so neither the track nor any listener sees a
                // write.
                if (_trackVolume.Equals(value)) {
                    return;
                }

                _trackVolume = value;
                _trackViewModel.Gain = _trackVolume;
                TrackVolumeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool PanIsAvailable {
            get => _panIsAvailable;
            // The setter is private, so only the track's channel count changes this value; each
            // change raises PanIsAvailableChanged carrying the new value.
            private set {
                if (_panIsAvailable == value) {
                    return;
                }
                _panIsAvailable = value;
                PanIsAvailableChanged?.Invoke(this, new EventArgs<bool>(_panIsAvailable));
            }
        }

        public decimal Pan {
            get => _pan;
            set {
                if (_pan.Equals(value)) {
                    return;
                }

                _pan = value;
                _trackViewModel.Pan = _pan;
                PanValueChanged?.Invoke(this, new EventArgs<decimal>(_pan));
            }
        }

        /// <summary>
        /// Only the application subscription is removed; the handlers attached to the track view
        /// model stay in place.
        /// </summary>
        public void Deactivate() {
            _applicationViewModel.VolumeChanged -= ApplicationViewModelVolumeChanged;
        }

        private decimal _trackVolume;

        private decimal _pan;
        private bool _panIsAvailable;
    }
}
