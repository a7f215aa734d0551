/*
 * Registers the macOS NativeAudioPlayerFactory in the shared dependency container as the singleton
 * behind INativeAudioPlayerFactory.
 */
using Playable.Application.Audio;
using Playable.Common.DependencyInjection;

namespace Playable.macOS.Audio
{
    public static class DependencyRegistrar
    {
        public static void RegisterDependencies()
        {
            // One factory instance is enough, because it keeps no state and each
            // GetNativeAudioPlayer call builds its own file and component group.
            DependencyContainer.Instance.RegisterSingleton<INativeAudioPlayerFactory, NativeAudioPlayerFactory>();
        }
    }
}
