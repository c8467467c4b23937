using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
  /// <summary>
  /// The exception that is thrown when a request made via <see cref="HttpClient"/> fails and includes a <see cref="StatusCode"/>.
  /// </summary>
  [Serializable]
  public class HttpRequestExceptionWithStatus : HttpRequestException
  {
    /// <summary>
    /// This field is excluded from classic serialization. The status code travels through the
    /// safe-serialization state registered in HandleSerialization instead.
    /// </summary>
    [NonSerialized]
    private HttpRequestExceptionWithStatusState _state;

    /// <summary>
    /// Gets the status code of the response in which the exception occurred.
    /// </summary>
    public HttpStatusCode StatusCode => _state.StatusCode;

    internal HttpRequestExceptionWithStatus(HttpStatusCode statusCode, string message = null, Exception inner = null)
      : base(message, inner)
    {
      _state.StatusCode = statusCode;
      // Registers the handler that adds _state to the payload whenever this exception is
      // serialized.
      HandleSerialization();
    }

    /// <summary>
    /// Sets the <see cref="SerializationInfo" /> object with additional parameters from the specified <see cref="StreamingContext" />.
    /// </summary>
    /// <param name="info">.NET framework deserialization formatter information.</param>
    /// <param name="context">.NET framework deserialization formatter context information.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("StatusCode", StatusCode, typeof(HttpStatusCode));
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    /// <returns>A string representation of this object.</returns>
    public override string ToString() =>
      $"{{{nameof(HttpRequestExceptionWithStatus)}: {nameof(StatusCode)}={StatusCode}, {base.ToString()}}}";

    private void HandleSerialization()
    {
      this.SerializeObjectState += delegate (object exception, SafeSerializationEventArgs eventArgs)
      {
        eventArgs.AddSerializedState(_state);
      };
    }

    [Serializable]
    private struct HttpRequestExceptionWithStatusState : ISafeSerializationData
    {
      /// <summary>
      /// Gets the status code of the response in which the exception occurred.
      /// </summary>
      public HttpStatusCode StatusCode { get; set; }

      void ISafeSerializationData.CompleteDeserialization(object deserialized)
      {
        HttpRequestExceptionWithStatus ex = (HttpRequestExceptionWithStatus)deserialized;
        // Event subscriptions are not serialized, so the handler is registered again here. Without
        // it, a deserialized exception would drop its status if serialized a second time.
        ex.HandleSerialization();
        // Restores the status code onto the rebuilt exception.
        ex._state = this;
      }
    }
  }
}
