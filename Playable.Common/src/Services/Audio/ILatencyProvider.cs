namespace Playable.Services.Audio
{
    public interface ILatencyProvider
    {
        /// <summary>
        /// The output latency in seconds.
        /// </summary>
        double LatencySeconds { get; }
    }
}
