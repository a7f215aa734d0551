/*
 * A marker at a position with optional text. Each setter sends "ProjectChanged" only when the
 * value differs, while the constructor sets both fields without sending anything.
 */
using Playable.Messaging;

namespace Playable.Domain
{
    public class TimePoint
    {
        private string _text;
        private double _position;

        public TimePoint(double position, string text = null)
        {
            _position = position;
            _text = text;
        }

        public double Position
        {
            get => _position;
            set
            {
                // double.Equals treats two NaN values as equal, so writing NaN again sends
                // nothing.
                if (_position.Equals(value)) return;

                _position = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                if (_text == value) return;

                _text = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }
    }
}
