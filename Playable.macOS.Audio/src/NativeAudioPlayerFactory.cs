using Playable.Application.Audio;

namespace Playable.macOS.Audio
{
    /// <summary>
    /// One file and one component group per audio system.
    /// </summary>
    internal class NativeAudioPlayerFactory : INativeAudioPlayerFactory
    {
        public IPlatformAudioSystem GetNativeAudioPlayer(string filePath)
        {
            var audioFile = new AudioFile(filePath);
            return new NativeAudioPlayer(audioFile, new AudioComponentGroup(audioFile));
        }
    }
}
