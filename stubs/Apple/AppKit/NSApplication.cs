// Stands in for starting an AppKit application (NSApplicationMain), headless: Main reads Info.plist
// and the main storyboard, makes the application's delegate and the initial window controller,
// shows its window (key and main), hands file arguments to the delegate's OpenFiles as Finder
// would (before launching ends, as for documents that launch an application), sends
// DidFinishLaunching and DidBecomeActive, then runs the main queue on the calling thread until
// Terminate. SIGINT (Ctrl-C) and SIGTERM call Terminate.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public partial class NSApplication
    {
        public static readonly NSString DidFinishLaunchingNotification = new NSString("NSApplicationDidFinishLaunchingNotification");
        public static readonly NSString DidBecomeActiveNotification = new NSString("NSApplicationDidBecomeActiveNotification");
        readonly ManualResetEventSlim _launched = new ManualResetEventSlim();

        /// <summary>Makes the calling thread the main thread and points the project's native imports at the stand-in's library.</summary>
        public static void Init()
        {
            MainQueue.MakeCurrentThreadMain();
            NativeStubLibrary.Install();
        }

        /// <summary>True once Main has launched the application (or ended it during the launch); Main then runs the main queue.</summary>
        public bool IsLaunched => _launched.IsSet;

        /// <summary>Waits until Main has launched the application (see IsLaunched); false when the time ran out first.</summary>
        public bool WaitUntilLaunched(TimeSpan timeout) => _launched.Wait(timeout);

        public static void Main(string[] args)
        {
            var app = SharedApplication;
            MainQueue.MakeCurrentThreadMain();
            app.Running = true;
            void Terminate(PosixSignalContext context) { context.Cancel = true; MainQueue.Post(() => app.Terminate(app)); }
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, Terminate))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, Terminate))
            {
                try
                {
                    var storyboard = NSStoryboard.FromName(NSBundle.MainBundle.ObjectForInfoDictionary("NSMainStoryboardFile")?.ToString() ?? "Main", null);
                    storyboard.InstantiateApplicationScene();
                    var files = args.Where(a => !a.StartsWith("-")).Select(Path.GetFullPath).ToArray();
                    var steps = new Action[]
                    {
                        () => (storyboard.InstantiateInitialController() as NSWindowController)?.ShowWindow(app),
                        () => { if (files.Length > 0) app.Delegate?.OpenFiles(app, files); },
                        () => app.Delegate?.DidFinishLaunching(new NSNotification(DidFinishLaunchingNotification, app)),
                        () => app.Delegate?.DidBecomeActive(new NSNotification(DidBecomeActiveNotification, app)),
                    };
                    foreach (var step in steps.TakeWhile(_ => app.Running)) step();
                }
                finally { app._launched.Set(); }
                if (app.Running) MainQueue.Run();
            }
        }
    }
}
