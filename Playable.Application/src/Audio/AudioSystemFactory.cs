/*
 * Keeps the shared services and builds a new AudioSystem for each file path, pairing them with a
 * native player that the native player factory makes for that path. Each call gives a separate
 * instance with its own player and polling timer; nothing is cached or reused between calls.
 */
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Common.Tasks;
using Playable.Common.Timers;
using Playable.Services.Audio;

namespace Playable.Application.Audio
{
  public class AudioSystemFactory : IAudioPlayerFactory
  {
    public AudioSystemFactory(INativeAudioPlayerFactory nativeAudioPlayerFactory, ITimerFactory timerFactory, ITaskRunner taskRunner,
      ILatencyProvider latencyProvider, IUserDialogService userDialogService, IApplicationSettings applicationSettings)
    {
      _nativeAudioPlayerFactory = nativeAudioPlayerFactory;
      _timerFactory = timerFactory;
      _taskRunner = taskRunner;
      _latencyProvider = latencyProvider;
      _userDialogService = userDialogService;
      _applicationSettings = applicationSettings;
    }
    
    /// <summary>
    /// The returned AudioSystem implements IDisposable, and disposing it also disposes its native
    /// player.
    /// </summary>
    public IAudioSystem GetAudioSystem(string filePath)
    {
      return new AudioSystem(_nativeAudioPlayerFactory.GetNativeAudioPlayer(filePath), _timerFactory, _taskRunner,
        _latencyProvider, _userDialogService, _applicationSettings);
    }

    private readonly INativeAudioPlayerFactory _nativeAudioPlayerFactory;
    private readonly ITimerFactory _timerFactory;
    private readonly ITaskRunner _taskRunner;
    private readonly ILatencyProvider _latencyProvider;
    private readonly IUserDialogService _userDialogService;
    private readonly IApplicationSettings _applicationSettings;
  }
}
