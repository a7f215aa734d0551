/*
 * Gives the application's version as a value and as display strings.
 */
using System;

namespace Playable.Common.Logging
{
    public interface IVersionProvider
    {
        Version Version { get; }
        string VersionString { get; }
        string VersionAndBuildString { get; }
    }
}
