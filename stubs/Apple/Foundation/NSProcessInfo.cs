// Stands in for Foundation's process information and file coordination. The stand-in host reports
// itself as macOS 14.0 (a system with dark mode); files are read in place.
using System;

namespace Foundation
{
    public partial struct NSOperatingSystemVersion
    {
        public NSOperatingSystemVersion(nint major, nint minor, nint patchVersion) { Major = major; Minor = minor; PatchVersion = patchVersion; }
        public nint Major;
        public nint Minor;
        public nint PatchVersion;
    }

    public partial class NSProcessInfo : NSObject
    {
        public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();
        public NSOperatingSystemVersion OperatingSystemVersion { get; } = new NSOperatingSystemVersion(14, 0, 0);

        public bool IsOperatingSystemAtLeastVersion(NSOperatingSystemVersion version)
        {
            var v = OperatingSystemVersion;
            return v.Major != version.Major ? v.Major > version.Major : v.Minor != version.Minor ? v.Minor > version.Minor : v.PatchVersion >= version.PatchVersion;
        }
    }

    [Flags] public enum NSFileCoordinatorReadingOptions : ulong { WithoutChanges = 1 }

    public partial class NSFileCoordinator : NSObject
    {
        public void CoordinateRead(NSUrl itemUrl, NSFileCoordinatorReadingOptions options, out NSError error, Action<NSUrl> worker) { error = null; worker(itemUrl); }
    }
}
