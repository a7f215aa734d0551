/*
 * Opens the given URL string with the system's default handler through the shared workspace.
 */
using AppKit;
using Foundation;
using Playable.Application.Licensing;

namespace Playable.Mac.Services.Web
{
    class UrlLauncher : IUrlLauncher
    {
        public void Launch(string url)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
        }
    }
}
