using System;

namespace Playable.Common.Logging
{
    public class LogWrittenEventArgs : EventArgs
    {
        public LogWrittenEventArgs(string value)
        {
            Value = value;
        }

        /// <summary>
        /// The line as written to the log file.
        /// </summary>
        public string Value { get; }
    }
}
