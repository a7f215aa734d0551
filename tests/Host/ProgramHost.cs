using System;
using System.IO;
using System.Reflection;
using System.Threading;
using AppKit;
using Foundation;
using Playable.Mac;
using Xunit;

namespace Playable.Tests.Host
{
    /// <summary>
    /// Starts the program once per test process as `dotnet run --project 004_PlayableMac` does
    /// (MainClass.Main, so NSApplication.Init and NSApplication.Main), on a thread of its own that
    /// becomes the main thread, with HOME, XDG_CONFIG_HOME and TMPDIR in a fresh folder.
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
                    var home = Directory.CreateTempSubdirectory("playable-host-").FullName;
                    Environment.SetEnvironmentVariable("HOME", home);
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
                    Environment.SetEnvironmentVariable("TMPDIR", home);
                    new Thread(() => program.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true, Name = "Main" }.Start();
                }
                else if (args.Length > 0)
                {
                    MainQueue.Invoke(() => app.Delegate.OpenFiles(app, args));
                }
            }
            Assert.True(app.WaitUntilLaunched(TimeSpan.FromSeconds(60)), "The program did not launch.");
        }

        /// <summary>A mono 16-bit WAV of a 440 Hz tone.</summary>
        public static string WriteWav(string name, double seconds)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("playable-host-wav-").FullName, name);
            const int rate = 8000;
            var frames = (int)(rate * seconds);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF"u8); writer.Write(36 + frames * 2); writer.Write("WAVEfmt "u8);
                writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2); writer.Write((short)2); writer.Write((short)16);
                writer.Write("data"u8); writer.Write(frames * 2);
                for (var i = 0; i < frames; i++) writer.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            }
            return path;
        }
    }
}
