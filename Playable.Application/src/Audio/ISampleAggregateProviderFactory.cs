/*
 * Creates a sample aggregate provider built over the given frame window provider.
 */
namespace Playable.Application.Audio
{
    public interface ISampleAggregateProviderFactory
    {
        ISampleAggregateProvider NewSampleAggregateProvider(IFrameWindowProvider frameWindowProvider);
    }
}
