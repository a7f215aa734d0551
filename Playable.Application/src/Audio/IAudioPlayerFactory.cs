/*
 * Produces an audio system for the audio file at a given path.
 */
namespace Playable.Application.Audio
{
    public interface IAudioPlayerFactory
    {
        IAudioSystem GetAudioSystem(string filePath);
    }
}
