/*
 * The tests drive the shared app from the test thread. Commands go through Program.Execute and
 * AppKit work through Program.OnMain. Modal dialogs are answered by queuing action names in
 * HeadlessAnswers before the command that opens them, and HeadlessAnswers.Questions lists what was
 * asked. Waits poll with WaitUntil rather than sleeping a fixed time. The update tests start an
 * UpdateServer on a free loopback port with its own releases file, point PLAYABLE_API_URL at it,
 * rerun start-up and collect UpdateAvailable events and ERROR log lines, then set the variable
 * back to Program.ClosedPortUrl.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AppKit;
using Playable.Application;
using Playable.Application.ApplicationUpdates;
using Playable.Application.Events;
using Playable.Application.Settings;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Mac.Views.Export.RecordSession;
using Playable.Mac.Views.RecordSession;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.ApplicationTests
{
    /// <summary>
    /// The export and record session commands through the program's dialogs and overlays (answered
    /// as a person would), and the update check at start-up against the update server stand-in.
    /// </summary>
    public class ExportAndUpdateTests
    {
        /// <summary>
        /// Every test reads the same Program.App, so state such as the open project carries over
        /// from test to test; the assembly runs tests one at a time.
        /// </summary>
        private readonly IApplicationViewModel _app = Program.App;

        /// <summary>
        /// This is the name the export dialog is expected to propose: for /in/beat.wav it is
        /// /in/beat export.wav, in the track's folder.
        /// </summary>
        private static string ExportPathOf(string trackPath) =>
            Path.Combine(Path.GetDirectoryName(trackPath), Path.GetFileNameWithoutExtension(trackPath) + " export.wav");

        /// <summary>Runs the export command, answers its dialog with OK and reads the file once it holds that many frames.</summary>
        private float[][] ExportAndRead(string exportPath, int frameCount)
        {
            // Counts the questions asked so far, so the progress-dialog check below only looks at
            // questions this export raised.
            var asked = HeadlessAnswers.Questions.Length;
            // The answer is queued before the command runs, because the dialog asks while the
            // command runs.
            HeadlessAnswers.Enqueue("OkButtonAction:");
            Program.Execute(_app.ExportCommand);

            // The file may still be partly written, so a read that throws or comes up short counts
            // as not yet done; for example, 2 s at 8 kHz needs 16000 frames.
            float[][] written = null;
            WaitUntil(() =>
            {
                try { written = ReadWav(exportPath); return written[0].Length == frameCount; }
                catch (Exception) { return false; }
            }, $"{Path.GetFileName(exportPath)} is written");
            // The progress dialog has come and gone.
            WaitUntil(() => HeadlessAnswers.Questions.Skip(asked).Any(q => q.Contains(nameof(Playable.Mac.Views.Export.ExportingAudioViewController)))
                && NSApplication.SharedApplication.MainWindow?.IsKeyWindow == true, "the export has ended");
            // Returns the channels as read in the last successful poll, one array per channel.
            return written;
        }

        [Fact]
        public void ExportCommand_WritesTheTrackOrTheSelectionToTheFileTheDialogProposes()
        {
            // A 2 s track at 8 kHz has 16000 frames per channel.
            var track = OpenWav(2);
            var exportPath = ExportPathOf(track.FilePath);

            var whole = ExportAndRead(exportPath, 16000);
            // A selection of 0.5–1 s covers frames 4000 to 7999, which is 4000 frames.
            Program.OnMain(() => track.TimeSelection = new DoubleRange(0.5, 1));
            // The first export file now exists, so the dialog is expected to propose the " export
            // 2.wav" name.
            var selection = ExportAndRead(exportPath.Replace(" export.wav", " export 2.wav"), 4000);

            // Each exported frame must equal the generated input frame at the same index, so both
            // channels are checked sample by sample.
            Assert.All(Enumerable.Range(0, 16000), i => Assert.Equal(Frame(i), (whole[0][i], whole[1][i])));
            // The selection's frame i is the input's frame 4000 + i.
            Assert.All(Enumerable.Range(0, 4000), i => Assert.Equal(Frame(4000 + i), (selection[0][i], selection[1][i])));
        }

        [Fact]
        public void ExportCommand_CancelledInTheDialog_WritesNothing()
        {
            var track = OpenWav(1);
            // Only questions after this point are checked, since earlier tests leave theirs in the
            // list.
            var asked = HeadlessAnswers.Questions.Length;

            HeadlessAnswers.Enqueue("CancelButtonAction:");
            Program.Execute(_app.ExportCommand);
            // The dialog's answer runs on the main queue after the command.
            Program.OnMain(() => { });

            // The export dialog was asked, but the progress dialog never was, so nothing started.
            Assert.Contains(HeadlessAnswers.Questions.Skip(asked), q => q.Contains(nameof(Playable.Mac.Views.Export.ExportAudioViewController)));
            Assert.DoesNotContain(HeadlessAnswers.Questions.Skip(asked), q => q.Contains(nameof(Playable.Mac.Views.Export.ExportingAudioViewController)));
            // The default name is checked because cancelling must not create it.
            Assert.False(File.Exists(ExportPathOf(track.FilePath)));
        }

        /// <summary>Whether the main window shows the view of a controller of that class.</summary>
        private static bool Shows<TViewController>() where TViewController : NSViewController
        {
            var shown = false;
            // AppKit makes a view controller the next responder of its view, so a view whose next
            // responder is a TViewController is that controller's view. The search runs on the
            // main thread because it touches AppKit.
            Program.OnMain(() => shown = Find<NSView>(NSApplication.SharedApplication.MainWindow.ContentView, view => view.NextResponder is TViewController) != null);
            return shown;
        }

        /// <summary>Chooses File ▸ Record Session, answers its intro and format dialogs with OK and waits for the waiting overlay.</summary>
        private static void StartRecordSession()
        {
            // The intro dialog only appears when SkipRecordSessionIntro is false; queuing its OK
            // anyway would leave a stray answer for a later dialog.
            if (!Program.Resolve<IUserSettingsProvider>().Settings.SkipRecordSessionIntro) HeadlessAnswers.Enqueue("OkButtonAction:");
            // Answers are used in order: the intro's OK, if queued, then the format dialog's OK.
            HeadlessAnswers.Enqueue("okButtonAction:");
            Choose("File", "Record Session");
            // Seeing the waiting overlay means both dialogs were answered and the session is
            // waiting for playback.
            WaitUntil(Shows<AwaitingCaptureOverlayViewController>, "the overlay waiting for playback shows");
        }

        /// <summary>The capture files the program has open (deleted or not).</summary>
        private static string[] OpenCaptureFiles() => Directory.GetFiles("/proc/self/fd")
            .Select(fd => { try { return new FileInfo(fd).LinkTarget; } catch (IOException) { return null; } })
            .Where(target => target?.Contains("PlayableCapture_") == true).ToArray();

        [Fact]
        public void RecordSession_LoadingAnotherTrackWhileWaitingForPlayback_ClosesTheWaitingOverlay()
        {
            OpenWav(1);
            StartRecordSession();

            // Opening another track while the session waits must close the waiting overlay.
            OpenWav(1);

            WaitUntil(() => !Shows<AwaitingCaptureOverlayViewController>(), "the waiting overlay has closed");
        }

        [Fact]
        public void RecordSession_CancelledWhileCapturing_EndsTheCapture()
        {
            // The 2 s track keeps playing long enough for the cancel to land while capturing.
            OpenWav(2);
            StartRecordSession();
            // Playback starts the capture, which opens a capture file.
            Program.Execute(_app.PlayCommand);
            WaitUntil(Shows<CapturingOverlayViewController>, "the capturing overlay shows");
            Assert.NotEmpty(OpenCaptureFiles());

            // Finds the cancel button by its action name and requires a window, so a button that
            // is not in a window is not the one clicked.
            Program.OnMain(() => Find<NSButton>(NSApplication.SharedApplication.MainWindow.ContentView,
                button => button.Action?.Name == "cancelButtonAction:" && button.Window != null).PerformClick(null));
            Program.Execute(_app.PauseCommand);

            WaitUntil(() => !Shows<CapturingOverlayViewController>(), "the capturing overlay has closed");
            // No file descriptor of the process still points at a capture file, deleted or not, so
            // the capture file was closed.
            Assert.Empty(OpenCaptureFiles());
        }

        /// <summary>
        /// Runs the start-up steps again with the web API at the given address, and gives the versions
        /// reported as available and the errors logged within the wait.
        /// </summary>
        private (Version[] Available, string[] Errors) StartUpWithApiAt(string url, Func<string[], bool> until)
        {
            // Concurrent queues are used because the events may be raised off the test thread.
            var available = new ConcurrentQueue<Version>();
            var errors = new ConcurrentQueue<string>();
            var service = Program.Resolve<IApplicationUpdateAvailabilityService>();
            EventHandler<EventArgs<Version>> onAvailable = (s, e) => available.Enqueue(e.Value);
            // Only log lines containing ERROR are kept.
            EventHandler<LogWrittenEventArgs> onLog = (s, e) => { if (e.Value.Contains("ERROR")) errors.Enqueue(e.Value); };
            service.UpdateAvailable += onAvailable;
            Log.Instance.LogWritten += onLog;
            // Set before start-up, so the update check that start-up begins reads this address.
            Environment.SetEnvironmentVariable("PLAYABLE_API_URL", url);
            try
            {
                Program.OnMain(_app.PerformStartup);
                // The loop ends when `until` accepts the errors so far, when any version is
                // reported, or after 1.5 s. A test that expects nothing therefore waits the full
                // 1.5 s.
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                while (!until(errors.ToArray()) && available.IsEmpty && stopwatch.ElapsedMilliseconds < 1500) Thread.Sleep(10);
            }
            finally
            {
                // The finally block restores the closed-port address and unhooks both handlers
                // even if start-up throws. Later start-ups then reach no server, and later tests'
                // events are not collected here.
                Environment.SetEnvironmentVariable("PLAYABLE_API_URL", Program.ClosedPortUrl);
                service.UpdateAvailable -= onAvailable;
                Log.Instance.LogWritten -= onLog;
            }
            return (available.ToArray(), errors.ToArray());
        }

        private static UpdateServer.UpdateServer StartServer(string releases, out string url)
        {
            // Each test gets its own releases file, so servers never share a list.
            var releasesPath = Path.Combine(Program.Input, $"{Guid.NewGuid():N} releases.txt");
            File.WriteAllText(releasesPath, releases);
            // Port 0 makes the OS pick a free port. The listener is stopped before the server
            // binds the same port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            // The URL ends in a slash, as an HttpListener prefix must.
            var server = new UpdateServer.UpdateServer(releasesPath, url);
            server.Start();
            return server;
        }

        [Fact]
        public void UpdateCheck_WithANewerVersion_ShowsTheUpdate()
        {
            // The expected result implies the program is at 1.0.0. The server then answers 1.1.0,
            // the newest of major 1, and 2.0.0 is never offered because it belongs to another
            // major.
            using var server = StartServer("1.0.0\n1.1.0\n2.0.0\n", out var url);

            // With `until` always false, the wait ends on the first reported version or after 1.5
            // s.
            var (available, errors) = StartUpWithApiAt(url, _ => false);

            Assert.Equal(new[] { new Version(1, 1, 0) }, available);
            Assert.Empty(errors);
            // The overlay appears on the main thread after the event, so it is polled for.
            WaitUntil(() =>
            {
                var shown = false;
                Program.OnMain(() => shown = Shows(NSApplication.SharedApplication.MainWindow.ContentView, "Playable 1.1.0 is available"));
                return shown;
            }, "the update overlay shows in the main window");
        }

        /// <summary>
        /// A hidden view hides its whole subtree, so the search stops there. Otherwise it looks for
        /// an NSTextField whose text matches exactly, anywhere below the view.
        /// </summary>
        private static bool Shows(NSView view, string text) =>
            !view.Hidden && (view is NSTextField field && field.StringValue == text || view.Subviews.Any(subview => Shows(subview, text)));

        [Fact]
        public void UpdateCheck_WithTheSameVersion_ShowsNothing()
        {
            // The newest of major 1 here is 1.0.0, the program's own version, so no update is
            // reported.
            using var server = StartServer("0.9.0\n1.0.0\n2.0.0\n", out var url);

            var (available, errors) = StartUpWithApiAt(url, _ => false);

            Assert.Empty(available);
            // The logged errors form the failure message, so a failing run shows them.
            Assert.True(errors.Length == 0, string.Join(Environment.NewLine, errors));
        }

        [Fact]
        public void UpdateCheck_WithNoServer_LogsTheFailureAndStartUpGoesOn()
        {
            // Any logged error ends the wait at once, instead of after 1.5 s.
            var (available, errors) = StartUpWithApiAt(Program.ClosedPortUrl, logged => logged.Any());

            Assert.Empty(available);
            Assert.Contains(errors, e => e.Contains("HttpRequestException"));
            // A failed update check must leave the app unlocked and able to add tracks.
            Assert.False(_app.IsLocked);
            Assert.True(_app.AddTracksCommand.CanExecute);
        }
    }
}
