/*
 * Exposes the build time, read from the entry assembly's file, and the major number of the current
 * version.
 */
using System;
using System.Reflection;
using Playable.Common.Logging;

namespace Playable.Application.AppInfo
{
    public class AppInfoProvider : IAppInfoProvider
    {
        private readonly IVersionProvider _versionProvider;

        public AppInfoProvider(IVersionProvider versionProvider)
        {
            _versionProvider = versionProvider;
        }

        private DateTime? _appDateTime;
        /// <summary>
        /// The first successful read is stored in the nullable field and reused. If reading the
        /// file throws, nothing is stored and the next access tries again.
        /// </summary>
        public DateTime BuildDateTime => _appDateTime ?? (_appDateTime = Assembly.GetEntryAssembly().GetLinkTimeUtc()) ?? default;

        public int MajorVersion => _versionProvider.Version.Major;
    }
}
