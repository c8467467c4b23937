using System.Linq;
using System.Threading;
using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Core.Logging
{
    /// <summary>
    /// Base class for all log listeners.
    /// </summary>
    public abstract class AbstractLogListener : ILogListener
    {
        /// <summary>
        /// Used to generate a valid, unique (default) name for this listener instance.
        /// </summary>
        private static int _nextUniqueNumber;

        /// <summary>
        /// Returns the name of this listener instance.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Default constructor, used when we don't want to provide a custom name for this listener instance.
        /// </summary>
        protected AbstractLogListener()
        {
            // Interlocked keeps default names unique when listeners are built on several threads
            // at once, e.g. "__Listener#1__", then "__Listener#2__".
            Name = string.Format("__Listener#{0}__", Interlocked.Increment(ref _nextUniqueNumber));
        }

        /// <summary>
        /// Constructor when you want to provide a custom name for this listener instance.
        /// </summary>
        /// <param name="name">Name for this logging listener instance; must be unique or an exception is thrown.</param>
        protected AbstractLogListener(string name)
        {
            // A custom name must not be null or empty; uniqueness is not checked in this
            // constructor.
            ThrowIf.ParamNullOrEmpty(name, "name");
            Name = name;
        }

        /// <summary>
        /// Flushes any immediate buffers to their final destinations.
        /// </summary>
        public virtual void Flush()
        {
        }

        /// <summary>
        /// Method called when this listener handles a log event.
        /// </summary>
        /// <param name="severity">Severity level of the log message.</param>
        /// <param name="threadId">Identifier for the thread in which the logging call was made.</param>
        /// <param name="text">Data payload for the log message.</param>
        /// <param name="className">Optional name of the class in which the logging call was made.</param>
        /// <param name="methodName">Optional name of the enclosing method from which the logging call was made.</param>
        /// <param name="srcFilePath">The full drive address of the file containing the logging call.</param>
        /// <param name="srcLineNo">The line number of the logging call.</param>
        public abstract void OnLogMessage(SeverityLevel severity, int threadId, string text,
                                          string className = null, string methodName = null,
                                          string srcFilePath = null, int srcLineNo = 0);
    }

}
