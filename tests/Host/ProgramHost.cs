using System;
using System.Reflection;
using System.Threading;
using AppKit;
using Foundation;
using Playable.Mac;
using Xunit;

namespace Playable.Tests.Host
{
    /// <summary>
    /// Starts the program once per test process as `dotnet run --project Playable.Mac` does
    /// (MainClass.Main, so NSApplication.Init and NSApplication.Main), on a thread of its own that
    /// becomes the main thread, for the fresh user that Program (ProgramFixture.cs) sets up.
    /// </summary>
    internal static class ProgramHost
    {
        private static bool _started;

        /// <summary>Starts the program with these arguments; when it already runs, opens them as Finder would.</summary>
        public static void Start(params string[] args)
        {
            var app = NSApplication.SharedApplication;
            lock (typeof(ProgramHost))
            {
                if (!_started)
                {
                    _started = true;
                    var program = typeof(AppDelegate).Assembly;
                    // The expiry check reads the build date of the entry assembly.
                    Assembly.SetEntryAssembly(program);
                    new Thread(() => program.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true, Name = "Main" }.Start();
                }
                else if (args.Length > 0)
                {
                    MainQueue.Invoke(() => app.Delegate.OpenFiles(app, args));
                }
            }
            Assert.True(app.WaitUntilLaunched(TimeSpan.FromSeconds(60)), "The program did not launch.");
        }
    }
}
