/*
 * Holds an array of wave view models and takes a horizontal pixel count through a set-only
 * property. It processes a file asynchronously with cancellation. Progress is reported through the
 * IsProcessingComplete flag and the IsLoadedOrCannotLoadChanged event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Audio;
using Playable.Application.Files;
using Playable.Common;

namespace Playable.Application.Waves
{
    public interface IWavesViewModel
    {
        Wave.IWaveViewModel[] WaveViewModels { get; }

        int HorizontalPixelCount { set; }

        bool IsProcessingComplete { get; }

        Task<FileProcessingResult> ProcessFileAsync(CancellationToken cancellationToken);

        event EventHandler IsLoadedOrCannotLoadChanged;
    }
}
