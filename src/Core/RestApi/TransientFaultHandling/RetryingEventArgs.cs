using IXVEVO.PdsmqOldManaged.Common;
using System;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
    /// <summary>
    /// Arguments for the <see cref="HttpRetryPolicy.Retrying"/> event.
    /// </summary>
    public sealed class RetryingEventArgs : EventArgs
    {
        /// <summary>
        /// Current retry count.
        /// </summary>
        public int CurrentRetryCount { get; private set; }

        /// <summary>
        /// Delay indicating how long the current thread will be suspended before next retry.
        /// </summary>
        public TimeSpan Delay { get; private set; }

        /// <summary>
        /// Exception causing the retry conditions to occur.
        /// </summary>
        public Exception LastException { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RetryingEventArgs"/> class.
        /// </summary>
        /// <param name="currentRetryCount">Current retry count.</param>
        /// <param name="delay">Delay indicating how long the current thread will be suspended before next retry.</param>
        /// <param name="lastException">Exception causing the retry conditions to occur.</param>
        internal RetryingEventArgs(int currentRetryCount, TimeSpan delay, Exception lastException)
        {
            // Only the exception is checked. The count and the delay are stored as given.
            ThrowIf.ParamNull(lastException, nameof(lastException));

            // The setters are private, so handlers of the Retrying event can read these values but
            // not change them.
            CurrentRetryCount = currentRetryCount;
            Delay = delay;
            LastException = lastException;
        }
    }
}
