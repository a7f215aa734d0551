/*
 * The three playback states an audio system reports: stopped, playing or paused.
 */
namespace Playable.Application.Audio
{
    public enum PlayState
    {
        Stopped,
        Playing,
        Paused
    }
}
