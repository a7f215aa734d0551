/*
 * Playback, looping, effects, capture and export contract for one audio file; position and
 * play-state changes, export start and completion, and loop restarts arrive through events. It is
 * disposable, so its owner releases it when finished with the file.
 */
using Playable.Application.Events;
using Playable.Common;
using Playable.Domain;
using Playable.Domain.Export;
using System;

namespace Playable.Application.Audio
{
	public interface IAudioSystem : IDisposable
	{
		event EventHandler<TimePositionChangedEventArgs> PlayPositionChanged;
        event EventHandler<PlayStateChangedEventArgs> PlayStateChanged;

        event EventHandler<EventArgs<ExportArguments>> ExportStarted;
		event EventHandler ExportComplete;

        event EventHandler LoopRestarting;
        event EventHandler LoopRestarted;

        bool IsLoaded { get; }
		double PlayPosition { get; set; }
        PlayState PlayState { get; }
        double TimeLength { get; }
        /// <summary>
        /// Nullable, so a null value means no loop range is set.
        /// </summary>
        DoubleRange? Loop { get; set; }
		/// <summary>
		/// The effect settings from here to Pan are write-only; callers must keep their own copy of
		/// the current values.
		/// </summary>
		bool EqIsActive { set; }
		EqBand[] EqBands { set; }
		double Tempo { set; }
		double Pitch { set; }
		double Gain { set; }
		double Volume { set; }
		double Pan { set; }
		IFrameWindowProvider FrameWindowProvider { get; }

		int ChannelCount { get; }

		void Play();
		void Pause();
		void Reset();
        void LoadFile();
        void InvalidateFile();
        void StartCapture(string outputFilePath);
        void EndCapture();
        /// <summary>
        /// Progress values arrive as floats through the supplied IProgress; a null time range is
        /// allowed by the signature.
        /// </summary>
        void StartExport(ExportArguments exportArguments, DoubleRange? timeRange, IProgress<float> progress);
        void CancelExport();
	}
}
