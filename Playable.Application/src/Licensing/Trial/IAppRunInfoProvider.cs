/*
 * Exposes the time of the app's first run as a non-nullable DateTime, unlike the nullable value a
 * single store returns.
 */
using System;

namespace Playable.Application.Licensing.Trial
{
    public interface IAppRunInfoProvider
    {
        DateTime FirstRunDateTime { get; }
    }
}
