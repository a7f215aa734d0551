/*
 * Checks that the shared logger, once pointed at a new temp folder, formats each entry with its
 * level and calling class and method, raises LogWritten for it and appends the same line to one
 * .log file. Log.Instance is shared by every test in the process, so the handler is attached
 * before Initialize and detached in the finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Playable.Common.Logging;
using Xunit;

namespace Playable.Tests.Common
{
    public class LogTests
    {
        [Fact]
        public void Entries_name_their_caller_reach_LogWritten_and_the_log_file()
        {
            var folder = Path.Combine(Path.GetTempPath(), "log-test-" + Guid.NewGuid().ToString("N"));
            var written = new List<string>();
            // Only lines that mention this class are kept, so entries logged by other code at the
            // same time cannot upset the ordered Assert.Collection below.
            EventHandler<LogWrittenEventArgs> handler = (s, e) => { if (e.Value.Contains(nameof(LogTests))) written.Add(e.Value); };
            Log.Instance.LogWritten += handler;
            try
            {
                Log.Initialize(folder);
                Log.Instance.Information("Started");
                Log.Instance.Debug("Loader", "Transition");
                Log.Instance.Error(new InvalidOperationException("Boom"), "Attempt count 2");
                // The flush comes before the folder is read, because the file checks below expect
                // every line to be in the file by then.
                Log.Instance.CloseAndFlush();

                var caller = $"{nameof(LogTests)}.{nameof(Entries_name_their_caller_reach_LogWritten_and_the_log_file)}";
                // The error entry puts the exception's type and message on the line after its own
                // text.
                Assert.Collection(written,
                    line => Assert.Contains($"INFO {caller}: Started", line),
                    line => Assert.Contains($"DEBUG {caller}: [Loader] Transition", line),
                    line => Assert.Contains("Attempt count 2" + Environment.NewLine + "System.InvalidOperationException: Boom", line));
                var file = Assert.Single(Directory.GetFiles(folder, "*.log"));
                var fileText = File.ReadAllText(file);
                // Each line is matched together with a newline, so it must end where the raised
                // text ends.
                Assert.All(written, line => Assert.Contains(line + Environment.NewLine, fileText));
            }
            finally
            {
                Log.Instance.LogWritten -= handler;
                Directory.Delete(folder, true);
            }
        }
    }
}
