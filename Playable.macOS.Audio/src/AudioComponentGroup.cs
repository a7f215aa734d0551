/*
 * Builds and drives an AVAudioEngine graph that plays one AudioFile: a player node feeds a 15-band
 * EQ, then a time-pitch unit, then the engine's main mixer. Gain, volume, pan, tempo, pitch and EQ
 * settings are stored in fields and pushed to the nodes at once only when the graph is
 * initialized; otherwise UpdateAudioValues applies them at the end of EnsureAudioInitialized.
 * Building, teardown and the output-device change handler share _audioLock. A build that fails
 * with AudioException tears the graph down, so the next attempt starts from newly created nodes.
 * An export mode switches the same engine to offline manual rendering, and leaving that mode
 * discards the engine.
 */
using Foundation;
using Playable.Application.Audio;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Domain;
using System;
using System.Diagnostics;
using System.Linq;

namespace Playable.macOS.Audio
{
    internal class AudioComponentGroup : IDisposable
    {
        /// <summary>
        /// Number of full build attempts EnsureAudioInitialized makes before giving up; with 3, the
        /// third AudioException in a row escapes to the caller.
        /// </summary>
        private const int _maximumAudioInitializeAttemptCount = 3;

        private readonly AudioFile _audioFile;
        /// <summary>
        /// Guards building, teardown and the configuration-change handler, which runs from a
        /// notification callback. C# locks are reentrant, so the handler can call Play, which locks
        /// again through EnsureAudioInitialized, without deadlocking.
        /// </summary>
        private readonly object _audioLock = new object();
        /// <summary>
        /// Set only after the whole build sequence succeeds; property setters check it to decide
        /// whether to write to the nodes now or leave the value for UpdateAudioValues. The
        /// configuration handler clears it on failure without tearing anything down.
        /// </summary>
        private bool _isAudioInitialized;

        private AVFoundation.AVAudioEngine _audioEngine;
        private Playable.macOS.Audio.PlayerNode _playerNode;
        private AVFoundation.AVAudioUnitTimePitch _timePitchUnit;
        private AVFoundation.AVAudioUnitEQ _eqUnit;
        /// <summary>
        /// Last node before the main mixer, recorded by ConnectNodes; ResetOutput reconnects from
        /// it and GetOutputNodeFormat reads its format.
        /// </summary>
        private AVFoundation.AVAudioNode _endNode;
        private NSObject _observerAvAudioEngineConfigurationChangeNotification;
        /// <summary>
        /// Output device the engine was on when it last started; configuration-change notifications
        /// are ignored while the current device still matches this id.
        /// </summary>
        private uint _outputDeviceIdWhenStarted;

        private bool _eqIsActive;
        private double _gain;
        private double _volume;
        private double _pan;
        private double _pitch;
        private double _tempo;
        /// <summary>
        /// Starts as an empty array rather than null, so the handler loops in the EqBands setter
        /// can enumerate it on the first assignment.
        /// </summary>
        private EqBand[] _eqBands = new EqBand[0];

        public AudioComponentGroup(AudioFile audioFile)
        {
            _audioFile = audioFile;
        }

        /// <summary>
        /// Throws AudioInitializationException instead of returning null when no player node
        /// exists, for example before the first build or after teardown.
        /// </summary>
        private Playable.macOS.Audio.PlayerNode PlayerNode
        {
            get
            {
                if (_playerNode == null)
                {
                    ThrowInitializationException(nameof(PlayerNode));
                }

                return _playerNode;
            }
        }

        /// <summary>
        /// Builds the graph if needed and retries on AudioException: each failure is logged, the
        /// partly built graph is torn down and the loop starts again. Example: two failures
        /// followed by a success leave attemptCount at 2 and the flag set; three failures rethrow
        /// the third exception. Exceptions of other types leave the loop without any teardown. When
        /// the graph is already initialized the loop body never runs.
        /// </summary>
        public void EnsureAudioInitialized()
        {
            lock (_audioLock)
            {
                var attemptCount = 0;

                while (!_isAudioInitialized)
                {
                    try
                    {
                        // Creates only the missing components, and the engine comes first because
                        // the device configuration below works on it.
                        EnsureComponents();

                        ConfigureOutputDeviceWithoutInput(_audioEngine);

                        // Nodes have to be attached to the engine before ConnectNodes can wire
                        // them.
                        AttachNodes();

                        ConnectNodes();

                        // Starting also records the output device id that the configuration-change
                        // handler compares against.
                        StartEngine(_audioEngine);

                        ObserveConfigurationChange(_audioEngine);

                        // Pushes the values that were set while uninitialized into the new nodes,
                        // since the setters skipped the nodes then.
                        UpdateAudioValues();
                    }
                    catch (AudioException ex)
                    {
                        attemptCount++;
                        Log.Instance.Error(ex, $"Attempt count {attemptCount}");

                        // Clears every component field, so the next iteration builds fresh nodes
                        // instead of reattaching half-configured ones.
                        DeinitializeAudio();

                        if (attemptCount < _maximumAudioInitializeAttemptCount)
                        {
                            continue;
                        }

                        throw;
                    }

                    _isAudioInitialized = true;
                }
            }
        }

        /// <summary>
        /// Read from the AudioFile, which throws unless the file has been loaded.
        /// </summary>
        public long FrameCount => _audioFile.FrameCount;

        public double SampleRate => _audioFile.SampleRate;

        public bool EqIsActive
        {
            get => _eqIsActive;
            set
            {
                if (_eqIsActive == value)
                {
                    return;
                }

                _eqIsActive = value;

                // Before initialization the value is only stored; UpdateAudioValues applies it
                // when the graph is built. The other setters below follow the same rule.
                if (_isAudioInitialized)
                {
                    UpdateAudioEqIsActive();
                }
            }
        }

        public EqBand[] EqBands
        {
            get => _eqBands;
            set
            {
                // Compares references, so assigning the same array again does nothing, while a
                // different array with equal contents is resubscribed and reapplied.
                if (_eqBands == value)
                {
                    return;
                }

                // Unsubscribes from the old bands first so their later GainChanged events no
                // longer write into the EQ; the new value must not be null, because both handler
                // loops enumerate it.
                RemoveEventHandlers(_eqBands);

                _eqBands = value;

                AddEventHandlers(_eqBands);

                if (_isAudioInitialized)
                {
                    UpdateAudioEqBands();
                }
            }
        }

        public double Tempo
        {
            get => _tempo;
            set
            {
                if (_tempo.Equals(value))
                {
                    return;
                }

                _tempo = value;

                if (_isAudioInitialized)
                {
                    // Tempo becomes the time-pitch rate, and the unit's bypass is recalculated
                    // from tempo and pitch.
                    UpdateAudioTempo();
                }
            }
        }

        public double Pitch
        {
            get => _pitch;
            set
            {
                if (_pitch.Equals(value))
                {
                    return;
                }

                _pitch = value;

                if (_isAudioInitialized)
                {
                    UpdateAudioPitch();
                }
            }
        }

        public double Gain
        {
            get => _gain;
            set
            {
                if (_gain.Equals(value))
                {
                    return;
                }

                _gain = value;

                if (_isAudioInitialized)
                {
                    UpdateAudioGain();
                }
            }
        }

        public double Volume
        {
            get => _volume;
            set
            {
                if (_volume.Equals(value))
                {
                    return;
                }

                _volume = value;

                if (_isAudioInitialized)
                {
                    UpdateMainVolume();
                }
            }
        }

        public double Pan
        {
            get => _pan;
            set
            {
                if (_pan.Equals(value))
                {
                    return;
                }

                // Clamped to the range -1 to 1 before storing, so 1.5 stores 1 and -3 stores -1.
                _pan = (float)Constrain.InRange(value, -1d, 1d);

                if (_isAudioInitialized)
                {
                    UpdateAudioPan();
                }
            }
        }

        /// <summary>
        /// Builds the graph if needed, then passes both optional times in seconds to the player
        /// node unchanged. On AudioException the graph is torn down before rethrowing, so the next
        /// call starts from a fresh engine.
        /// </summary>
        public void Play(double? fromTime = default, double? toTime = default)
        {
            EnsureAudioInitialized();

            try
            {
                _playerNode.Play(fromTime, toTime);
            }
            catch (AudioException)
            {
                DeinitializeAudio();
                throw;
            }
        }

        public void Stop()
        {
            // Does nothing when no player node exists, so it can be called before initialization
            // or after teardown.
            _playerNode?.Stop();
        }

        public bool IsAudioInitialized => _isAudioInitialized;

        public AVFoundation.AVAudioFormat ProcessingFormat => _audioFile.ProcessingFormat;

        /// <summary>
        /// Throws AudioInitializationException when no engine exists, instead of returning null.
        /// </summary>
        public AVFoundation.AVAudioEngine AudioEngine
        {
            get
            {
                if (_audioEngine == null)
                {
                    ThrowInitializationException(nameof(AudioEngine));
                }

                return _audioEngine;
            }
        }

        public AVFoundation.AVAudioNode EndNode
        {
            get
            {
                if (_endNode == null)
                {
                    ThrowInitializationException(nameof(EndNode));
                }

                return _endNode;
            }
        }

        /// <summary>
        /// The engine is created first; the other three are standalone nodes that AttachNodes adds
        /// to it later.
        /// </summary>
        private void EnsureComponents()
        {
            EnsureAudioEngine();
            EnsurePlayerNode();
            EnsureEqUnit();
            EnsureTimePitchUnit();
        }

        private void EnsureAudioEngine()
        {
            if (_audioEngine == null)
            {
                _audioEngine = new AVFoundation.AVAudioEngine
                {
                    AutoShutdownEnabled = true,
                };
            }
        }

        private void EnsurePlayerNode()
        {
            if (_playerNode == null)
            {
                // Reads _audioFile.File, so the AudioFile has to be loaded before the first build.
                _playerNode = new Playable.macOS.Audio.PlayerNode(_audioFile.File);
            }
        }

        private void EnsureEqUnit()
        {
            if (_eqUnit == null)
            {
                _eqUnit = GetNewEqUnit();
            }
        }

        private void EnsureTimePitchUnit()
        {
            if (_timePitchUnit == null)
            {
                _timePitchUnit = GetNewTimePitchUnit();
            }
        }

        private void AttachNodes()
        {
            _audioEngine.AttachNode(_playerNode.Node);
            _audioEngine.AttachNode(_eqUnit);
            _audioEngine.AttachNode(_timePitchUnit);
        }

        /// <summary>
        /// Wires player to EQ, EQ to time-pitch and time-pitch to the main mixer, with every
        /// connection using the file's processing format.
        /// </summary>
        private void ConnectNodes()
        {
            _audioEngine.Connect(
                _playerNode.Node,
                _eqUnit,
                _audioFile.ProcessingFormat);

            _audioEngine.Connect(
                _eqUnit,
                _timePitchUnit, 
                _audioFile.ProcessingFormat);

            _audioEngine.Connect(
                _timePitchUnit,
                _audioEngine.MainMixerNode,
                _audioFile.ProcessingFormat);

            _endNode = _timePitchUnit;
        }

        private void ObserveConfigurationChange(AVFoundation.AVAudioEngine audioEngine)
        {
            // Drops any earlier registration, so at most one observer exists for this group.
            RemoveObserver();

            Log.Instance.Debug("Adding observer (not)");

            // Passing the engine as the sender filter limits notifications to this engine; the
            // returned token is kept so RemoveObserver can unregister it.
            _observerAvAudioEngineConfigurationChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver(
                new NSString("AVAudioEngineConfigurationChangeNotification"),
                HandleAudioEngineConfigurationChange,
                audioEngine);
        }

        /// <summary>
        /// Handles an engine configuration change by moving output to the current default device
        /// and resuming playback at the same position. Notifications where the output device id is
        /// unchanged are ignored. On any failure it only clears _isAudioInitialized and returns, so
        /// the next EnsureAudioInitialized reruns the setup sequence on the components still held.
        /// </summary>
        private void HandleAudioEngineConfigurationChange(NSNotification notification)
        {
            lock (_audioLock)
            {
                Log.Instance.Debug($"{nameof(HandleAudioEngineConfigurationChange)}");

                if (_audioEngine == null)
                {
                    Log.Instance.Debug($"Audio engine is null");
                    return;
                }

                if (_playerNode == null)
                {
                    Log.Instance.Debug($"Player node is null");
                    return;
                }

                var deviceId = AudioUnit.AUAudioUnit_AUAudioInputOutputUnit.GetDeviceId(_audioEngine.OutputNode.AUAudioUnit);

                if (deviceId == _outputDeviceIdWhenStarted)
                {
                    Log.Instance.Debug($"Current device id {deviceId} equals output device id when started");
                    return;
                }

                _playerNode.ResetIsValid();

                // Playing state and position are captured before ResetOutput restarts the engine,
                // so playback can resume from the same point afterwards.
                var isPlayerNodePlaying = _playerNode.Playing;
                double playerNodePosition;

                try
                {
                    playerNodePosition = PlayerNode.GetPosition();
                }
                catch (InvalidPlayerNodeException ex)
                {
                    Log.Instance.Error(ex);
                    _isAudioInitialized = false;
                    return;
                }
                catch (ObjCException ex)
                {
                    Log.Instance.Error(ex);
                    _isAudioInitialized = false;
                    return;
                }

                try
                {
                    ResetOutput();
                }
                catch (AudioException ex)
                {
                    // The engine could not be restarted on the new device; the next Play rebuilds
                    // the graph.
                    Log.Instance.Error(ex);
                    _isAudioInitialized = false;
                    return;
                }

                _outputDeviceIdWhenStarted = deviceId;

                if (isPlayerNodePlaying)
                {
                    try
                    {
                        // Resumes from the captured position with no end time; Play reenters the
                        // lock and finds the graph still initialized, so it only starts the player
                        // again.
                        Play(playerNodePosition);
                    }
                    catch (AudioException ex)
                    {
                        Log.Instance.Error(ex);
                        _isAudioInitialized = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Points the output unit at the current default device, reconnects the end node to the
        /// main mixer and restarts the engine, reusing the attached nodes. A missing engine or
        /// time-pitch unit is only logged, and the method returns without starting anything.
        /// </summary>
        private void ResetOutput()
        {
            Log.Instance.Debug($"{nameof(ResetOutput)}");

            if (_audioEngine == null)
            {
                Log.Instance.Error($"{nameof(_audioEngine)} is null");
                return;
            }

            if (_timePitchUnit == null)
            {
                Log.Instance.Error($"{nameof(_timePitchUnit)} is null");
                return;
            }

            ConfigureOutputDeviceWithoutInput(_audioEngine);

            _audioEngine.Connect(
                _endNode,
                _audioEngine.MainMixerNode,
                _audioFile.ProcessingFormat);

            StartEngine(_audioEngine);
        }

        /// <summary>
        /// Checks the NSError, then the returned flag, then the Running state, and throws
        /// AudioException for any failure, so the retry loop in EnsureAudioInitialized can catch
        /// it.
        /// </summary>
        private void StartEngine(AVFoundation.AVAudioEngine audioEngine)
        {
            Log.Instance.Debug($"{nameof(StartEngine)}");

            var started = audioEngine.StartAndReturnError(out var error);
            AudioError.Throw(error);

            if (!started)
            {
                Log.Instance.Debug($"Not started");
                throw new AudioException($"The audio engine was not started.");
            }

            if (!audioEngine.Running)
            {
                Log.Instance.Debug($"Not running");
                throw new AudioException($"The audio engine is not running.");
            }

            // Stored only after a confirmed start; HandleAudioEngineConfigurationChange compares
            // later device ids with this one.
            _outputDeviceIdWhenStarted = AudioUnit.AUAudioUnit_AUAudioInputOutputUnit.GetDeviceId(audioEngine.OutputNode.AUAudioUnit);

            Log.Instance.Debug($"Started");
        }

        /// <summary>
        /// Throws AudioInitializationException when no player node exists.
        /// </summary>
        public double GetPlayPosition()
        {
            return PlayerNode.GetPosition();
        }

        /// <summary>
        /// Looks up the system default output device through Core Audio and assigns it to the
        /// engine's output unit. Failing to read the default device throws AudioException, which
        /// the build retry loop handles. Errors and exceptions while assigning the device are only
        /// logged, so building continues.
        /// </summary>
        private void ConfigureOutputDeviceWithoutInput(AVFoundation.AVAudioEngine engine)
        {
            Log.Instance.Debug();
            Log.Instance.Debug(new StackTrace());

            // Get the default output device

            var defaultOutputDevicePropertyAddress = new AudioUnitDefinitions.AudioObjectPropertyAddress
            {
                Selector = AudioUnitDefinitions.Selectors.DefaultOutputDevice,
                Scope = AudioUnitDefinitions.Scopes.Global,
                Element = AudioUnitDefinitions.Elements.Master,
            };

            // The device id is a 32-bit unsigned value, so the expected property size is 4 bytes,
            // and no qualifier data is sent.
            var propertyDataSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(uint));
            uint qualifierDataSize = 0;
            IntPtr qualifierData = IntPtr.Zero;

            var errorCode = AudioUnitDefinitions.AudioObjectGetPropertyData(
                AudioUnitDefinitions.ObjectIdentifiers.SystemObject,
                ref defaultOutputDevicePropertyAddress,
                ref qualifierDataSize,
                ref qualifierData,
                ref propertyDataSize, 
                out uint deviceId);

            // A zero error code alone is not enough: an unknown device id also counts as a
            // failure.
            if (errorCode != 0 ||  deviceId == AudioUnitDefinitions.AudioDeviceUnknown)
            {
                throw new AudioException($"Couldn't get default output device, {nameof(deviceId)} = {deviceId}, {nameof(errorCode)} = {errorCode}");
            }

            Log.Instance.Debug($"Engine is running: {engine.Running}");
            Log.Instance.Debug($"In manual rendering mode: {engine.IsInManualRenderingMode}");
                

            try
            {
                Log.Instance.Debug($"Calling {nameof(engine)}.{nameof(engine.OutputNode)}");

                var outputNode = engine.OutputNode;

                Log.Instance.Debug($"Called {nameof(engine)}.{nameof(engine.OutputNode)}, output node is {outputNode}");

                Log.Instance.Debug($"Calling {nameof(engine)}.{nameof(engine.OutputNode)}.{nameof(outputNode.AUAudioUnit)}.SetDeviceId(deviceId, ...) with deviceId = {deviceId}");

                AudioUnit.AUAudioUnit_AUAudioInputOutputUnit.SetDeviceId(
                    outputNode.AUAudioUnit,
                    deviceId,
                    out var error);

                Log.Instance.Debug($"Called {nameof(engine)}.{nameof(engine.OutputNode)}.{nameof(outputNode.AUAudioUnit)}.SetDeviceId. {nameof(error)} = {error}");

                AudioError.Log(error);
            }
            catch (Exception ex)
            {
                Log.Instance.Error("Exception thrown when accessing output node.");
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Starts bypassed; UpdateTimePitchBypass sets the real state once tempo and pitch are
        /// applied.
        /// </summary>
        private AVFoundation.AVAudioUnitTimePitch GetNewTimePitchUnit()
        {
            var timePitchUnit = new AVFoundation.AVAudioUnitTimePitch();
            timePitchUnit.Bypass = true;
            return timePitchUnit;
        }

        private AVFoundation.AVAudioUnitEQ GetNewEqUnit()
        {
            // Must equal the bandCount in CreateBands, which indexes Bands[0] to Bands[14] without
            // checking the array length.
            const int bandCount = 15;

            var eqUnit = new AVFoundation.AVAudioUnitEQ(bandCount);

            // The end bands are taken before CreateBands and changed after it, so the 20 Hz band
            // becomes a low shelf and the 20000 Hz band a high shelf.
            var firstBand = eqUnit.Bands.First();
            var lastBand = eqUnit.Bands.Last();

            CreateBands(eqUnit);

            firstBand.FilterType = AVFoundation.AVAudioUnitEQFilterType.LowShelf;
            lastBand.FilterType = AVFoundation.AVAudioUnitEQFilterType.HighShelf;

            // Bypass follows the stored EqIsActive, so a newly created unit matches a setting made
            // before it existed.
            eqUnit.Bypass = !_eqIsActive;

            return eqUnit;
        }

        /// <summary>
        /// Spreads the bands evenly on a log scale from 20 Hz to 20000 Hz, gives each a bandwidth
        /// equal to that spacing, then applies the current EqBands gains.
        /// </summary>
        private void CreateBands(AVFoundation.AVAudioUnitEQ eqUnit)
        {
            const int bandCount = 15;
            const float lowFrequency = 20f;
            const float highFrequency = 20000f;

            // About 0.712 octaves, the distance from one band to the next.
            var bandwidth = GetBandwidthOctaves(bandCount, lowFrequency, highFrequency);

            for (var bandIndex = 0; bandIndex < bandCount; bandIndex++)
            {
                var band = eqUnit.Bands[bandIndex];
                band.Bypass = false;
                band.Bandwidth = bandwidth;
                band.Frequency = GetBandFrequency(bandIndex, bandCount, lowFrequency, highFrequency);
            }

            UpdateEqBands(eqUnit);
        }

        private float GetBandwidthOctaves(int bandCount, float lowFrequency, float highFrequency)
        {
            // Documentation says set bandwidth in octaves, but the property type is float instead of int.
            // Hence, it is possible to use a value for bandwidth that matches the distance from one band to the next.
            return GetOctavesIntervalBetweenBands(bandCount, lowFrequency, highFrequency);
        }

        /// <summary>
        /// Frequency is low times 2^(interval times index): index 0 gives 20 Hz, index 7 gives 20
        /// times 2^4.98, about 632 Hz, and index 14 gives 20 times 2^9.966, which is 20000 Hz.
        /// </summary>
        private float GetBandFrequency(int bandIndex, int bandCount, float lowFrequency, float highFrequency)
        {
            var interval = GetOctavesIntervalBetweenBands(bandCount, lowFrequency, highFrequency);
            return (float)(lowFrequency * Math.Pow(2, interval * bandIndex));
        }

        /// <summary>
        /// Splits the octave span of the range over the gaps between bands: log2(20000) minus
        /// log2(20) is log2(1000), about 9.966, spread over 14 gaps. bandCount must be at least 2.
        /// </summary>
        private float GetOctavesIntervalBetweenBands(int bandCount, float lowFrequency, float highFrequency)
        {
            var logLowFrequency = Math.Log(lowFrequency, 2);
            var interval = (Math.Log(highFrequency, 2) - logLowFrequency) / (bandCount - 1);
            return (float)interval;
        }

        /// <summary>
        /// Holds the lock so teardown cannot interleave with a build or with the configuration
        /// handler; afterwards the component fields are null and the next EnsureAudioInitialized
        /// builds anew.
        /// </summary>
        public void DeinitializeAudio()
        {
            lock (_audioLock)
            {
                Log.Instance.Debug();

                TearDownAudioEngine();
                _isAudioInitialized = false;
            }
        }

        /// <summary>
        /// Unregisters the observer first, then detaches the nodes in reverse attach order, and
        /// disposes and nulls each component so the Ensure methods recreate them. Any exception is
        /// logged and rethrown, leaving the fields not yet cleared still set. Without an engine it
        /// does nothing.
        /// </summary>
        private void TearDownAudioEngine()
        {
            Log.Instance.Debug();

            if (_audioEngine == null)
            {
                return;
            }

            RemoveObserver();

            try
            {
                _audioEngine.DetachNode(_timePitchUnit);
                _audioEngine.DetachNode(_eqUnit);
                _audioEngine.DetachNode(_playerNode.Node);

                _timePitchUnit?.Dispose();
                _timePitchUnit = null;

                _eqUnit?.Dispose();
                _eqUnit = null;

                _playerNode?.Dispose();
                _playerNode = null;

                _audioEngine?.Dispose();
                _audioEngine = null;

                Log.Instance.Debug("Done");
            }
            catch (Exception ex)
            {
                Log.Instance.Error( ex);
                throw;
            }
        }

        /// <summary>
        /// Returns at once when no observer is registered; otherwise it unregisters, disposes and
        /// clears the token, so a second call does nothing.
        /// </summary>
        private void RemoveObserver()
        {
            Log.Instance.Debug();

            if (_observerAvAudioEngineConfigurationChangeNotification == null)
            {
                return;
            }

            NSNotificationCenter.DefaultCenter.RemoveObserver(_observerAvAudioEngineConfigurationChangeNotification);
            _observerAvAudioEngineConfigurationChangeNotification.Dispose();
            _observerAvAudioEngineConfigurationChangeNotification = null;
        }

        /// <summary>
        /// Applies every stored setting to the freshly built nodes; EnsureAudioInitialized calls it
        /// after the engine has started.
        /// </summary>
        private void UpdateAudioValues()
        {
            UpdateAudioGain();
            UpdateMainVolume();
            UpdateAudioTempo();
            UpdateAudioPitch();
            UpdateAudioPan();
            UpdateAudioEqIsActive();
            UpdateAudioEqBands();
        }

        private void UpdateAudioGain()
        {
            // Gain sets the player node's own volume, while Volume sets the main mixer's output
            // volume.
            _playerNode.Node.Volume = (float)Gain;
        }

        private void UpdateMainVolume()
        {
            _audioEngine.MainMixerNode.OutputVolume = (float)Volume;
        }

        private void UpdateAudioTempo()
        {
            _timePitchUnit.Rate = (float)Tempo;
            UpdateTimePitchBypass();
        }

        private void UpdateAudioPitch()
        {
            // The unit's pitch is in cents, so Pitch is multiplied by 100; for example, Pitch 2
            // becomes 200 cents, two semitones up.
            _timePitchUnit.Pitch = (float)(Pitch * 100);
            UpdateTimePitchBypass();
        }

        private void UpdateTimePitchBypass()
        {
            // The unit is bypassed only when tempo is exactly 1.0 and pitch exactly 0; for
            // example, tempo 1.0 with pitch 0.5 keeps it active.
            _timePitchUnit.Bypass = Tempo.Equals(1.0) && Pitch == 0.0;
        }

        private void UpdateAudioPan()
        {
            _playerNode.Node.Pan = (float)Pan;
        }

        private void UpdateAudioEqIsActive()
        {
            _eqUnit.Bypass = !EqIsActive;
        }

        private void UpdateAudioEqBands()
        {
            UpdateEqBands(_eqUnit);
        }

        private void UpdateEqBands(AVFoundation.AVAudioUnitEQ eqUnit)
        {
            // Loops over the unit's own bands, not over EqBands, so every EQ band receives a gain.
            for (var bandIndex = 0; bandIndex < eqUnit.Bands.Length; bandIndex++)
            {
                var band = eqUnit.Bands[bandIndex];
                // A band with no entry in EqBands (none assigned yet, or fewer than 15) gets 0 dB.
                band.Gain = EqBands?.ElementAtOrDefault(bandIndex)?.Gain ?? 0;
            }
        }

        private void AddEventHandlers(EqBand[] eqBands)
        {
            foreach (var eqBand in eqBands)
            {
                eqBand.GainChanged += EqBand_GainChanged;
            }
        }

        private void RemoveEventHandlers(EqBand[] eqBands)
        {
            foreach (var eqBand in eqBands)
            {
                eqBand.GainChanged -= EqBand_GainChanged;
            }
        }

        /// <summary>
        /// Applies one band's new gain without a rebuild: the sender's position in _eqBands, found
        /// by reference, selects the EQ band at the same index, and then the global gain is
        /// recomputed. EnsureEqUnit creates a unit if none exists, and the next build attaches that
        /// same unit, so the change is kept.
        /// </summary>
        private void EqBand_GainChanged(object sender, EventArgs e)
        {
            EnsureEqUnit();

            var senderEqBand = (EqBand)sender;
            var senderEqBandArrayIndex = Array.IndexOf(_eqBands, senderEqBand);

            _eqUnit.Bands[senderEqBandArrayIndex].Gain = senderEqBand.Gain;

            _eqUnit.GlobalGain = GetCompensatedGain();
        }

        /// <summary>
        /// Maps the average band gain to a global gain, measuring each band above a -96 dB floor:
        /// all bands at 0 dB give a fraction of 1 and a result of 0, all at -48 give 0.5 and 6, and
        /// all at -96 give 0 and 12. It is only called from a band's GainChanged, so _eqBands holds
        /// at least that band.
        /// </summary>
        private float GetCompensatedGain()
        {
            var averageGainAsFraction =
                _eqBands.Select(x => x.Gain - (-96f)).Sum() / 96f / _eqBands.Length;

            return ((1 - averageGainAsFraction) * 24f * 0.5f) + (0 * 0.5f);
        }

        /// <summary>
        /// Writes a tab-separated table of frequency, gain, bandwidth and filter type for each band
        /// to the debug log; it needs an existing EQ unit.
        /// </summary>
        private void LogEqBands()
        {
            Log.Instance.Debug($"Band\tFrequency\tGain\tBandwidth\tFilterType");

            for (var bandIndex = 0; bandIndex < _eqUnit.Bands.Length; bandIndex++)
            {
                var band = _eqUnit.Bands[bandIndex];
                Log.Instance.Debug($"{bandIndex}\t{band.Frequency}\t{band.Gain}\t{band.Bandwidth}\t{band.FilterType}");
            }
        }

        /// <summary>
        /// Always throws, so the return after each call in the accessors is never reached with a
        /// null field.
        /// </summary>
        private void ThrowInitializationException(string memberName)
        {
            throw new AudioInitializationException($"{memberName} has not been initialized. Call {nameof(AudioComponentGroup)}.{nameof(EnsureAudioInitialized)} before accessing {memberName}.");
        }

        /// <summary>
        /// Switches the built engine to offline manual rendering for export. It stops the engine,
        /// fixes the mixer volume, enables rendering in the processing format with up to 4096
        /// frames per render call, then starts again. Any NSError becomes an AudioException.
        /// </summary>
        public void EnableExportMode()
        {
            Log.Instance.Debug($"Entry: {GetType()}.{nameof(EnableExportMode)}");

            EnsureAudioInitialized();

            _audioEngine.Stop();

            NeutralizeMainVolume();

            _audioEngine.EnableManualRenderingMode(
                AVFoundation.AVAudioEngineManualRenderingMode.Offline,
                ProcessingFormat,
                4096u,
                out var error);

            AudioError.Throw(error);

            _audioEngine.StartAndReturnError(out error);

            AudioError.Throw(error);
        }

        private void NeutralizeMainVolume()
        {
            // Export ignores the user's Volume: mixer output is 1, or 1.2 when the time-pitch unit
            // is active.
            _audioEngine.MainMixerNode.OutputVolume = _timePitchUnit.Bypass ? 1 : 1.2f;
        }

        private void DeneutralizeMainVolume()
        {
            UpdateMainVolume();
        }

        /// <summary>
        /// Stops the player and the engine, then discards the whole graph, so the next playback
        /// builds a new real-time engine instead of staying in manual rendering mode.
        /// </summary>
        public void DisableExportMode()
        {
            Log.Instance.Debug($"Entry: {GetType()}.{nameof(DisableExportMode)}");

            Stop();

            _audioEngine.Stop();

            EndExportNotKeepingExistingAudioEngine();
        }

        private void EndExportNotKeepingExistingAudioEngine()
        {
            DeinitializeAudio();
        }

        /// <summary>
        /// Ending that keeps the engine: it leaves manual rendering (failures are only logged),
        /// restores the user's Volume and restarts, throwing AudioException on a start error.
        /// </summary>
        private void EndExportKeepingExistingAudioEngine()
        {
            try
            {
                Log.Instance.Debug($"Calling {nameof(_audioEngine)}.{nameof(AVFoundation.AVAudioEngine.DisableManualRenderingMode)}");
                _audioEngine?.DisableManualRenderingMode();
                Log.Instance.Debug($"Called {nameof(_audioEngine)}.{nameof(AVFoundation.AVAudioEngine.DisableManualRenderingMode)}");
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            DeneutralizeMainVolume();

            Log.Instance.Debug($"Calling {nameof(_audioEngine)}.{nameof(AVFoundation.AVAudioEngine.StartAndReturnError)}");

            _audioEngine.StartAndReturnError(out var error);

            Log.Instance.Debug($"Called {nameof(_audioEngine)}.{nameof(AVFoundation.AVAudioEngine.StartAndReturnError)}");

            AudioError.Throw(error);
        }

        /// <summary>
        /// Output format of bus 0 of the end node, which is what the time-pitch unit hands to the
        /// mixer; throws AudioInitializationException before a build.
        /// </summary>
        public AVFoundation.AVAudioFormat GetOutputNodeFormat() 
        {
            return EndNode.GetBusOutputFormat(0);
        }

        public void Dispose()
        {
            // Removes the observer, detaches and disposes the nodes and the engine of a built graph.
            DeinitializeAudio();
            _audioFile.Dispose();
            _audioEngine?.Dispose();
            _timePitchUnit?.Dispose();
            _eqUnit?.Dispose();

            _observerAvAudioEngineConfigurationChangeNotification?.Dispose();
        }
    }

    internal static class AudioComponentGroupExtensions
    {
        /// <summary>
        /// A null range passes null for both the start and the end.
        /// </summary>
        public static void Play(this AudioComponentGroup @this, DoubleRange? timeRange)
        {
            @this.Play(timeRange?.Start, timeRange?.End);
        }
    }
}
