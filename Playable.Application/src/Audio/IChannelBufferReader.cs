/*
 * Returns the current samples as a jagged array of float values.
 */
namespace Playable.Application.Audio
{
    public interface IChannelBufferReader
    {
        float[][] GetSamples();
    }
}
