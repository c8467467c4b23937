/*
 * Sends REST calls as JSON for IHttpClient. Each verb method hands its arguments to RequestAsync,
 * which builds a fresh System.Net.Http.HttpClient with auth, user agent, timeout and caller
 * headers, places the endpoint under the base URL's path and logs the request. When the base URL
 * is a file URI, FilePayloadWriter appends the request to a file and a made-up success response is
 * used. Otherwise the request goes out over HTTP, with a gzip body for POST and PUT. Every
 * response then passes through GetContentOrThrowAsync, which turns pdsmq error bodies and failing
 * status codes into exceptions and otherwise returns the body text wrapped in HttpResponse.
 */
namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Communication
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using IXVEVO.PdsmqOldManaged.Common;
	using IXVEVO.PdsmqOldManaged.Core.Logging;
	using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
	using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;

	internal sealed class HttpClient : IHttpClient
	{
		private const RegexOptions RegexOpts = RegexOptions.Compiled;
		private static readonly LogHelper Log = new LogHelper(typeof(HttpClient).FullName);
		/// <summary>
		/// Matches a whole body of the form {"msg":"(pdsmq:N) text"} with optional whitespace.
		/// errorNum is at most nine digits, so it always fits Int32.TryParse, and the description
		/// is capped at 4096 characters.
		/// </summary>
		private static readonly Regex ServerErrorJsonRegex = new Regex("\\A\\s*\\{\\s*\"msg\"\\s*\\:\\s*\"\\(pdsmq\\:(?<errorNum>\\d{1,9})\\)\\s*(?<description>.{0,4096})\"\\s*\\}\\s*\\z", RegexOpts);

		internal HttpClient(
			Uri baseUrl,
			string authToken,
			string userAgent,
			HttpRetryPolicy retryPolicy = null)
		{
			// The token is logged only as *** or null, never in clear text.
			using (Log.DebugMethod(String.Format("baseUrl={0}, authToken={1}, userAgent={2}, retryPolicy={3}", baseUrl, authToken == null ? null : "***", userAgent, retryPolicy)))
			{
				ThrowIf.ParamInvalid(baseUrl, "baseUrl");
				ThrowIf.ParamNull(authToken, "authToken");
				ThrowIf.ParamNull(userAgent, "userAgent");
				AuthToken = authToken;
				BaseUrl = baseUrl;
				// A null policy falls back to HttpRetryPolicy.DefaultProgressive, so
				// CreateHttpClient can read TimeoutMsec without a null check.
				RetryPolicy = retryPolicy ?? HttpRetryPolicy.DefaultProgressive;
				UserAgent = userAgent;
			}
		}

		public string AuthToken { get; }
		public Uri BaseUrl { get; }
		public HttpRetryPolicy RetryPolicy { get; }
		public string UserAgent { get; }

		#region IHttpClient Members

		/// <summary>
		/// The debug scope ends when the task is returned, not when the request finishes, because
		/// RequestAsync is returned without being awaited.
		/// </summary>
		public Task<IHttpResponse> DeleteAsync(Uri endpoint, IDictionary<string, string> headers, System.Threading.CancellationToken cancellationToken)
		{
			using (Log.DebugMethod(String.Format("endpoint={0}, headers={1}", endpoint, headers)))
			{
				return RequestAsync("DELETE", endpoint, headers, null, cancellationToken);
			}
		}

		public Task<IHttpResponse> GetAsync(Uri endpoint, IDictionary<string, string> headers, System.Threading.CancellationToken cancellationToken)
		{
			using (Log.DebugMethod(String.Format("endpoint={0}, headers={1}", endpoint, headers)))
			{
				return RequestAsync("GET", endpoint, headers, null, cancellationToken);
			}
		}

		public Task<IHttpResponse> PostAsync(Uri endpoint, string body, IDictionary<string, string> headers, System.Threading.CancellationToken cancellationToken)
		{
			// Only the header count is logged here, unlike the other verbs, which log the
			// dictionary itself.
			using (Log.DebugMethod(String.Format("endpoint={0}, body={1}, headers={2}", endpoint, body, headers == null ? "(null)" : String.Format("[Count={0}]", headers.Count))))
			{
				return RequestAsync("POST", endpoint, headers, body, cancellationToken);
			}
		}

		public Task<IHttpResponse> PutAsync(Uri endpoint, string body, IDictionary<string, string> headers, System.Threading.CancellationToken cancellationToken)
		{
			using (Log.DebugMethod(String.Format("endpoint={0}, body={1}, headers={2}", endpoint, body, headers)))
			{
				return RequestAsync("PUT", endpoint, headers, body, cancellationToken);
			}
		}

		#endregion

		public override string ToString()
		{
			return string.Format(
				"{{HttpClient: BaseUrl={0}, AuthToken={1}, UserAgent={2}, RetryPolicy={3}}}",
				BaseUrl, "***", UserAgent, RetryPolicy);
		}

		/// <summary>
		/// Reads the body and either throws or returns it as text. A response with no Content
		/// returns null without its status code being checked.
		/// </summary>
		private static async Task<string> GetContentOrThrowAsync(HttpResponseMessage responseMessage)
		{
			if (responseMessage.Content != null)
			{
				string result;
				try
				{
					result = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
				}
				catch (ArgumentException ae)
				{
					Log.Error(ae);
					// If decoding to a string throws ArgumentException, the raw bytes are read and
					// each byte is cast to one char, so the body can still be logged before the
					// original exception is rethrown.
					var contentBytes = await responseMessage.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var errString = "";
					foreach (var b in contentBytes)
					{
                        errString += (char)b;
					}
                    Log.Error(errString);
                    throw;
				}

				Log.Data(String.Format("<- \"{0}\"", result));

				// sniff the result body to check if it's a server error json
				var match = ServerErrorJsonRegex.Match(result);

				int errorNumber;
				// A pdsmq error body throws ServerErrorException even when the status code reports
				// success, and numbers not defined in ServerError fall through to the status check
				// below. E.g. {"msg":"(pdsmq:12) bad"} gives error 12 with description bad, if 12
				// is defined.
				if (match.Success &&
					Int32.TryParse(match.Groups["errorNum"].Value, out errorNumber) &&
					Enum.IsDefined(typeof(ServerError), errorNumber))
				{
					// server returned an error message, throw the appropriate exception
					throw new ServerErrorException(
						(ServerError)errorNumber,
						match.Groups["description"].Value,
						new HttpRequestExceptionWithStatus(
							responseMessage.StatusCode,
							String.Format("Response status code does not indicate success: {0} ({1})",
								responseMessage.StatusCode, responseMessage.ReasonPhrase)));
				}

				// A non-success status with any other body becomes HttpRequestExceptionWithStatus
				// carrying that status code.
				if (!responseMessage.IsSuccessStatusCode)
				{
					throw new HttpRequestExceptionWithStatus(
						responseMessage.StatusCode,
						String.Format("Response status code does not indicate success: {0} ({1})",
							responseMessage.StatusCode, responseMessage.ReasonPhrase));
				}

				return result;
			}

			return null;
		}

		/// <summary>
		/// Compresses the UTF-8 body into gzip bytes labelled as JSON. The body must be non-null,
		/// since Encoding.GetBytes rejects null.
		/// </summary>
		private static ByteArrayContent GZipCompressToByteArrayContent(string body)
		{
			var memoryStream = new MemoryStream();
			// The GZipStream is disposed before ToArray so that its footer is written;
			// MemoryStream.ToArray still works after the stream is closed.
			using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress))
			{
				var outBytes = Encoding.UTF8.GetBytes(body);
				gZipStream.Write(outBytes, 0, outBytes.Length);
			}

			return new ByteArrayContent(memoryStream.ToArray())
			{
				Headers =
				{ 
					ContentEncoding = { "gzip" },
					ContentType = new MediaTypeHeaderValue("application/json")
				}
			};
		}

		/// <summary>
		/// Builds a new client for each request, with JSON Accept, bearer Authorization, User-Agent
		/// and the caller's headers set as defaults, so the single request sent through it carries
		/// them all.
		/// </summary>
		private System.Net.Http.HttpClient CreateHttpClient(IEnumerable<KeyValuePair<string, string>> headers)
		{
			var handler = new HttpClientHandler();
			if (handler.SupportsAutomaticDecompression)
			{
				handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
			}

			var client = new System.Net.Http.HttpClient(handler);

			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			client.DefaultRequestHeaders.Add("Authorization", "Bearer " + AuthToken);
			// A TimeoutMsec of 0 keeps the default HttpClient timeout.
			if (RetryPolicy.TimeoutMsec != 0)
			{
				client.Timeout = TimeSpan.FromMilliseconds(RetryPolicy.TimeoutMsec);
			}
			client.DefaultRequestHeaders.Add("User-Agent", UserAgent);

			if (headers != null)
			{
				foreach (var h in headers)
				{
					// A header that the default collection rejects is logged and skipped, so one
					// bad header does not stop the request.
					try
					{
						client.DefaultRequestHeaders.Add(h.Key, h.Value);
					}
					catch (Exception ex)
					{
						Log.Error("Unable to add request header: '{0}: {1}'", h.Key, h.Value);
						Log.Error(ex);
						if (Debugger.IsAttached)
						{
							Debugger.Break();
						}
					}
				}
			}
			return client;
		}

		private async Task<IHttpResponse> RequestAsync(string method, Uri endpoint, IDictionary<string, string> headers, string body, System.Threading.CancellationToken cancellationToken)
		{
			// Disposing the client at the end of the call also disposes the handler it was built
			// with.
			using (var client = CreateHttpClient(headers))
			{
				// make an absolute request uri if needed: the endpoint goes below the base URL's path
				if (!String.IsNullOrEmpty(BaseUrl.AbsolutePath) && BaseUrl.AbsolutePath != "/")
				{
					endpoint = new Uri(BaseUrl.AbsolutePath.TrimEnd('/') + endpoint.OriginalString, UriKind.Relative);
				}
				var requestUrl = new Uri(BaseUrl, endpoint);

				var logString = String.Format(" -->HTTP {0}: {1}", method, requestUrl);
				// The Authorization value is masked in the log line; other header values are
				// joined with commas.
				logString = client.DefaultRequestHeaders.Aggregate(logString, (current, h) => current + String.Format(" {{{0}={1}}}", h.Key,
					String.Equals(h.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : String.Join(",", h.Value)));

				if ((headers != null) && (headers.Count > 0))
				{
					logString = headers.Aggregate(logString, (current, h) => current + String.Format(" {{{0}={1}}}", h.Key, h.Value));
				}
				Log.Data(logString);
				HttpResponseMessage response;
                // A file base URL never touches the network. The request is appended to a local
                // file, and a fabricated 201 Created with body {"Response":"OK"} is returned, so
                // callers see success even when WriteToFile dropped the record or failed.
                if (BaseUrl.IsFile)
                {
                    var payloadWriter = new FilePayloadWriter(BaseUrl);
                    var reqHeader = "";
                    // Headers are formatted as " {key=value}" pieces, the shape that
                    // BreakHeaderIntoStrings splits back into key and value lines.
                    reqHeader = client.DefaultRequestHeaders.Aggregate(reqHeader, (current, h) => current + String.Format(" {{{0}={1}}}", h.Key, String.Join(",", h.Value)));
                    if (headers != null && (headers.Count > 0))
                    {
                        reqHeader = headers.Aggregate(reqHeader, (current, h) => current + String.Format(" {{{0}={1}}}", h.Key, h.Value));
                    }
                    payloadWriter.WriteToFile(requestUrl, reqHeader ,body); 
                    response = new HttpResponseMessage(System.Net.HttpStatusCode.Created);
                    response.Content = new StringContent("{\"Response\":\"OK\"}");
                } else {
                    // The method is matched case-insensitively; POST and PUT bodies are
                    // gzip-compressed, while DELETE and GET send none.
                    switch (method.ToUpperInvariant())
                    {
                        case "DELETE":
                            response = await client.DeleteAsync(requestUrl, cancellationToken).ConfigureAwait(false);
                            break;
                        case "GET":
                            response = await client.GetAsync(requestUrl, cancellationToken).ConfigureAwait(false);
                            break;
                        case "POST":
                            response = await client.PostAsync(requestUrl, GZipCompressToByteArrayContent(body), cancellationToken).ConfigureAwait(false);
                            break;
                        case "PUT":
                            response = await client.PutAsync(requestUrl, GZipCompressToByteArrayContent(body), cancellationToken).ConfigureAwait(false);
                            break;
                        default:
                            throw new NotSupportedException(String.Format("Method '{0}' is not supported.", method));
                    }

                    // Logs the status name and number, e.g. Created (201).
                    Log.Data(String.Format(" <--HTTP RESULT={0} ({0:D})", response.StatusCode));
                }
                // Both branches go through the same content check, so a failing status or a pdsmq
                // error body throws here instead of returning a response.
                var responseText = await GetContentOrThrowAsync(response).ConfigureAwait(false);

				return new HttpResponse(response.StatusCode, responseText);
			}
		}
	}
}
