using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
  /// <summary>
  /// An <see cref="HttpRequestException"/> classifier used to identify whether or not an error that occurred while connecting to a cloud service should be considered transient.
  /// </summary>
  [DataContract(IsReference = true)]
  public class HttpTransientErrorClassifier : ITransientErrorClassifier
  {
    private static readonly LogHelper Log = new LogHelper(typeof(HttpTransientErrorClassifier).FullName);

    /// <summary>
    /// Internal, so only this library creates instances, such as the ones used by the shared
    /// HttpRetryPolicy defaults.
    /// </summary>
    internal HttpTransientErrorClassifier()
    {
      using (Log.DebugMethod())
      {
        OnDeserializing(default);
      }
    }

    /// <summary>
    /// Returns a value that indicates if the specified exception is considered transient.
    /// </summary>
    /// <param name="ex">The exception to check.</param>
    /// <returns>True if the exception is considered transient; otherwise false.</returns>
    public bool IsTransient(Exception ex)
    {
      var httpRequestException = ex as HttpRequestExceptionWithStatus;
      // A null exception, or any exception without a status code (including a plain
      // HttpRequestException), is not transient.
      if (httpRequestException == null)
      {
        return false;
      }

      // Business Rule: The exception generated due to client busy or resource unavailable (websocket maximum concurrent client connections for example)
      if (httpRequestException.StatusCode == HttpStatusCode.RequestTimeout ||
        httpRequestException.StatusCode == HttpStatusCode.BadGateway ||
        httpRequestException.StatusCode == HttpStatusCode.ServiceUnavailable ||
        httpRequestException.StatusCode == HttpStatusCode.GatewayTimeout)
      {
        // Only statuses 408, 502, 503 and 504 are retried. Every other status, including 500, is
        // treated as final.
        return true;
      }

      return false;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // Called after deserializing finished.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
      }
    }

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
      // Called before deserializing begins.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
      }
    }
  }
}
