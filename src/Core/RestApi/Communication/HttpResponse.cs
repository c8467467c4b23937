/*
 * Holds the outcome of one request as an immutable pair of status code and body text, both set
 * once by the constructor.
 */
using System.Net;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Communication
{
    /// <summary>
    /// The status code and body text of one answered request.
    /// </summary>
    internal sealed class HttpResponse : IHttpResponse
    {
        internal HttpResponse(HttpStatusCode statusCode, string responseData)
        {
            StatusCode = statusCode;
            ResponseData = responseData;
        }

        public string ResponseData { get; }

        public HttpStatusCode StatusCode { get; }

        public override string ToString()
        {
            // Doubled braces print as literal ones, giving e.g. {HttpResponse:
            // StatusCode=NotFound, ResponseData=...}, with the whole body included.
            return $"{{HttpResponse: StatusCode={StatusCode}, ResponseData={ResponseData}}}";
        }
    }
}
