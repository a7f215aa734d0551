/*
 * Returns a wave view model; the call takes no arguments.
 */
namespace Playable.Application.Wave
{
    public interface IWaveViewModelFactory
    {
        IWaveViewModel GetWaveViewModel();
    }
}
