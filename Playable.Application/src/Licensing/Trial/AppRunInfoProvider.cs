using System;
using System.Linq;
using Playable.Application.Time;

namespace Playable.Application.Licensing.Trial;

public class AppRunInfoProvider : IAppRunInfoProvider
{
    private readonly IAppRunInfoStoreProvider _appRunInfoStoreProvider;
    private readonly IDateTimeProvider _dateTimeProvider;

    public AppRunInfoProvider(IAppRunInfoStoreProvider appRunInfoStoreProvider, IDateTimeProvider dateTimeProvider)
    {
        _appRunInfoStoreProvider = appRunInfoStoreProvider;
        _dateTimeProvider = dateTimeProvider;
    }

    /// <summary>
    /// The earliest date any store holds, or now when none holds one; it is written to every store
    /// that holds another value or none, so a deleted copy comes back.
    /// </summary>
    public DateTime FirstRunDateTime
    {
        get
        {
            var stores = _appRunInfoStoreProvider.InfoStores.ToArray();
            var storedDates = stores.Select(store => store.GetFirstRunDateTime()).ToArray();
            var firstRunDateTime = storedDates.Where(date => date.HasValue).Select(date => date.Value)
                .DefaultIfEmpty(_dateTimeProvider.UtcNow).Min();

            for (var i = 0; i < stores.Length; i++)
            {
                if (storedDates[i] != firstRunDateTime)
                {
                    stores[i].SetFirstRunDateTime(firstRunDateTime);
                }
            }

            return firstRunDateTime;
        }
    }
}
