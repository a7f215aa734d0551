using System.Runtime.CompilerServices;
using System.Threading;
using Foundation;
using Xunit;

// The program keeps one container, one message service and one main thread per process, as on macOS.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Playable.Tests
{
    internal static class MainThread
    {
        /// <summary>
        /// Runs the main queue on a thread of its own for the whole test run, as NSApplication.Main
        /// does in the program, so work posted to the main thread runs.
        /// </summary>
        [ModuleInitializer]
        internal static void Start()
        {
            new Thread(MainQueue.Run) { IsBackground = true, Name = "Main" }.Start();
            SpinWait.SpinUntil(() => !MainQueue.IsMainThread);
        }
    }
}
