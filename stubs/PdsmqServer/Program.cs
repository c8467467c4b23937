// Stand-in for the message-queue server that PdsmqRestApi talks to, which can't be had here.
// It listens on http://127.0.0.1:<port>/, checks the bearer token, un-gzips request bodies and
// hands each request to the library's in-process server emulation HttpClientMock; the mock's
// ServerErrorException goes back as the wire error HttpClient parses (its status code and
// {"msg":"(pdsmq:N) description"}). It prints each message it stores (queue, id, body).
// Start: mono PdsmqServer.exe <port> <token>   (runs until Enter or killed)
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Communication;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
using IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels;
using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;
using Newtonsoft.Json;

namespace PdsmqServer
{
    public sealed class Server : IDisposable
    {
        private readonly string _token;
        private readonly HttpListener _listener = new HttpListener();
        private readonly IHttpClient _mock;

        public Server(int port, string token)
        {
            _token = token;
            BaseUrl = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(BaseUrl.ToString());
            _mock = new HttpClientMock(BaseUrl, token, "PdsmqServer", HttpRetryPolicy.NoHttpRetry);
        }

        public Uri BaseUrl { get; }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) {IsBackground = true}.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            for (; ; )
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) // the listener was closed
                {
                    return;
                }

                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            HttpStatusCode status;
            string responseData;
            try
            {
                var authorization = request.Headers["Authorization"];
                if (authorization == null || !authorization.StartsWith("Bearer "))
                    throw new ServerErrorException(ServerError.TokenMissing);
                if (authorization.Substring("Bearer ".Length) != _token)
                    throw new ServerErrorException(ServerError.TokenError);

                var endpoint = new Uri(request.Url.AbsolutePath, UriKind.Relative);
                IHttpResponse response;
                switch (request.HttpMethod)
                {
                    case "GET":
                        response = _mock.GetAsync(endpoint).GetAwaiter().GetResult();
                        break;
                    case "DELETE":
                        response = _mock.DeleteAsync(endpoint).GetAwaiter().GetResult();
                        break;
                    case "POST":
                        response = _mock.PostAsync(endpoint, ReadBody(request)).GetAwaiter().GetResult();
                        break;
                    default:
                        throw new ServerErrorException(ServerError.RouteNotFound);
                }

                status = response.StatusCode;
                responseData = response.ResponseData;
                if (request.HttpMethod == "POST" && endpoint.OriginalString.EndsWith("/messages"))
                    PrintMessages(endpoint, responseData);
            }
            catch (Exception e)
            {
                var error = e as ServerErrorException;
                if (error == null)
                {
                    Console.Error.WriteLine(e);
                    error = new ServerErrorException(ServerError.UnknownExceptionError);
                }
                status = error.ErrorCode.GetStatusCode();
                responseData = JsonConvert.SerializeObject(new GenericResponse {Message = error.ErrorCode.GetDescription()});
            }

            var bytes = Encoding.UTF8.GetBytes(responseData);
            context.Response.StatusCode = (int) status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            var body = request.InputStream;
            if (string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
                body = new GZipStream(body, CompressionMode.Decompress);
            using (var reader = new StreamReader(body, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private void PrintMessages(Uri messagesEndpoint, string responseData)
        {
            var queue = messagesEndpoint.OriginalString.Split('/')[4];
            foreach (var id in JsonConvert.DeserializeObject<PostMessagesResponse>(responseData).Ids)
            {
                var message = JsonConvert.DeserializeObject<GetMessageByIdResponse>(
                    _mock.GetAsync(new Uri($"{messagesEndpoint.OriginalString}/{id}", UriKind.Relative)).Result.ResponseData);
                Console.WriteLine($"queue={Uri.UnescapeDataString(queue)} id={id} body={message.Body}");
            }
        }

        public static void Main(string[] args)
        {
            using (var server = new Server(int.Parse(args[0]), args[1]))
            {
                server.Start();
                Console.WriteLine($"PdsmqServer listening on {server.BaseUrl} (Enter stops it)");
                // With no console input (started in the background) it runs until killed.
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
