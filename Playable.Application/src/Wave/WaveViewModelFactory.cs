/*
 * Returns a new, independent WaveViewModel on every call.
 */
using JetBrains.Annotations;

namespace Playable.Application.Wave {
    [UsedImplicitly]
    internal class WaveViewModelFactory : IWaveViewModelFactory {
        public IWaveViewModel GetWaveViewModel() {
            return new WaveViewModel();
        }
    }
}
