/*
 * Each entry is formatted as local time, level and "Type.Method: message" taken from the stack,
 * written to the current file writer under a lock, then raised as LogWritten. Initialize picks the
 * file from the local date when it runs, so a process that runs past midnight keeps writing to the
 * earlier day's file. Before Initialize and after CloseAndFlush, entries reach only the event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Playable.Common.Logging
{
    /// <summary>
    /// The application log. Each entry names the calling method. Entries go to LogWritten and,
    /// after Initialize, to a file per day in the log folder.
    /// </summary>
    public class Log
    {
        public static Log Instance { get; } = new Log();

        private readonly object _lock = new object();
        private StreamWriter _writer;

        public event EventHandler<LogWrittenEventArgs> LogWritten;

        public static void Initialize(string logFolderPath)
        {
            Directory.CreateDirectory(logFolderPath);
            var filePath = Path.Combine(logFolderPath, $"{DateTime.Now:yyyy-MM-dd}.log");
            // FileShare.ReadWrite lets other processes open the file while it is being written;
            // AutoFlush puts each line on disk at once.
            var writer = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };

            lock (Instance._lock)
            {
                // Calling Initialize again closes the earlier file rather than leaving it open.
                Instance._writer?.Dispose();
                Instance._writer = writer;
            }
        }

        /// <summary>
        /// "Type.Method: obj" for the method stackTraceOffset frames above the caller of
        /// GetMessage; without obj, just "Type.Method".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMessage(object obj = null, int stackTraceOffset = 0, bool omitNamespaceInformation = false)
        {
            // Frame 0 is GetMessage and frame 1 its caller; the instance methods pass 1, so frame
            // 2 is the method that called Debug or Error. NoInlining on these methods keeps the
            // frames from being merged.
            var method = new StackFrame(stackTraceOffset + 1).GetMethod();
            var type = method?.DeclaringType;
            // Past the top of the stack the method is null and the caller text is just ".".
            var caller = $"{(omitNamespaceInformation ? type?.Name : type?.FullName)}.{method?.Name}";

            return obj == null ? caller : $"{caller}: {obj}";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug() => Write("DEBUG", GetMessage(stackTraceOffset: 1, omitNamespaceInformation: true));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(object message) => Write("DEBUG", GetMessage(message, 1, true));

        /// <summary>
        /// For entries of a named part, such as one state machine among several.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(string name, string message) => Write("DEBUG", GetMessage($"[{name}] {message}", 1, true));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Information(object message) => Write("INFO", GetMessage(message, 1, true));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warning(object message) => Write("WARNING", GetMessage(message, 1, true));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(object message) => Write("ERROR", GetMessage(message, 1, true));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(Exception exception, string message) =>
            Write("ERROR", GetMessage(message + Environment.NewLine + exception, 1, true));

        public void CloseAndFlush()
        {
            lock (_lock)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }

        private void Write(string level, string message)
        {
            // The timestamp is taken before waiting for the lock.
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}";

            lock (_lock)
            {
                _writer?.WriteLine(line);
            }

            // Raised after the lock is released, so a slow handler does not hold up other threads
            // writing to the file.
            LogWritten?.Invoke(this, new LogWrittenEventArgs(line));
        }
    }
}
