/*
 * Wraps one platform audio player and keeps its own play position and play state, guarded by a
 * lock shared by the public transport calls and the polling tick. While playing, timer ticks are
 * moved to the main thread, where the native position is read, a loop is restarted once its end is
 * passed, and the latency-corrected, clamped position is stored and announced. Audio errors from
 * the player are logged and shown as a modal warning instead of being thrown, and a fallback value
 * is returned. The file length is cached until InvalidateFile clears it.
 */
using System;
using System.Threading;
using Playable.Application.Events;
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Common.Tasks;
using Playable.Common.Timers;
using Playable.Domain;
using Playable.Domain.Export;
using Playable.Services.Audio;
using ITimer = Playable.Common.Timers.ITimer;

namespace Playable.Application.Audio
{
  internal sealed class AudioSystem : IAudioSystem, IDisposable
  {
    public AudioSystem(IPlatformAudioSystem platformAudioSystem, ITimerFactory timerFactory, ITaskRunner taskRunner,
      ILatencyProvider latencyProvider, IUserDialogService userDialogService, IApplicationSettings applicationSettings)
    {
      _platformAudioSystem = platformAudioSystem;
      _taskRunner = taskRunner;
      _latencyProvider = latencyProvider;
      _userDialogService = userDialogService;
      _applicationSettings = applicationSettings;
      // The timer runs only between PlayInternal and a pause or stop; its handler is attached once
      // here.
      _positionPollingTimer = timerFactory.GetTimer(ApplicationSettings.PlayPositionPollingInterval);
      _positionPollingTimer.Elapsed += (sender, args) => PositionPollingTimerExpired();
      Tempo = 1d;
    }

    public double PlayPosition
    {
      get => _playPosition;
      set
      {
        lock (_stateLock)
        {
          // Clamps into 0..TimeLength, e.g. -2 becomes 0; while playing, the player then restarts
          // from the new position.
          value = ClampPlayPositionValue(value);
          SetPlayPositionInternal(value);
        }
      }
    }

    /// <summary>
    /// Callers hold _stateLock. The stored position is updated first, so reaching the end stops
    /// playback and the play-state check then skips restarting the player.
    /// </summary>
    private void SetPlayPositionInternal(double value)
    {
      SetPlayPositionWithoutNativeUpdate(value);
      if (PlayState == PlayState.Playing)
      {
        PlatformPlayAudio();
      }
    }

    private void SetPlayPositionWithoutNativeUpdate(double value)
    {
      if (_playPosition.Equals(value))
      {
        return;
      }

      _playPosition = value;
      PlayPositionChanged?.Invoke(this, new TimePositionChangedEventArgs(_playPosition));
      // Reaching or passing the length stops playback, so a seek to TimeLength ends it.
      if (_playPosition >= TimeLength)
      {
        Stop();
      }
    }

    /// <summary>
    /// When TimeLength is zero after an audio error, every value clamps to 0.
    /// </summary>
    private double ClampPlayPositionValue(double value)
    {
      if (value < 0)
      {
        return 0;
      }

      if (value > TimeLength)
      {
        return TimeLength;
      }

      return value;
    }

    public PlayState PlayState
    {
      get => _playState;
      private set
      {
        if (_playState == value)
        {
          return;
        }

        _playState = value;
        PlayStateChanged?.Invoke(this, new PlayStateChangedEventArgs(_playState));
      }
    }

    public double TimeLength
    {
      get
      {
        // Cached after the first successful read; an audio error gives zero and caches nothing.
        if (_timeLength != null)
        {
          return _timeLength.GetValueOrDefault();
        }

        var timeLength = HandleAudioException<double?>(() => _platformAudioSystem.TimeLength, null);
        _timeLength = timeLength;
        return timeLength.GetValueOrDefault();
      }
    }

    /// <summary>
    /// Each read goes to the player; an audio error shows the warning and gives 0.
    /// </summary>
    public int ChannelCount => HandleAudioException(() => _platformAudioSystem.ChannelCount);

    /// <summary>
    /// Read by each polling tick; null means no loop, and the loop end is tested against the raw
    /// native position.
    /// </summary>
    public DoubleRange? Loop { get; set; }

    public bool EqIsActive
    {
      set => _platformAudioSystem.EqIsActive = value;
    }

    public EqBand[] EqBands
    {
      set => _platformAudioSystem.EqBands = value;
    }

    public double Tempo
    {
      get => _platformAudioSystem.Tempo;
      set => _platformAudioSystem.Tempo = value;
    }

    public double Pitch
    {
      get => _platformAudioSystem.Pitch;
      set => _platformAudioSystem.Pitch = value;
    }

    public double Gain
    {
      set => _platformAudioSystem.Gain = value;
    }

    public double Volume
    {
      set => _platformAudioSystem.Volume = value;
    }

    public double Pan
    {
      set => _platformAudioSystem.Pan = value;
    }

    public void Play()
    {
      lock (_stateLock)
      {
        PlayInternal();
      }
    }

    public void Pause()
    {
      lock (_stateLock)
      {
        PauseInternal();
      }
    }

    public void Reset()
    {
      lock (_stateLock)
      {
        ResetInternal();
      }
    }

    public void LoadFile()
    {
      // Errors are reported to the user, not thrown to the caller.
      HandleAudioException(() => _platformAudioSystem.LoadFile());
    }

    public void InvalidateFile()
    {
      // Runs without the lock; playback is stopped before the player drops its file.
      Stop();
      _platformAudioSystem.InvalidateFile();
      // The file may have changed, so its length is read again after the next load.
      _timeLength = null;
    }

    public bool IsLoaded => _platformAudioSystem.IsFileLoaded;

    public IFrameWindowProvider FrameWindowProvider => _platformAudioSystem;

    public void StartCapture(string outputFilePath)
    {
      HandleAudioException(() => _platformAudioSystem.StartCapture(outputFilePath));
    }

    public void EndCapture()
    {
      _platformAudioSystem.EndCapture();
    }

    public void StartExport(ExportArguments exportArguments, DoubleRange? timeRange, IProgress<float> progress)
    {
      // ExportStarted is raised on the calling thread; the rest runs on a background thread,
      // stopping playback outside the lock, and ExportComplete is raised there even when the
      // export hit an audio error, since that error is swallowed.
      ExportStarted?.Invoke(this, new EventArgs<ExportArguments>(exportArguments));
      _taskRunner.StartInvokeOnBackground(() =>
      {
        Stop();
        HandleAudioException(() => { _platformAudioSystem.Export(exportArguments, timeRange, progress); });
        ExportComplete?.Invoke(this, EventArgs.Empty);
      });
    }

    public void CancelExport()
    {
      _platformAudioSystem.CancelExport();
    }

    private void PlayInternal()
    {
      if (PlayState == PlayState.Playing)
      {
        return;
      }

      // On failure Stop runs and the state never becomes Playing.
      if (!PlatformPlayAudio())
      {
        Stop();
        return;
      }

      PlayState = PlayState.Playing;
      StartNativePositionPolling();
      // A fresh start counts no loop restarts, and the latency correction is told this through
      // _loopRestartCount > 0.
      _loopRestartCount = 0;
    }

    private bool PlatformPlayAudio()
    {
      // Records where native playback started, as the floor for corrected positions. Gives false
      // when the player raised an audio error, which has been shown.
      _lastSetNativePlayPosition = _playPosition;
      return HandleAudioException(() =>
      {
        _platformAudioSystem.PlayAudioFromPosition(_playPosition);
        return true;
      }, false);
    }

    /// <summary>
    /// Same steps as Stop, but it acts only from Playing; the stored position is kept so a later
    /// Play resumes there.
    /// </summary>
    private void PauseInternal()
    {
      if (PlayState != PlayState.Playing)
      {
        return;
      }

      StopPositionPolling();
      _platformAudioSystem.Stop();
      PlayState = PlayState.Stopped;
    }

    private void ResetInternal()
    {
      Stop();
      SetPlayPositionInternal(0);
    }

    private void Stop()
    {
      if (PlayState == PlayState.Stopped)
      {
        return;
      }

      StopPositionPolling();
      _platformAudioSystem.Stop();
      PlayState = PlayState.Stopped;
    }

    private void StartNativePositionPolling()
    {
      _positionPollingTimer.Start();
    }

    private void StopPositionPolling()
    {
      _positionPollingTimer.Stop();
    }

    private void PositionPollingTimerExpired()
    {
      // Ticks are queued to the main thread; TryEnter drops a tick instead of waiting while a seek
      // or transport call holds the lock, so one position update is skipped.
      _taskRunner.StartInvokeOnMain(() =>
      {
        if (!Monitor.TryEnter(_stateLock))
        {
          return;
        }

        try
        {
          // A tick queued before a Pause or Stop runs after it; the stopped player has no position.
          if (PlayState != PlayState.Playing)
          {
            return;
          }

          double nativePlayerPosition;
          try
          {
            nativePlayerPosition = _platformAudioSystem.GetPlayPosition();
          }
          catch (AudioException ae)
          {
            NotifyAudioException(ae);
            Stop();
            return;
          }

          // The restart seeks to the loop start, which restarts the player because the state is
          // still Playing, so the position is read again afterwards.
          if (IsEndOfLoop(nativePlayerPosition))
          {
            RestartLoop();
            try
            {
              nativePlayerPosition = _platformAudioSystem.GetPlayPosition();
            }
            catch (AudioException ae)
            {
              NotifyAudioException(ae);
              Stop();
              return;
            }
          }

          // Only the stored value is updated; going through SetPlayPositionInternal would restart
          // the player on every tick.
          var value = ClampPlayPositionValue(GetCorrectedNativePlayerPosition(nativePlayerPosition));
          SetPlayPositionWithoutNativeUpdate(value);
        }
        finally
        {
          Monitor.Exit(_stateLock);
        }
      });
    }

    /// <summary>
    /// Hands latency, loop, whether a restart has happened and tempo to LatencyCompensation; if
    /// that gives 9.95 after playback started at 10.0, 10.0 is reported.
    /// </summary>
    private double GetCorrectedNativePlayerPosition(double nativePlayerPosition)
    {
      var correctedNativePosition = LatencyCompensation.GetLatencyCompensatedPosition(nativePlayerPosition,
        _latencyProvider.LatencySeconds, Loop,
        _loopRestartCount > 0, Tempo);

      return correctedNativePosition < _lastSetNativePlayPosition
        ? _lastSetNativePlayPosition
        : correctedNativePosition;
    }

    private bool IsEndOfLoop(double playerPosition)
    {
      return Loop != null && playerPosition >= Loop.Value.End;
    }

    /// <summary>
    /// The two events bracket the seek and the increment of the restart counter.
    /// </summary>
    private void RestartLoop()
    {
      if (!Loop.HasValue)
      {
        return;
      }

      LoopRestarting?.Invoke(this, EventArgs.Empty);
      SetPlayPositionInternal(Loop.Value.Start);
      _loopRestartCount++;
      LoopRestarted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Only AudioException is caught; any other exception reaches the caller.
    /// </summary>
    private void HandleAudioException(Action action)
    {
      try
      {
        action();
      }
      catch (AudioException ae)
      {
        NotifyAudioException(ae);
      }
    }

    private T HandleAudioException<T>(Func<T> func)
    {
      return HandleAudioException(func, default(T));
    }

    private T HandleAudioException<T>(Func<T> func, T valueOnError)
    {
      try
      {
        return func();
      }
      catch (AudioException ae)
      {
        NotifyAudioException(ae);
        return valueOnError;
      }
    }

    /// <summary>
    /// Logs the exception, then shows a modal warning whose text includes a value from application
    /// settings.
    /// </summary>
    private void NotifyAudioException(AudioException ae)
    {
      Log.Instance.Error(ae);
      _userDialogService.WarnModal(
        "An audio error occurred. Please let us know at " + _applicationSettings.BrivoTroDomain + ".");
    }

    public void Dispose()
    {
      _positionPollingTimer.Dispose();
      _platformAudioSystem.Dispose();
    }

    public event EventHandler<TimePositionChangedEventArgs> PlayPositionChanged;
    public event EventHandler<PlayStateChangedEventArgs> PlayStateChanged;
    public event EventHandler<EventArgs<ExportArguments>> ExportStarted;
    public event EventHandler ExportComplete;
    public event EventHandler LoopRestarting;
    public event EventHandler LoopRestarted;

    private readonly IPlatformAudioSystem _platformAudioSystem;
    private readonly ITaskRunner _taskRunner;
    private readonly ITimer _positionPollingTimer;
    private readonly ILatencyProvider _latencyProvider;
    private readonly IUserDialogService _userDialogService;
    private readonly IApplicationSettings _applicationSettings;
    /// <summary>
    /// null means the length hasn't been read since construction or the last InvalidateFile.
    /// </summary>
    private double? _timeLength;
    private readonly object _stateLock = new object();
    private double _playPosition;
    private PlayState _playState;
    private double _lastSetNativePlayPosition;
    /// <summary>
    /// Loops restarted since the last Play; PlayInternal resets it to 0.
    /// </summary>
    private int _loopRestartCount;
  }
}
