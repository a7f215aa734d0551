/*
 * A volume view model whose MasterVolume reads and writes the application view model's Volume, and
 * which re-raises the application's VolumeChanged as MasterVolumeChanged with itself as sender.
 * TrackGain starts at 1.0 and Pan at zero. Both are plain properties that raise none of the
 * declared events, and PanIsAvailable is always true.
 */
using System;
using Playable.Application.Events;

namespace Playable.Application.Volume {
    public class NullVolumeViewModel : IVolumeViewModel {
        private readonly IApplicationViewModel _applicationViewModel;
        
        public event EventHandler MasterVolumeChanged;
        public event EventHandler TrackVolumeChanged;
        public event EventHandler<EventArgs<bool>> PanIsAvailableChanged;
        public event EventHandler<EventArgs<decimal>> PanValueChanged;
        
        public decimal TrackGain { get; set; } = 1.0m;
        public bool PanIsAvailable { get; } = true;

        public NullVolumeViewModel(IApplicationViewModel applicationViewModel) {
            _applicationViewModel = applicationViewModel;
            _applicationViewModel.VolumeChanged += ApplicationViewModelOnVolumeChanged;
        }

        private void ApplicationViewModelOnVolumeChanged(object sender, EventArgs e) => 
            MasterVolumeChanged?.Invoke(this, e);

        public decimal MasterVolume {
            get => _applicationViewModel.Volume;
            set => _applicationViewModel.Volume = value;
        }

        public decimal Pan { get; set; }
    }
}
