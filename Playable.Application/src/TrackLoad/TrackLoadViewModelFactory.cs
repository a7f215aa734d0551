/*
 * Builds a TrackLoadViewModel for a given track and hands it the file loader factory this factory
 * received. Every load view model it creates therefore shares that one loader factory.
 */
using Playable.Application.Files;
using Playable.Application.Track;

namespace Playable.Application.TrackLoad
{
    internal class TrackLoadViewModelFactory : ITrackLoadViewModelFactory
    {
        private readonly IFileLoaderFactory _fileLoaderFactory;

        public TrackLoadViewModelFactory(IFileLoaderFactory fileLoaderFactory)
        {
            _fileLoaderFactory = fileLoaderFactory;
        }

        public ITrackLoadViewModel NewTrackLoadViewModel(ITrackViewModel trackViewModel)
        {
            return new TrackLoadViewModel(trackViewModel, _fileLoaderFactory);
        }
    }
}
