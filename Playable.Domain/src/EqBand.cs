/*
 * Holds one equalizer band's gain. GainChanged fires only when a set changes the value, so writing
 * the same value notifies no one.
 */
using System;

namespace Playable.Domain
{
    public class EqBand
    {
        public event EventHandler GainChanged;

        private float _gain;
        public float Gain
        {
            get => _gain;
            set
            {
                if (_gain.Equals(value)) return;

                _gain = value;

                GainChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
