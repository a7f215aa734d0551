/*
 * Creates a new sample aggregate provider for each frame window provider, so no two share a cache.
 */
namespace Playable.Application.Audio
{
    internal class SampleAggregateProviderFactory : ISampleAggregateProviderFactory
    {
        public ISampleAggregateProvider NewSampleAggregateProvider(IFrameWindowProvider frameWindowProvider)
        {
            return new SampleAggregateProvider(frameWindowProvider);
        }
    }
}
