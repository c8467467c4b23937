using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
using IXVEVO.PdsmqOldManaged.Properties;
using System.Net.Http;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
    /// <summary>
    /// The implementation implements a specific HTTP request operation retry policy. The application block provides an extensible retry policy mechanism that is based on the Strategy design pattern. A HTTP retry policy encapsulates a retry strategy (incremental, etc.) and the retry decision logic in the form of a ITransientErrorClassifier-derived object that you must provide
    /// </summary>
    /// <typeparam name="T">ITransientErrorClassifier-derived detection logic that is specific to a particular technology.</typeparam>
    public class HttpRetryPolicy<T> : HttpRetryPolicy where T : ITransientErrorClassifier, new()
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRetryPolicy{T}"/> class.
        /// </summary>
        /// <param name="retryStrategy">The strategy to use for this retry policy.</param>
        /// <remarks>
        /// This constructor instantiates an object of the specified type.
        /// The class must have a public default (parameter-less) constructor.
        /// </remarks>
        public HttpRetryPolicy(AbstractRetryStrategy retryStrategy)
            : base(new T(), retryStrategy)
        {
        }
    }
}
