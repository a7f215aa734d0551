/*
 * Entry point: initializes AppKit first, then runs the application event loop.
 */
using AppKit;

namespace Playable.Mac
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();

            NSApplication.Main(args);
        }
    }

}
