/*
 * Supplies an enumerable sequence of first-run info stores rather than a single store.
 */
using System.Collections.Generic;

namespace Playable.Application.Licensing.Trial
{
    public interface IAppRunInfoStoreProvider
    {
        IEnumerable<IAppRunInfoStore> InfoStores { get; }
    }
}
