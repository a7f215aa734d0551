/*
 * Lower-level audio engine contract for one file: it also provides frame windows, lets tempo and
 * pitch be read as well as written, and has no play-state member, playing instead from an explicit
 * position until Stop, with the current position fetched through GetPlayPosition. Capture and
 * export are also handled here.
 */
using Playable.Common;
using Playable.Domain;
using Playable.Domain.Export;
using System;

namespace Playable.Application.Audio
{
	public interface IPlatformAudioSystem : IFrameWindowProvider, IDisposable
	{
        bool IsFileLoaded { get; }
        double TimeLength { get; }
		bool EqIsActive { set; }
		EqBand[] EqBands { set; }
		double Tempo { get; set; }
		double Pitch { get; set; }
		double Gain { set; }
		double Volume { set; }
		double Pan { set; }
        void LoadFile();
        void InvalidateFile();
        void PlayAudioFromPosition(double playPosition);
        double GetPlayPosition();
        void Stop();
        void StartCapture(string outputFilePath);
        void EndCapture();
        void Export(ExportArguments exportArguments, DoubleRange? timeRange, IProgress<float> progress);
        void CancelExport();
	}
}
