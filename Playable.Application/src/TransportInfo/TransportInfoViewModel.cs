/*
 * Turns the state of a track view model into four display strings (track length, play position,
 * selection and visible range) and raises a matching event whenever one of those strings changes.
 * The constructor subscribes to the track's change events. Each event refreshes only its own
 * string, while a load-state change refreshes all four. The strings are built through
 * ValueToStringConverter and ToDisplayString, using the decimal places set in ApplicationSettings.
 */
using System;
using Playable.Application.DataStructures;
using Playable.Application.Settings;
using Playable.Application.ViewModels;
using Playable.Application.Events;
using Playable.Application.Track;
using Playable.Common;

namespace Playable.Application.TransportInfo
{
    public class TransportInfoViewModel : ViewModel, ITransportInfoViewModel
    {
        /// <summary>
        /// Each event carries the new text and fires only when that text differs from the previous
        /// one.
        /// </summary>
        public event EventHandler<EventArgs<string>> TrackLengthValueTextChanged;
        public event EventHandler<EventArgs<string>> PlayPositionValueTextChanged;
        public event EventHandler<EventArgs<string>> SelectionValueTextChanged;
        public event EventHandler<EventArgs<string>> ViewValueTextChanged;

        private ITrackViewModel _trackViewModel;
        /// <summary>
        /// These backing strings stay null until the first update, which is normally triggered by
        /// the track's first load-state change.
        /// </summary>
        private string _playPositionValueText;
        private string _selectionValueText;
        private string _viewValueText;
        private string _trackLengthValueText;

        public TransportInfoViewModel(ITrackViewModel trackViewModel)
        {
            TrackViewModel = trackViewModel;
        }

        /// <summary>
        /// Setting this property also subscribes to the track's events. Only the constructor sets
        /// it, so each instance subscribes once.
        /// </summary>
        private ITrackViewModel TrackViewModel
        {
            get => _trackViewModel;
            set
            {
                _trackViewModel = value;
                AddEventHandlers(_trackViewModel);
            }
        }

        private void AddEventHandlers(ITrackViewModel trackViewModel)
        {
            trackViewModel.IsLoadedChanged += TrackViewModelIsLoadedChanged;
            trackViewModel.TimeLengthChanged += TrackViewModelTimeLengthChanged;
            trackViewModel.PlayPositionChanged += TrackViewModelPlayPositionChanged;
            trackViewModel.TimeSelectionChanged += TrackViewModelTimeSelectionChanged;
            trackViewModel.ViewTimeRangeChanged += TrackViewModelViewTimeRangeChanged;
        }

        /// <summary>
        /// Loading or unloading a track changes what every string should show, because length and
        /// view go blank when nothing is loaded. So all four strings are recomputed here, not just
        /// one.
        /// </summary>
        private void TrackViewModelIsLoadedChanged(object sender, EventArgs e)
        {
            UpdateFromViewModel();
        }

        private void TrackViewModelTimeLengthChanged(object sender, EventArgs<double> e)
        {
            UpdateTrackLengthValueText();
        }

        private void TrackViewModelPlayPositionChanged(object sender, TimePositionChangedEventArgs e)
        {
            UpdatePlayPositionValueText();
        }

        private void TrackViewModelTimeSelectionChanged(object sender, EventArgs<DoubleRange?> e)
        {
            UpdateSelectionValueText();
        }

        private void TrackViewModelViewTimeRangeChanged(object sender, EventArgs e)
        {
            UpdateViewValueText();
        }

        /// <summary>
        /// Each update reads the track on its own and raises only its own event, so the order of
        /// these calls does not change the results.
        /// </summary>
        private void UpdateFromViewModel()
        {
            UpdateTrackLengthValueText();
            UpdatePlayPositionValueText();
            UpdateSelectionValueText();
            UpdateViewValueText();
        }

        /// <summary>
        /// Empty when no track is loaded; otherwise the length in seconds, formatted with the
        /// configured number of decimal places.
        /// </summary>
        private void UpdateTrackLengthValueText()
        {
            TrackLengthValueText = TrackViewModel.IsLoaded
                ? ValueToStringConverter.ConvertSecondsToDisplayTime(TrackViewModel.TimeLength, ApplicationSettings.TimeTextDecimalPlaces)
                : "";
        }

        /// <summary>
        /// Unlike length and view, the play position is formatted whether or not a track is loaded.
        /// </summary>
        private void UpdatePlayPositionValueText()
        {
            PlayPositionValueText = ValueToStringConverter.ConvertSecondsToDisplayTime(TrackViewModel.PlayPosition, ApplicationSettings.TimeTextDecimalPlaces);
        }

        private void UpdateSelectionValueText()
        {
            // A null selection, meaning no range is selected, becomes an empty string through ?.
            // and ??.
            SelectionValueText = TrackViewModel
                .TimeSelection?.ToDisplayString(ApplicationSettings.TimeTextDecimalPlaces) ?? "";
        }

        private void UpdateViewValueText()
        {
            // The view range is shown only while a track is loaded, using the same decimal places
            // as the other texts.
            ViewValueText = TrackViewModel.IsLoaded ? TrackViewModel.ViewTimeRange.ToDisplayString(ApplicationSettings.TimeTextDecimalPlaces) : "";
        }
    
        /// <summary>
        /// The private setter means this text changes only through the update methods.
        /// SetPropertyValue skips the event when the text is unchanged, so a length event that
        /// formats to the same string raises nothing.
        /// </summary>
        public string TrackLengthValueText
        {
            get => _trackLengthValueText;
            private set => SetPropertyValue(ref _trackLengthValueText, value, () =>
            {
                TrackLengthValueTextChanged?.Invoke(this, new EventArgs<string>(value));
            });
        }

        public string PlayPositionValueText
        {
            get => _playPositionValueText;
            private set => SetPropertyValue(ref _playPositionValueText, value, () =>
            {
                PlayPositionValueTextChanged?.Invoke(this, new EventArgs<string>(value));
            });
        }

        public string SelectionValueText
        {
            get => _selectionValueText;
            private set => SetPropertyValue(ref _selectionValueText, value, () =>
            {
                SelectionValueTextChanged?.Invoke(this, new EventArgs<string>(value));
            });
        }

        public string ViewValueText
        {
            get => _viewValueText;
            private set => SetPropertyValue(ref _viewValueText, value, () =>
            {
                ViewValueTextChanged?.Invoke(this, new EventArgs<string>(value));
            });
        }

    }
}
