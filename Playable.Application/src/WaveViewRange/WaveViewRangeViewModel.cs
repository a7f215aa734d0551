/*
 * Exposes a track's time length and visible time range. Reads and writes go straight to the track
 * view model, so no state is kept here. The track's TimeLengthChanged and ViewTimeRangeChanged
 * events are re-raised with this object as the sender and the same event arguments.
 */
using System;
using Playable.Application.Track;
using Playable.Common;

namespace Playable.Application.WaveViewRange {
    public class WaveViewRangeViewModel : IWaveViewRangeViewModel {
        private readonly ITrackViewModel _trackViewModel;

        public event EventHandler<Events.EventArgs<double>> TimeLengthChanged;
        public event EventHandler<Events.EventArgs<DoubleRange>> ViewTimeRangeChanged;

        public double TimeLength => _trackViewModel.TimeLength;

        public DoubleRange ViewTimeRange {
            get => _trackViewModel.ViewTimeRange;
            // The value is handed on to the track, and any change notice comes back through the
            // track's ViewTimeRangeChanged.
            set => _trackViewModel.ViewTimeRange = value;
        }

        public WaveViewRangeViewModel(ITrackViewModel trackViewModel) {
            _trackViewModel = trackViewModel;
            AddEventHandlers(_trackViewModel);
        }

        private void AddEventHandlers(ITrackViewModel trackViewModel) {
            trackViewModel.TimeLengthChanged += TrackViewModelTimeLengthChanged;
            trackViewModel.ViewTimeRangeChanged += TrackViewModelViewTimeRangeChanged;
        }

        private void TrackViewModelTimeLengthChanged(object sender, Events.EventArgs<double> e) => 
            TimeLengthChanged?.Invoke(this, e);

        private void TrackViewModelViewTimeRangeChanged(object sender, Events.EventArgs<DoubleRange> e) =>
            ViewTimeRangeChanged?.Invoke(this, e);
    }
}
