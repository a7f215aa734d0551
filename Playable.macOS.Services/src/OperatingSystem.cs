/*
 * Reports whether the running macOS version supports theming, checked against 10.14.0.
 */
using Foundation;
using Playable.Application.Platform;

namespace Playable.macOS.Services
{
	public class OperatingSystem : IOperatingSystem
	{
		public bool SupportsTheming => NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(new NSOperatingSystemVersion(10, 14, 0));
	}
}
