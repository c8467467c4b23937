using System;
using System.Linq;

using SDiag = System.Diagnostics;

namespace IXVEVO.PdsmqOldManaged.Core.Logging
{
    /// <summary>
    /// Handles Logger output to the Console window.
    /// </summary>
    public sealed class ConsoleListener : AbstractLogListener
    {
        /// <summary>
        /// Controls whether the timestamp also includes the date 
        /// by which this is being controlled.
        /// </summary>
        public bool TimeOnly { get; set; }

        /// <summary>
        /// Default constructor; with no name, a unique value is created an assigned internally. 
        /// </summary>
        /// <param name="timeOnly">Determines whether only the time stamp or both the date and
        /// time are placed at the start of the console message.  If true, only time is
        /// included; by default both are.</param>
        /// <see cref="http://msdn.microsoft.com/en-us/library/zdtaw1bw.aspx"/>
        public ConsoleListener(bool timeOnly = false)
        {
            // The timestamp format is read on each message, so changing TimeOnly later affects
            // messages from then on.
            TimeOnly = timeOnly;
        }

        /// <summary>
        /// The listener that this instance describes may be identified by name for logging purposes and such.
        /// </summary>
        /// <param name="name">The name to call this listener to distinguish it from other instances. May not be blank nor duplicated.</param>
        /// <param name="timeOnly">Determines whether only the time stamp or both the date and
        /// time are placed at the start of the console message.  If true, only time is
        /// included; by default both are.</param>
        /// <see cref="http://msdn.microsoft.com/en-us/library/zdtaw1bw.aspx"/>
        public ConsoleListener(string name, bool timeOnly = false)
            : base(name)
        {
            // Same as the default constructor, but the name comes from the caller instead of being
            // generated.
            TimeOnly = timeOnly;
        }

        /// <summary>
        /// Flushes the console (no-op).
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Processes a log message to the console.
        /// </summary>
        /// <param name="severity">Severity level of the message to write.</param>
        /// <param name="threadId">Managed Thread.ThreadId value.</param>
        /// <param name="text">Message text to log.</param>
        /// <param name="className">Optional: Name of the class from which the log request came.</param>
        /// <param name="methodName">Optional: Name of the method making the log request.</param>
        /// <param name="srcFilePath">Name of the file from which the request came.</param>
        /// <param name="srcLineNo">Line number in that file.</param>
        /// <see cref="http://msdn.microsoft.com/en-us/library/system.console.aspx"/>
        public override void OnLogMessage(SeverityLevel severity, int threadId, string text,
            string className = null, string methodName = null,
            string srcFilePath = null, int srcLineNo = 0)
        {
            // Is the message's severity too verbose for the current threshold?
            if (severity > Logger.Verbosity) return;

            #region LOGMSG_FORMAT
            // Log Message Format: {date} {severity-level} {thread-id} {text}
            string logMsgDate;
            {
                //  E.G. "2014-10-10T09:55:01.663Z".
                DateTime d = DateTime.UtcNow;
                // Both formats use UTC; with TimeOnly the date and the 'Z' suffix are dropped,
                // e.g. "09:55:01.663".
                logMsgDate = d.ToString(TimeOnly ? "HH':'mm':'ss'.'fff" : "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            }
            // The source location is only prefixed when both a path and a nonzero line are given,
            // and the ": " separator is left out when the text is empty.
            if (!string.IsNullOrWhiteSpace(srcFilePath) && srcLineNo != 0)
            {
                // "MyProgram.cs(123): text"
                text = string.Format(string.IsNullOrWhiteSpace(text) ? "{0}({1})" : "{0}({1}): {2}", 
                                                                       srcFilePath, srcLineNo, text);
            }
            // Newlines are replaced with escape sequences in order to ensure single-line log entries...
            // ... but this could make it difficult when trying to read lengthy SOAP payloads etc.
            //     ... if formatted more cleanly within the log... URM-26804/EXEC-2727
            text = (text ?? string.Empty).Replace("\n", "\\n").Replace("\r", "\\r");

            // Output goes through Trace, so it appears only where trace listeners are attached,
            // not on the console directly.
            SDiag.Trace.WriteLine(
                string.Format("{0} {1,-8} {2,10} | {3}", logMsgDate, severity.ToString().ToUpperInvariant(), threadId, text));
            #endregion
        }
    }
}
