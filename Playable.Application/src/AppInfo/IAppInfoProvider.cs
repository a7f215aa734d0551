/*
 * Reports the application's build date and time and its major version number.
 */
using System;

namespace Playable.Application.AppInfo
{
    public interface IAppInfoProvider
    {
        DateTime BuildDateTime { get; }
        int MajorVersion { get; }
    }
}
