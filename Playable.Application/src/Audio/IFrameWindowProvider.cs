/*
 * Splits a span of frames into a requested number of windows, cancellable, and reports channel
 * count, frame count and sample rate.
 */
using System.Threading;

namespace Playable.Application.Audio
{
    public interface IFrameWindowProvider
	{
		FrameWindowCollection GetFrameWindows(long startFrameIndex, long frameCount, int frameWindowCount, CancellationToken cancellationToken);
		int ChannelCount { get; }
        long FrameCount { get; }
		double SampleRate { get; }
	}
}
