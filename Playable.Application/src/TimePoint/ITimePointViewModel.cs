using System;

namespace Playable.Application.TimePoint
{
    /// <summary>
    /// One time marker on a track: its text, position and selection.
    /// </summary>
    public interface ITimePointViewModel
    {
        Domain.TimePoint TimePoint { get; }

        string Text { get; set; }

        double Position { get; }

        /// <summary>
        /// isDragged tells an interactive drag apart from a position set directly.
        /// </summary>
        void SetPosition(double value, bool isDragged);

        bool IsSelected { get; set; }

        /// <summary>
        /// Generated text used when the marker has no text of its own.
        /// </summary>
        string AutoTextValue { get; }

        event EventHandler TextChanged;

        event EventHandler PositionChanged;

        event EventHandler IsSelectedChanged;
    }
}
