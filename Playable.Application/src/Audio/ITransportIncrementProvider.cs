/*
 * Returns the next pixel-change amount for transport movement, given a multiplier.
 */
namespace Playable.Application.Audio
{
    public interface ITransportIncrementProvider
    {
        double GetNextPixelChange(double multiplier);
    }
}
