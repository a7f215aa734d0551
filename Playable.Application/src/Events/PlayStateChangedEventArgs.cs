/*
 * Event arguments carrying a play state, set once at construction.
 */
using System;
using Playable.Application.Audio;

namespace Playable.Application.Events
{
    public class PlayStateChangedEventArgs : EventArgs
    {
        public PlayState PlayState { get; }

        public PlayStateChangedEventArgs(PlayState playState)
        {
            PlayState = playState;
        }
    }
}
