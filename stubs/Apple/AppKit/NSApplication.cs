// Stands in for starting an AppKit application (NSApplicationMain). Minimal for now: the host's
// start-up (Info.plist, main storyboard, delegate, first window, launch notifications) is to be
// written here; Main only runs the main queue until Terminate.
using Foundation;

namespace AppKit
{
    public partial class NSApplication
    {
        public static void Init() => MainQueue.MakeCurrentThreadMain();

        public static void Main(string[] args)
        {
            SharedApplication.Running = true;
            MainQueue.Run();
        }
    }
}
