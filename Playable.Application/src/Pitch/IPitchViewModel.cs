/*
 * Exposes a readable and writable pitch value as a decimal.
 */
namespace Playable.Application.Pitch
{
    public interface IPitchViewModel
    {
        decimal Pitch { get; set; }
    }
}
