using System;
using System.Linq;
using System.IO;
using System.Threading;

using SDiag = System.Diagnostics;

namespace IXVEVO.PdsmqOldManaged.Core.Logging
{
    /// <summary>
    /// Log listener that writes to files.
    /// Multiple files can be written to...
    /// ... all log messages go to a "master" file. MasterLogFile = %TEMP%/IXVEVO/PDSMQ/Pdsmq.Log.txt
    /// ... log messages with severity == Error also go to Pdsmq.Error.txt
    /// ... log messages with severity == Data (message payload) 
    ///         also go to Pdsmq.Data.txt
    /// </summary>
    public class FileListener : AbstractLogListener
    {
        /// <summary>
        /// Name of the logging file that receives ERROR events: "Pdsmq.Error.txt".
        /// </summary>
        private const string ErrorFileName = "Pdsmq.Error.txt";

        /// <summary>
        /// Name of the logging file that receives DATA events: "Pdsmq.Data.txt".
        /// </summary>
        private const string DataFileName = "Pdsmq.Data.txt";

        /// <summary>
        /// Name of the logging file that receives TRACE, DEBUG, and WARN events: "Pdsmq.Log.txt".
        /// </summary>
        private const string LogFileName = "Pdsmq.Log.txt";

        /// <summary>
        /// Log file subfolder below the temp folder: "IXVEVO\\PDSMQ".
        /// </summary>
        private const string LogSubfolder = @"IXVEVO\PDSMQ";

        /// <summary>
        /// Log file directory: "%TEMP%\\IXVEVO\\PDSMQ"
        /// Rooted full filepaths are preferable to relative pathnames.
        /// </summary>
        private static readonly string LogFolder = Path.Combine(Path.GetTempPath(), LogSubfolder);   // Typ. "%TEMP%".

        /// <summary>
        /// Timeout Waiting for LogGate Mutex (msec. 1.0 sec).
        /// </summary>
        private const int LogTimeoutMsec = 1000;

        /// <summary>
        /// Name of the MASTER log file as being used by the current 
        /// FileListener instance to which all events to all files are written.
        /// </summary>
        private static string _masterLogFile;

        /// <summary>
        /// One-instance-of-this-assembly-only mutual exclusivity control: each listener holds its
        /// own handle to the one named mutex.
        /// </summary>
        private Mutex _mutex = new Mutex(initiallyOwned: false, name: @"Global\PdsmqLoggingMutex");

        /// <summary>
        /// Constructor; provided a name in case we have multiple listeners configured
        /// (not yet tested), in the event that we'd like to shut one down without
        /// losing output from the others.
        /// </summary>
        /// <param name="name">Required string identifier for this listener.</param>
        public FileListener(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~FileListener()
        {
            // Only this instance's handle is closed; the other listeners keep theirs.
            if (_mutex != null)
            {
                _mutex.Dispose(); _mutex = null;  // (Added 1/27/2016.)
            }
        }

        /// <summary>
        /// Handles logging a message by writing directly to the file(s)...
        /// Note that we lock when writing to these files because we'd otherwise
        /// run into conflicts when attempting to hit the same file from multiple
        /// threads.
        /// </summary>
        /// <param name="severity">Severity level of the message to log.</param>
        /// <param name="threadId">Id of the thread calling into this log request.</param>
        /// <param name="text">Contents of the message.</param>
        /// <param name="className">Optional: Name of the class from which the request came.</param>
        /// <param name="methodName">Optional: Name of the method in which the logging call was made.</param>
        /// <param name="srcFilePath">Optional: Full drive address of the file containing the logging call.</param>
        /// <param name="srcLineNo">Optional: Line number of the logging call.</param>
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
                // "2014-10-10T09:55:01.663Z"
                DateTime d = DateTime.UtcNow;
                // The file timestamp is always full UTC date and time, whatever format the console
                // listener uses.
                logMsgDate = d.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            }

            // Stays empty unless both the path and a nonzero line number are given, so it adds
            // nothing to the line.
            string srcLocation = string.Empty;
            if (!string.IsNullOrWhiteSpace(srcFilePath) && srcLineNo != 0)
            {
                // "MyProgram.cs(123)"
                srcLocation = string.Format("{0}({1})", srcFilePath, srcLineNo);
            }
            // Unlike the console format there is no separator between the location and the text,
            // and no space between the padded severity and the thread id.
            string logMsg = string.Format("{0} {1,-8}{2,10} | {3}{4}",
                logMsgDate, severity.ToString().ToUpperInvariant(), threadId, srcLocation, text);
            //  E.G. 2014-10-10T09:55:01.663Z ERROR    10768 | Hello
            #endregion

            this.Write(severity, logMsg);
        }

        /// <summary>
        /// Retrieves the full path to the indicated log file based on the severity level.
        /// </summary>
        /// <param name="severity">Which level of messages are being logged?</param>
        /// <returns>The filepath to a logfile for the given severity.</returns>
        private string GetLogFile(SeverityLevel severity)
        {
            #region SELECT_LOG_FILE
            // Figure out where to log this message. Exceptions are always logged to our Error log file..
            string logFilename;
            // Each severity maps to exactly one file; any other severity throws, which the Logger
            // catches for each listener.
            switch (severity)
            {
                case SeverityLevel.Data:    // Log to the very-verbose data log file as data payload should only ever be emitted at the Data level.
                    logFilename = DataFileName;
                    break;

                case SeverityLevel.Error:   // An error should also appear in our Error Log (available as configured).
                    logFilename = ErrorFileName;
                    break;

                case SeverityLevel.Warning:
                case SeverityLevel.Trace:
                case SeverityLevel.Debug:   // All other levels are sent to our primary log file (available always).
                    logFilename = LogFileName;
                    break;

                default:
                    // Breaks into an attached debugger so that an unmapped severity is noticed
                    // during development before the throw.
                    if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
                    throw new ArgumentOutOfRangeException("severity", string.Format("Unrecognized SeverityLevel value: {0}", severity));
            }
            #endregion

            #region CONFORM_PATH_TO_LOG_FOLDER
            // The folder is created and the master path fixed on first use only; later calls reuse
            // the cached path.
            if (_masterLogFile == null)
            {
                // Override the specified logfile path value with a fully qualified address based on the hard-coded log folder location, ensuring
                // that the specified log folder exists.
                try
                {
                    // If the folder cannot be created, null is returned and _masterLogFile stays
                    // null, so the next call tries again.
                    if (!System.IO.Directory.Exists(LogFolder)) System.IO.Directory.CreateDirectory(LogFolder);
                }
                catch (Exception ex)
                {
                    SDiag.Trace.WriteLine(string.Format("Exception in FileListener.GetLogFile() while creating log folder '{0}':", LogFolder));
                    SDiag.Trace.WriteLine(ex);
                    if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
                    return null;
                }
                
                // The master logfile will never change once we've started the app...
                try
                {
                    // Stored in the static field, so the master path is shared by all instances.
                    _masterLogFile = System.IO.Path.Combine(LogFolder, LogFileName);
                }
                catch (Exception ex)
                {
                    SDiag.Trace.WriteLine(string.Format("Exception in FileListener.GetLogFile() while creating master log file '{0}':", System.IO.Path.Combine(LogFolder, LogFileName)));
                    SDiag.Trace.WriteLine(ex);
                    if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
                    _masterLogFile = null;
                }
            }         
            #endregion

            // Warning, Trace and Debug messages go only to the master file.
            if (logFilename == LogFileName) return _masterLogFile;

            // else... (Error or Data severity level..)
            try
            {
                // Error and Data messages get their own file; Write mirrors them into the master
                // file as well.
                return System.IO.Path.Combine(LogFolder, logFilename);
            }
            catch (Exception ex)
            {
                SDiag.Trace.WriteLine(string.Format("Exception in FileListener.GetLogFile() while creating master log file '{0}':", 
                                                    System.IO.Path.Combine(LogFolder, logFilename)));
                SDiag.Trace.WriteLine(ex);
                if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
            }

            return null;
        }

        /// <summary>
        /// Handles actually writing to the log file(s), mirroring Error and Data
        /// entries to the master log file.
        /// </summary>
        /// <param name="severity">Severity level of the message to write.</param>
        /// <param name="msg">Prepared string message for logging.</param>
        private void Write(SeverityLevel severity, string msg)
        {
            // Escape newlines so as not to break our single-entry-per-line formatting...
            msg = msg.Replace("\n", "\\n").Replace("\r", "\\r");

            // A null path means the log folder or file could not be set up, and the message is
            // then dropped.
            var logFilePath = GetLogFile(severity);
            if (logFilePath != null)
            {
                //  This is expensive, yes, but it works.
                if (_mutex.WaitOne(LogTimeoutMsec))
                {
                    try
                    {
                        // The file is opened and closed for each message so no handle is held
                        // between writes and other processes can append under the same mutex.
                        using (StreamWriter file = File.AppendText(logFilePath))
                        {
                            file.Write(msg + Environment.NewLine);
                        }
                        // The entry is written to the master file as well only when the target is
                        // a separate Error or Data file.
                        if (logFilePath != _masterLogFile)
                        {
                            //  (Mirror the entry to the master log..)
                            using (StreamWriter file = File.AppendText(_masterLogFile))
                            {
                                file.Write(msg + Environment.NewLine);
                            }
                        } 
                    }
                    catch (Exception ex)
                    {
                        SDiag.Trace.WriteLine(string.Format("Exception in FileListener writing to file '{0}':", _masterLogFile));
                        SDiag.Trace.WriteLine(ex);
                        if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
                    }

                    // The release comes after the try/catch, so the mutex is released even when a
                    // write fails.
                    _mutex.ReleaseMutex();
                }
            }
            else
            {
                // This message is reached when no log file path could be resolved, not when the
                // mutex wait times out.
                SDiag.Trace.WriteLine("ERROR: Log Mutex Timeout!");
            }
        }
    }
}
