using System;
using Playable.Application.Settings;
using Playable.Application.Track;
using Playable.Common;

namespace Playable.Application.TimePoint
{
    /// <summary>
    /// One marker of a track. Text and position are kept in the domain time point.
    /// </summary>
    public class TimePointViewModel : ITimePointViewModel
    {
        private readonly ITrackViewModel _trackViewModel;
        private bool _isSelected;

        public event EventHandler TextChanged;
        public event EventHandler PositionChanged;
        public event EventHandler IsSelectedChanged;

        public TimePointViewModel(Domain.TimePoint timePoint, ITrackViewModel trackViewModel)
        {
            TimePoint = timePoint;
            _trackViewModel = trackViewModel;
        }

        public Domain.TimePoint TimePoint { get; }

        public string Text
        {
            get => TimePoint.Text;
            set
            {
                if (TimePoint.Text == value)
                {
                    return;
                }

                TimePoint.Text = value;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double Position => TimePoint.Position;

        /// <summary>
        /// A dragged marker is kept within the track; keyboard nudges arrive already clamped.
        /// </summary>
        public void SetPosition(double value, bool isDragged)
        {
            if (isDragged)
            {
                value = Constrain.InRange(value, 0, _trackViewModel.TimeLength);
            }

            if (TimePoint.Position.Equals(value))
            {
                return;
            }

            TimePoint.Position = value;
            PositionChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The position as display time, shown while the marker has no text of its own.
        /// </summary>
        public string AutoTextValue =>
            ValueToStringConverter.ConvertSecondsToDisplayTime(Position, ApplicationSettings.TimeTextDecimalPlaces);
    }
}
