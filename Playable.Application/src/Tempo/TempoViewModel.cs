/*
 * Keeps a tempo view model in two-way sync with a track view model. A change on the track arrives
 * through one of its events, passes through the matching Update method and reaches a property
 * setter. The setters for tempo, ramp enabled, increment and loop count then write the value back
 * to the track, while remaining loop count and progress visibility only mirror it. Each setter's
 * equality check ends the round trip once the track reports back the value just written. Two
 * message-service messages are handled as well.
 */
using System;
using Playable.Application.Activation;
using Playable.Application.Track;
using Playable.Messaging;
using EventArgs = System.EventArgs;

namespace Playable.Application.Tempo
{
    public class TempoViewModel : ITempoViewModel, IDeactivatable
    {
        /// <summary>
        /// These fields are local copies of the track's values; each setter compares against its
        /// field, so a repeated value neither writes to the track nor raises a Changed event.
        /// </summary>
        private                 ITrackViewModel _trackViewModel;
        private                 decimal         _tempoPercentage;
        private                 decimal         _incrementPercentage;
        private                 bool            _incrementEnabled;
        private                 int             _incrementLoopCount;
        private                 int             _remainingIncrementLoopCount;
        private                 bool            _incrementProgressIsVisible;

        public TempoViewModel(ITrackViewModel trackViewModel)
        {
            TrackViewModel = trackViewModel;

            Subscribe();
        }

        private void Subscribe()
        {
            MessageService.Instance.Subscribe(this, "TrackTempoActivated", HandleTrackTempoActivatedMessage);
            MessageService.Instance.Subscribe(this, "TrackToggleTempoRamp", HandleTrackToggleTempoRampMessage);
        }

        private void Unsubscribe()
        {
            MessageService.Instance.Unsubscribe(this, "TrackTempoActivated");
            MessageService.Instance.Unsubscribe(this, "TrackToggleTempoRamp");
        }

        private ITrackViewModel TrackViewModel
        {
            get => _trackViewModel;
            set
            {
                _trackViewModel = value;

                // The handlers are attached first, so a Changed event that the track raises while
                // the updates below write back to it re-enters the matching Update method, and the
                // setter's equality check ends that re-entry.
                SubscribeToTrackViewModelEvents();
                // The first four updates go through public setters, so a value that differs from
                // the field is written back to the track and raises its Changed event. On
                // construction that happens for any value other than zero or false. The last two
                // only read the track's ramp progress.
                UpdateTempoPercentage();
                UpdateIncrementEnabled();
                UpdateIncrementPercentage();
                UpdateIncrementLoopCount();
                UpdateRemainingIncrementLoopCount();
                UpdateIncrementProgressIsVisible();
            }
        }

        private void SubscribeToTrackViewModelEvents()
        {
            TrackViewModel.TempoChanged += (s, e) => UpdateTempoPercentage();
            TrackViewModel.TempoIncrementEnabledChanged += (s, e) => UpdateIncrementEnabled();
            TrackViewModel.TempoIncrementPercentageChanged += (s, e) => UpdateIncrementPercentage();
            // A loop count change refreshes both the loop count and the progress visibility
            // through the named handler below.
            TrackViewModel.TempoIncrementLoopCountChanged += TrackViewModelOnTempoIncrementLoopCountChanged;
            TrackViewModel.TempoRemainingIncrementLoopCountChanged += (s, e) => UpdateRemainingIncrementLoopCount();
            TrackViewModel.IsTempoIncrementingChanged += (s, e) => UpdateIncrementProgressIsVisible();
        }

        private void TrackViewModelOnTempoIncrementLoopCountChanged(object sender, EventArgs e)
        {
            UpdateIncrementLoopCount();
            UpdateIncrementProgressIsVisible();
        }

        private void UpdateTempoPercentage()
        {
            TempoPercentage = TrackViewModel.Tempo.Percentage;
        }

        private void UpdateIncrementPercentage()
        {
            IncrementPercentage = TrackViewModel.TempoIncrement.Percentage;
        }

        private void UpdateIncrementEnabled()
        {
            IncrementEnabled = TrackViewModel.TempoIncrementEnabled;
        }

        private void UpdateIncrementLoopCount()
        {
            IncrementLoopCount = TrackViewModel.TempoIncrementLoopCount;
        }

        private void UpdateRemainingIncrementLoopCount()
        {
            RemainingIncrementLoopCount = TrackViewModel.TempoRemainingIncrementLoopCount;
        }

        private void UpdateIncrementProgressIsVisible()
        {
            IncrementProgressIsVisible = TrackViewModel.IsTempoIncrementing;
        }

        public event EventHandler Activated;

        public event EventHandler TempoPercentageChanged;
        public event EventHandler IncrementEnabledChanged;

        public event EventHandler IncrementPercentageChanged;
        public event EventHandler IncrementLoopCountChanged;
        public event EventHandler RemainingIncrementLoopCountChanged;
        public event EventHandler IncrementProgressIsVisibleChanged;

        public decimal TempoPercentage
        {
            get => _tempoPercentage;
            private set
            {
                // Decimal.Equals compares by value, so 1.0m and 1.00m count as equal; such a value
                // neither writes to the track nor raises the event.
                if (_tempoPercentage.Equals(value)) return;
                // The field is stored before the track is written, so if the track raises
                // TempoChanged during that write, the re-entered UpdateTempoPercentage finds the
                // same value already stored and returns early, provided the track reports the same
                // percentage back.
                _tempoPercentage = value;

                UpdateTrackViewModelTempo();

                TempoPercentageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IncrementEnabled
        {
            get => _incrementEnabled;
            // The setter is public, so a caller's change reaches the track; the toggle message
            // below goes the other way and writes the track directly.
            set
            {
                if (_incrementEnabled == value) return;
                _incrementEnabled = value;

                UpdateTrackViewModelIncrementEnabled();

                IncrementEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public decimal IncrementPercentage
        {
            get => _incrementPercentage;
            set
            {
                if (_incrementPercentage.Equals(value)) return;
                _incrementPercentage = value;

                UpdateTrackViewModelTempoIncrement();

                IncrementPercentageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int IncrementLoopCount
        {
            get => _incrementLoopCount;
            set
            {
                if (_incrementLoopCount == value) return;
                _incrementLoopCount = value;

                UpdateTrackViewModelTempoIncrementLoopCount();

                IncrementLoopCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int RemainingIncrementLoopCount
        {
            get => _remainingIncrementLoopCount;
            // This setter and the one for IncrementProgressIsVisible only mirror the track's ramp
            // progress and never write to the track.
            private set
            {
                if (_remainingIncrementLoopCount == value) return;
                _remainingIncrementLoopCount = value;

                RemainingIncrementLoopCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IncrementProgressIsVisible
        {
            get => _incrementProgressIsVisible;
            private set
            {
                if (_incrementProgressIsVisible == value) return;
                _incrementProgressIsVisible = value;

                IncrementProgressIsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void UpdateTrackViewModelTempo()
        {
            // The percentage is converted to a Domain.Tempo before assignment, and the track's
            // Tempo.Percentage is what later flows back through UpdateTempoPercentage.
            TrackViewModel.Tempo = Domain.Tempo.FromPercentage(TempoPercentage);
        }

        private void UpdateTrackViewModelTempoIncrement()
        {
            TrackViewModel.TempoIncrement = Domain.Tempo.FromPercentage(IncrementPercentage);
        }

        private void UpdateTrackViewModelIncrementEnabled()
        {
            TrackViewModel.TempoIncrementEnabled = IncrementEnabled;
        }

        private void UpdateTrackViewModelTempoIncrementLoopCount()
        {
            TrackViewModel.TempoIncrementLoopCount = IncrementLoopCount;
        }

        private void HandleTrackTempoActivatedMessage()
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }

        private void HandleTrackToggleTempoRampMessage()
        {
            // This flips the track's flag rather than IncrementEnabled, so the property here
            // follows only when the track raises TempoIncrementEnabledChanged.
            TrackViewModel.TempoIncrementEnabled = !TrackViewModel.TempoIncrementEnabled;
        }

        public void Deactivate()
        {
            // Only the two message subscriptions are removed; the track event handlers stay
            // attached, so track changes still reach this instance's setters.
            Unsubscribe();
        }
    }
}
