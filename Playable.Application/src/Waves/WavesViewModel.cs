/*
 * Manages the per-channel waveform view models of one track. The constructor creates one wave view
 * model for each channel the track has at that moment, builds an aggregate updater bound to them
 * and to the track's frame window provider, and then sets the initial time range. Changes to the
 * track's visible time range are turned into start and end proportions of the track length and
 * pushed to every wave view model. ProcessFileAsync runs the aggregate update once and caches its
 * result, and the start of a file load clears the completion flag so that the next call
 * recomputes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Events;
using Playable.Application.Files;
using Playable.Application.Track;
using Playable.Application.Wave;
using Playable.Common;

namespace Playable.Application.Waves {
    internal class WavesViewModel : IWavesViewModel {
        private readonly ITrackViewModel _trackViewModel;
        private readonly IWaveViewModelFactory _waveViewModelFactory;
        private readonly ISampleAggregateUpdater _sampleAggregateUpdater;

        private int _horizontalPixelCount;
        private bool _isProcessingComplete;
        private DoubleRange _timeRange;
        private FileProcessingResult _processingResult;

        public event EventHandler IsLoadedOrCannotLoadChanged;

        public WavesViewModel(
            ITrackViewModel trackViewModel,
            IWaveViewModelFactory waveViewModelFactory,
            ISampleAggregateUpdaterFactory sampleAggregateUpdaterFactory
        ) {
            _trackViewModel = trackViewModel;
            _trackViewModel.ViewTimeRangeChanged += TrackViewModelViewTimeRangeChanged;
            _trackViewModel.FileLoadStarted += TrackViewModelFileLoadStarted;
            _waveViewModelFactory = waveViewModelFactory;
            // This must run before the updater is built, because the updater receives this array
            // and writes into it by index.
            WaveViewModels = NewWaveViewModels();

            _sampleAggregateUpdater = sampleAggregateUpdaterFactory
                           .NewSampleAggregateUpdater(
                               trackViewModel.FrameWindowProvider,
                               WaveViewModels
                );

            // This is assigned last because the setter divides by the track length and writes to
            // every wave view model, all of which must exist by this point.
            TimeRange = _trackViewModel.ViewTimeRange;
        }

        public IWaveViewModel[] WaveViewModels { get; }

        private void TrackViewModelFileLoadStarted(object sender, EventArgs e) {
            IsProcessingComplete = false;
        }

        private void TrackViewModelViewTimeRangeChanged(object sender, EventArgs e) => 
            UpdateTimeRange();

        private void UpdateTimeRange() => 
            TimeRange = _trackViewModel.ViewTimeRange;

        private DoubleRange TimeRange {
            get => _timeRange;
            set {
                if (_timeRange.Equals(value)) {
                    return;
                }

                _timeRange = value;
                UpdateViewProportions();
            }
        }

        public int HorizontalPixelCount {
            get => _horizontalPixelCount;
            set {
                if (value < 0) {
                    throw new ArgumentOutOfRangeException(nameof(HorizontalPixelCount), value, $"The value must not be less than zero.");
                }
                _horizontalPixelCount = value;
            }
        }

        private string Name => _trackViewModel.Name;

        private void UpdateViewProportions() {

            // Example: a range of 30 to 60 in a track of length 120 gives proportions of 0.25 to
            // 0.5, and every wave view model gets that same range.
            var startProportion = TimeRange.Start / _trackViewModel.TimeLength;
            var endProportion = TimeRange.End / _trackViewModel.TimeLength;
            var viewProportionRange = new DoubleRange(startProportion, endProportion);

            foreach (var waveViewModel in WaveViewModels) {
                waveViewModel.ViewProportionRange = viewProportionRange;
            }
        }

        private IWaveViewModel[] NewWaveViewModels() {

            // The array size is fixed here, so a later change in the track's channel count neither
            // adds nor removes view models.
            var waveViewModels = new IWaveViewModel[ChannelCount];

            for (int channel = 0; channel < ChannelCount; channel++) {
                waveViewModels[channel] = _waveViewModelFactory.GetWaveViewModel();
            }

            return waveViewModels;
        }

        private int ChannelCount => _trackViewModel.ChannelCount;

        public bool IsProcessingComplete {
            get => _isProcessingComplete;
            private set {
                if (_isProcessingComplete == value) {
                    return;
                }

                _isProcessingComplete = value;
                IsLoadedOrCannotLoadChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public async Task<FileProcessingResult> ProcessFileAsync(CancellationToken cancellationToken) {
            if (cancellationToken.IsCancellationRequested) {
                return FileProcessingResult.Canceled();
            }

            // Once a run is complete, the stored result is returned without recomputing until
            // FileLoadStarted clears the flag.
            if (IsProcessingComplete) {
                return _processingResult;
            }

            _processingResult = await _sampleAggregateUpdater.UpdateSampleAggregates(cancellationToken);

            // A Canceled result leaves the flag false, so a later call tries again. Succeeded and
            // Failed both count as done and raise IsLoadedOrCannotLoadChanged.
            if (_processingResult.Outcome == ProcessingOutcome.Succeeded ||
                _processingResult.Outcome == ProcessingOutcome.Failed
            ) {
                IsProcessingComplete = true;
            }

            return _processingResult;
        }
    }
}
