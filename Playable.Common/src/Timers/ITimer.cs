using System;

namespace Playable.Common.Timers
{
    /// <summary>
    /// A repeating timer: Elapsed is raised every interval between Start and Stop.
    /// </summary>
    public interface ITimer : IDisposable
    {
        event EventHandler Elapsed;
        void Start();
        void Stop();
    }
}
