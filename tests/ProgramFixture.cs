using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Foundation;
using Playable.Application;
using Playable.Application.Commands;
using Playable.Application.Settings;
using Playable.Common.DependencyInjection;

namespace Playable.Tests
{
    /// <summary>
    /// The program as it starts, once per test run: a new user on a new machine (home, settings and
    /// temp in a fresh folder, so the trial starts fresh), started as `dotnet run` starts it, through
    /// the stand-in host (MainClass, NSApplication.Main from Main.storyboard; see Host/ProgramHost).
    /// </summary>
    internal static class Program
    {
        /// <summary>A fresh folder for the run (the host makes the program's home inside it); test input goes in its Input folder.</summary>
        public static readonly string Home = Directory.CreateTempSubdirectory("playable-tests-").FullName;

        public static readonly string Input = Path.Combine(Home, "Input");

        /// <summary>When the test run began, before the program's first start.</summary>
        public static readonly DateTime StartedUtc = DateTime.UtcNow;

        private static readonly Lazy<IApplicationViewModel> _app = new Lazy<IApplicationViewModel>(Start);

        /// <summary>
        /// Before anything of the program runs: the user's folders, a closed local port for the
        /// update check at start-up (it fails fast and logs), and a main thread until
        /// NSApplication.Main takes over.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
            Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateDirectory(Path.Combine(Home, "tmp")).FullName);
            Environment.SetEnvironmentVariable("PLAYABLE_API_URL", ClosedPortUrl);
            Directory.CreateDirectory(Input);
            // A test runs on a pool thread and sleeps there while it waits for the program, and the
            // test host's socket loop holds another. On two cores that is all the workers the pool
            // lets run, so the program's timer ticks (the play position) waited until it added one,
            // up to a second. With more workers at hand they run on time.
            ThreadPool.GetMinThreads(out var workerThreads, out var completionPortThreads);
            ThreadPool.SetMinThreads(Math.Max(workerThreads, 8), completionPortThreads);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => { try { Directory.Delete(Home, true); } catch (IOException) { } };
            new Thread(MainQueue.Run) { IsBackground = true, Name = "Main" }.Start();
            SpinWait.SpinUntil(() => !MainQueue.IsMainThread);
        }

        public const string ClosedPortUrl = "http://127.0.0.1:9/";

        /// <summary>The application view model, started as the program starts it.</summary>
        public static IApplicationViewModel App => _app.Value;

        /// <summary>A service of the started program, from its container.</summary>
        public static T Resolve<T>() where T : class
        {
            _ = App;
            return DependencyContainer.Instance.Resolve<T>();
        }

        /// <summary>Runs the action on the main thread and waits for it, as menus and keys run commands.</summary>
        public static void OnMain(Action action) => MainQueue.Invoke(action);

        public static void Execute(ApplicationCommand command) => OnMain(command.Execute);

        private static IApplicationViewModel Start()
        {
            Host.ProgramHost.Start();
            // The update check at start-up runs in the background; the start ends when its failure is in the log.
            var logs = DependencyContainer.Instance.Resolve<IFolderPathProvider>().LogsAppFolder;
            TestInput.WaitUntil(() => Directory.GetFiles(logs, "*.log").Any(log => Read(log).Contains("HttpRequestException")),
                "the update check at start-up has failed", 10000);
            return DependencyContainer.Instance.Resolve<IApplicationViewModel>();
        }

        private static string Read(string path)
        {
            using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return reader.ReadToEnd();
        }
    }
}
