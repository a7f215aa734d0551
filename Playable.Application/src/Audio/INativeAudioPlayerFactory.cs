/*
 * Creates the platform-specific audio system for the file at a given path.
 */
namespace Playable.Application.Audio
{
    public interface INativeAudioPlayerFactory
    {
        IPlatformAudioSystem GetNativeAudioPlayer(string filePath);
    }
}
