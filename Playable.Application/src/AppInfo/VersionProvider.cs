/*
 * Turns the bundle's short version and build strings into a parsed Version and display text,
 * computing each value on first use and caching it for the object's lifetime.
 */
using System;
using Playable.Application.Versioning;
using Playable.Common.Logging;

namespace Playable.Application.AppInfo
{
    public class VersionProvider : IVersionProvider

    {
        private readonly IBundleInfoProvider _bundleInfoProvider;

        public VersionProvider(IBundleInfoProvider bundleInfoProvider)
        {
            _bundleInfoProvider = bundleInfoProvider;
        }

        private string _versionAndBuildString;
        private string _versionNumber;
        private string _buildNumber;
        private Version _version;

        /// <summary>
        /// Version.Parse throws unless the text has two to four dot-separated numbers. Since
        /// nothing is cached then, every later access throws again.
        /// </summary>
        public Version Version => _version ?? (_version = Version.Parse(_bundleInfoProvider.BundleShortVersionString));

        private string BuildNumber => _buildNumber ?? (_buildNumber = _bundleInfoProvider.BundleVersion);

        public string VersionString => _versionNumber ?? (_versionNumber = Version.ToString());

        public string VersionAndBuildString => _versionAndBuildString ?? (_versionAndBuildString = VersionString + " (" + BuildNumber + ")");
    }
}
