// Stands in for the main dispatch queue and the main thread of a Cocoa process: a queue of actions
// that the thread running Run (NSApplication.Main) works through.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Foundation
{
    public static class MainQueue
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static volatile Thread _mainThread;
        static volatile bool _stopRequested;

        /// <summary>
        /// True on the main thread (see MakeCurrentThreadMain and Run). While there is none, as in
        /// tests, every thread counts as the main thread, so work runs where it is asked for.
        /// </summary>
        public static bool IsMainThread => _mainThread == null || _mainThread == Thread.CurrentThread;

        /// <summary>Runs the action on the main thread and returns when it has run; its exception is rethrown here.</summary>
        public static void Invoke(Action action)
        {
            if (IsMainThread) { action(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>Queues the action for the main thread.</summary>
        public static void Post(Action action) => Queue.Add(action);

        /// <summary>Makes the calling thread the main thread: from now on other threads' Invoke waits for it to run the queue.</summary>
        public static void MakeCurrentThreadMain() => _mainThread = Thread.CurrentThread;

        /// <summary>
        /// Makes the calling thread the main thread and runs the queue until Stop is called, or
        /// until another thread becomes the main thread (NSApplication.Main taking over).
        /// </summary>
        public static void Run()
        {
            var thread = Thread.CurrentThread;
            _mainThread = thread;
            _stopRequested = false;
            try
            {
                while (!_stopRequested && _mainThread == thread)
                {
                    if (Queue.TryTake(out var action, 50)) action();
                }
            }
            finally { if (_mainThread == thread) _mainThread = null; }
        }

        /// <summary>Ends Run after the action that is running.</summary>
        public static void Stop() { _stopRequested = true; Queue.Add(() => { }); }
    }
}
