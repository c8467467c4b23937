using System;
using System.Linq;
using System.Threading.Tasks;

using SDiag = System.Diagnostics;
using IXVEVO.PdsmqOldManaged.Core.Utils; //(Settings namespace)


namespace IXVEVO.PdsmqOldManaged.Core.Logging
{
    /// <summary>
    /// Handles providing a simple Write() method while directing output to
    /// zero or more instantiated listeners.
    /// </summary>
    /// <remarks>
    /// Slightly extended from the original design to eliminate unusable 
    /// abstract classes and exact duplicate expensive debug/check methods.  
    /// I find this easier to read, for my purposes, since we're not developing 
    /// major library software with lots of expectations of use by multiple parties.
    /// </remarks>
    public static class Logger
    {
        #region CONSTANTS
        /// <summary>
        /// 2017-07-07.
        /// </summary>
        private const string LogUntilDateUtc = "2017-07-07";

        #region SETTINGS_KEYS
        /// <summary>
        /// "LogDate"
        /// </summary>
        private const string TagLogDate = "LogDate";

        /// <summary>
        /// "Log"
        /// </summary>
        private const string TagLogEnable = "Log";

        /// <summary>
        /// "LogLevel"
        /// </summary>
        private const string TagLogLevel = "LogLevel";
        #endregion

        #endregion


        #region PROPERTIES

        #region PUBLIC
        /// <summary>
        /// True if Console.[Write]Line statements are enabled. [Default: false]
        /// </summary>
        public static bool ConsoleOutputEnabled { get; set; }

        /// <summary>
        /// Collection of listener instances that determine where the log output goes.
        /// </summary>
        public static LogListenerCollection Listeners { get; private set; }

        #endregion

        #region PRIVATE

        /// <summary>
        /// True if logging is enabled.
        /// This is checked by Write() before any listener is called.
        /// </summary>
        private static bool _loggingEnabled;

        /// <summary>
        /// The configured verbosity setting for the Logger currently.
        /// This setting affects the responses by the various subsystems that make
        /// use of the Logger class.
        /// </summary>
        public static SeverityLevel Verbosity { get; private set; }

        #endregion
        
        #endregion

        /// <summary>
        /// Constructor for the static Logger class: sets up defaults for extra listeners..
        /// </summary>
        static Logger()
        {
            // Console output is off by default; the default console listener is still registered
            // below.
            ConsoleOutputEnabled = false;           // Disabled by default due to efficiency.

            // Until the settings are loaded, only Error messages pass the verbosity check.
            Verbosity = SeverityLevel.Error;        // Minimal logging by default.

            // Listeners are registered before the settings load, because loading writes trace
            // messages through them.
            Listeners = new LogListenerCollection
            {
                new ConsoleListener("__DEFAULT_CONSOLE_LISTENER__", false),             
                new FileListener("__DEFAULT_FILE_LISTENER__"),
            };

            // The load is started, not waited on: it finishes here when the settings are at hand,
            // and otherwise on the thread that completes it, after this type initializer, which
            // that thread could not enter while it blocked.
            try
            {   //  Tries to pull the file-based settings into the Logger instance.
                // If the settings can't be read, logging is enabled until
                // the default date.
                _ = LoadLogSettingsAsync();
            }
            catch (Exception ex)
            {
                // Failures here are reported only to trace output, so the Logger type still
                // initializes.
                SDiag.Trace.WriteLine("Exception calling LoadLogSettings:");
                SDiag.Trace.WriteLine(ex);
                if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
            }

            // These messages pass only when logging is enabled and Verbosity allows Trace.
            Write(SeverityLevel.Trace, 
                string.Format("Logger: Logging is on by default until {0}T00:00:00Z", LogUntilDateUtc));

            Write(SeverityLevel.Trace, 
                string.Format("Logger: Logging is currently {0}", _loggingEnabled ? "ENABLED" : "DISABLED"));
        }

        /// <summary>
        /// Flushes all registered listeners.
        /// </summary>
        public static void Flush()
        {
            // A failing listener is reported and skipped, so the others are still flushed.
            foreach (ILogListener listener in Listeners)
            {
                try
                {
                    listener.Flush();
                }
                catch (Exception ex)
                {
                    SDiag.Trace.WriteLine(string.Format("Exception calling Flush() on listener {0}:", listener));
                    SDiag.Trace.WriteLine(ex);
                    if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Called in all builds to format the message and send it to the configured
        /// output destinations.
        /// </summary>
        /// <param name="severity">Severity level of the message to log.</param>
        /// <param name="text">Contents of the log message.</param>
        /// <param name="className">Optional: Name of the class from which the request came.</param>
        /// <param name="methodName">Optional: Name of the method in which the logging call was made.</param>
        /// <param name="srcFilePath">Optional: Full drive address of the file containing the logging call.</param>
        /// <param name="srcLineNo">Optional: Line number of the logging call.</param>
        public static void Write(SeverityLevel severity, string text, 
            string className = null, string methodName = null, 
            string srcFilePath = null, int srcLineNo = 0)
        {
            //  Nothing is logged unless logging has been enabled by the settings.
            if (!_loggingEnabled) return;

            // Is the log level specified in the file too verbose for the message part?  
            // Logging of generic informational messages may be suppressed for efficiency.
            if (severity > Logger.Verbosity && severity != SeverityLevel.Error) return;

            #region SEND_TO_EXTENDED_LOG_LISTENERS
            // Each listener is isolated, so an exception in one is reported to trace and does not
            // stop delivery to the rest.
            foreach (ILogListener listener in Listeners)
            {
                // Log to all registered ILogListeners...
                try
                {
                    // The thread id is taken here, on the calling thread, before any listener
                    // runs.
                    listener.OnLogMessage(severity, System.Environment.CurrentManagedThreadId, text, className, methodName, srcFilePath, srcLineNo);
                }
                catch (Exception ex)
                {
                    SDiag.Trace.WriteLine(string.Format("Exception writing log message: '{0}' via listener {1}:", text, listener));
                    SDiag.Trace.WriteLine(ex);
                    if (SDiag.Debugger.IsAttached) SDiag.Debugger.Break();
                }
            }
            #endregion
        }

        #region INTERNAL_DEBUG_SUPPORT

        /// <summary>
        /// Checks whether the current UTC time is on or before the given date
        /// (or the build's default date if none or an unparsable one is given).
        /// </summary>
        /// <param name="untilDateUtc">Logging nominally allowed through this date.</param>
        /// <returns>True if logging is allowable on this particular build..</returns>
        private static bool IsLoggingPemitted(string untilDateUtc = LogUntilDateUtc)
        {
            // The built-in date is parsed first as the fallback for when the given date is blank
            // or cannot be parsed.
            DateTime untilDate = Convert.ToDateTime(LogUntilDateUtc + "T00:00:00Z");
            DateTime t;
            if (!string.IsNullOrWhiteSpace(untilDateUtc) &&
                DateTime.TryParse(untilDateUtc + "T00:00:00Z", out t))
            {
                untilDate = t;
            }

            // Logging is allowed while the current UTC time is at or before the cutoff; the cutoff
            // is midnight at the start of that date, so the date itself is excluded.
            return DateTime.Compare(DateTime.UtcNow, untilDate) <= 0;
        }

        /// <summary>
        /// Sets _loggingEnabled if the settings contain: "Log=on",
        /// or if both Log=date and LogDate='2014-10-27' or other such date are set,
        /// and sets the verbosity from the third settings key value of LogLevel.
        /// </summary>
        private static async Task LoadLogSettingsAsync()
        {
            // "unknown" placeholders stay in the trace output whenever the settings could not be
            // read.
            string logLevel = "unknown";
            bool logLevelValid = false;
            string loggingEnabled = "unknown";
            bool loggingEnabledValid = false;
            string enableUntilDateUtc = "unknown";

            try
            {
                Settings settings = await Settings.GetInstanceAsync().ConfigureAwait(false);

                {
                    // Marked valid first, then set back to false by the default case when the
                    // value is not a known level.
                    logLevel = settings.GetFactoryValue(Logger.TagLogLevel);
                    logLevelValid = true;
                    // A null or unknown level leaves Verbosity as it was, which is Error unless it
                    // was changed earlier.
                    switch (logLevel?.ToLower())    // Keep the default 'Error' level verbosity if passed nothing
                    {
                        case "error":       // (the Error level is ALWAYS logged anyway)
                            Verbosity = SeverityLevel.Error;
                            break;
                        case "warning":     // [LogLevel]
                            Verbosity = SeverityLevel.Warning;
                            break;
                        case "trace":       // (Also trace information)
                            Verbosity = SeverityLevel.Trace;
                            break;
                        case "debug":
                            Verbosity = SeverityLevel.Debug;
                            break;
                        default:            // Keep the existing value is the configuration file gives us garbage.
                            logLevelValid = false;
                            break;
                    }
                }

                // The enable flag is read after the level, so if this read throws, the level
                // already read is kept.
                loggingEnabled = settings.GetFactoryValue(Logger.TagLogEnable);
                loggingEnabledValid = true;
                switch (loggingEnabled?.ToLower())      // 'Log=on|off|date'
                {
                    case "on":
                        _loggingEnabled = true;
                        break;
                    case "off":
                        _loggingEnabled = false;
                        break;
                    // A blank LogDate falls back to the built-in cutoff date.
                    case "date":                // Enable until a date, or check againt the release-date-based default?..
                        enableUntilDateUtc = settings.GetFactoryValue(Logger.TagLogDate);
                        _loggingEnabled = string.IsNullOrWhiteSpace(enableUntilDateUtc) ?
                                IsLoggingPemitted(LogUntilDateUtc) :
                                IsLoggingPemitted(enableUntilDateUtc);
                        break;
                    // An unrecognized value enables logging until the built-in cutoff date.
                    default:                    // If we get garbage in the config, assume logging is desired until the default expectation date.
                        loggingEnabledValid = false;
                        _loggingEnabled = IsLoggingPemitted(LogUntilDateUtc);
                        break;
                }
            }
            catch (Exception)
            {
                // If we don't find the configuration or come up with garbled data, allow logging until the default date.

                _loggingEnabled = IsLoggingPemitted(LogUntilDateUtc);
            }

            // These trace messages only come out if the settings just loaded enabled logging and
            // allow Trace.
            Write(SeverityLevel.Trace, 
                    logLevelValid ? 
                    string.Format("Logger: {0}='{1}'", TagLogLevel, logLevel) :
                    string.Format("Logger: {0}='{1}' (INVALID!) --> defaulting to {2}", TagLogLevel, logLevel, Verbosity)
                 );

            // An invalid enable value is logged without a LogDate value, since none was read.
            if (!loggingEnabledValid)
            {
                Write(SeverityLevel.Trace,
                        string.Format("Logger: {0}='{1}' (INVALID!)", TagLogEnable, loggingEnabled)
                 );
            }
            else if (loggingEnabled?.ToLower() == "date")
            {
                Write(SeverityLevel.Trace,
                        string.Format("Logger: {0}='{1}', {2}='{3}'", TagLogEnable, loggingEnabled, TagLogDate, enableUntilDateUtc)
                 );
            }
            else
            {
                Write(SeverityLevel.Trace, string.Format("Logger: {0}='{1}'", TagLogEnable, loggingEnabled));
            }
        }
        #endregion
    }
}
