/*
 * Wraps a PDSMQ REST service behind async methods that build a relative endpoint, send it through
 * the client's retry policy and turn JSON responses into typed results. Every public operation
 * follows the same path: check arguments, compose and escape the URI, run the HTTP call inside
 * RetryPolicy.ExecuteAsync, convert selected ServerErrorException codes into domain exceptions or
 * null/false results, then deserialize ResponseData. The constructor picks a mock or real HTTP
 * client by base URL, and that client supplies the token, agent, base URL and retry policy.
 * Posting messages also moves each Message through Posted, Sending, Sent or Failed and reports
 * every change through StatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Communication;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Media;
using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;
using IXVEVO.PdsmqOldManaged.Properties;
using Newtonsoft.Json;
using IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels;
using IXVEVO.PdsmqOldManaged.Core.Logging;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi
{
    /// <summary>
    /// The <see cref="PdsmqRestApi"/> provides REST (HTTP) access to PDSMQ services. Each method is an asynchronous
    /// operation mapping to a REST API function.
    /// <para/>
    /// The platform's Asynchronous .NET pattern is used.
    /// <code>
    /// var task = ReadProjectAsync(projectId);
    /// task.Continue(t => ...);  // lambda code executed when url read
    /// </code>
    /// Relies on the <see cref="HttpClient"/> and <see cref="HttpClientHandler"/> being thread safe.
    /// </summary>
    /// 
    /// <remarks>
    /// An event <see cref="StatusChanged"/> is provided for cases where many individual messages are posted, granting
    /// caller more fine-grained message posting status monitoring than just the output of the methods.
    /// </remarks>
    public sealed class PdsmqRestApi : IPdsmqRestApi, IDisposable
    {
        // === STATIC ==========================================================

        private static readonly LogHelper Log = new LogHelper(typeof(PdsmqRestApi).FullName);

        internal const string InvalidAuthToken = "0000000000000000000000000000000000000000000000";
  
        public static readonly Uri MockBaseUrl = new Uri("http://unit-test.mock-server.example/");

        /// <summary>
        /// Shared fallback text: the version when none can be read, the default failure reason for
        /// posted messages, and the id given to messages sent to a file URL.
        /// </summary>
        private const string Unknown = "unknown";

        /// <summary>
        /// Reads the file version from the assembly attribute; any failure, including a missing
        /// attribute that makes the Version access throw, gives null, which the constructor turns
        /// into Unknown.
        /// </summary>
        private static string GetAssemblyFileVersion()
        {
            try
            {
                return typeof(PdsmqRestApi).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
            }
            catch
            {
                // When a debugger is attached, stops here so the failure can be looked at before
                // it is swallowed.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                return null;
            }
        }

        // === INSTANCE ========================================================

        private readonly IHttpClient _httpClient;
        /// <summary>
        /// Set by Dispose so that repeated Dispose calls return at the guard.
        /// </summary>
        private bool _isDisposed;

        // === EVENTS ==========================================================

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        // === CONSTRUCTORS ====================================================
        #region constructors

        public PdsmqRestApi(Uri baseUrl,
                            string authToken,
                            UserAgent userAgent = null,
                            HttpRetryPolicy retryPolicy = null)
        {
            // The token is masked as "***" in the log unless it is null or empty, in which case
            // that value is logged as it is.
            using (Log.DebugMethod($"baseUrl={baseUrl}, authToken={(string.IsNullOrEmpty(authToken) ? authToken : "***")}, userAgent={userAgent}, retryPolicy={retryPolicy}"))
            {
                var assemblyFileVersion = GetAssemblyFileVersion() ?? Unknown;
                // Makes sure the agent string names this library: a new agent is built if none is
                // given, and the product token is added only when the caller's agent text does not
                // already contain it, so it is never added twice.
                if (userAgent == null) 
                    userAgent = new UserAgent("PdsmqLib_win", assemblyFileVersion, null);
                else if (!userAgent.ToString().Contains("PdsmqLib_win"))
                    userAgent.Add("PdsmqLib_win", assemblyFileVersion, null);

                // The mock base URL selects HttpClientMock with its own fixed-interval retry
                // policy (arguments 1 and 100 ms), ignoring the caller's policy; any other URL
                // gets the real client with the caller's retryPolicy as passed.
                _httpClient = MockBaseUrl.Equals(baseUrl) ?
                    new HttpClientMock(baseUrl, authToken, userAgent.ToString(), new HttpRetryPolicy(new HttpTransientErrorClassifier(), new FixedIntervalStrategy(1, TimeSpan.FromMilliseconds(100)))) :
                    new HttpClient(baseUrl, authToken, userAgent.ToString(), retryPolicy);
            }
        }

        #endregion constructors
        // === IDisposable Support =============================================
        #region IDisposable Support

        public void Dispose()
        {
            using (Log.DebugMethod())
            {
                // A second call returns here, so disposing more than once has no further effect.
                if (_isDisposed) return;
                _isDisposed = true;
            }
        }

        #endregion IDisposable Support

        /// <summary>
        /// The token, base URL, policy and agent are all read back from the HTTP client, which
        /// holds the values the constructor passed in.
        /// </summary>
        public string AuthToken { get { return _httpClient.AuthToken; } }

        public Uri BaseUrl { get { return _httpClient.BaseUrl; } }
 
        /// <summary>
        /// Every operation below runs its request through this policy, so it is the one shared by
        /// all calls on this instance.
        /// </summary>
        public HttpRetryPolicy RetryPolicy { get { return _httpClient.RetryPolicy; } }

        public string UserAgent { get { return _httpClient.UserAgent; } }

        /// <summary>
        /// Sends a GET to the bind endpoint and deserializes the reply; only the three token and
        /// access error codes are converted, every other server error reaches the caller unchanged.
        /// </summary>
        public async Task<BindResponse> BindAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod())
            {
                var endpoint = new Uri("/service/bind", UriKind.Relative);
                IHttpResponse response;
                try
                {
                    // The lambda is handed to the policy rather than the task itself, so each
                    // retry issues a new request.
                    response = await RetryPolicy.ExecuteAsync(
                        () => _httpClient.GetAsync(endpoint, null, cancellationToken), cancellationToken);
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            // The original server exception is kept as the inner exception so its
                            // code and details stay available.
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        default:
                            // A bare throw rethrows the original exception with its stack trace
                            // intact.
                            throw;
                    }
                }

                // ResponseData is only read on success; every failure path above has already
                // thrown.
                return JsonConvert.DeserializeObject<BindResponse>(response.ResponseData);
            }
        }

        /// <summary>
        /// Creates a project by POSTing a JSON body holding the name; the server decides whether
        /// the name is valid, and its answer is mapped to InvalidNameException or
        /// ObjectExistsException with the name put into the message.
        /// </summary>
        public async Task<ProjectResponse> CreateProjectAsync(string projectName, 
                                                              CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"projectName={projectName}"))
            {
                // Only null is rejected here; an empty or whitespace name is still sent, because
                // it travels in the JSON body and not in the URI.
                ThrowIf.ParamNull(projectName, nameof(projectName));

                var endpoint = new Uri("/projects", UriKind.Relative);
                var createProjectRequest = JsonConvert.SerializeObject(new CreateProjectRequest {ProjectName = projectName});
                IHttpResponse response;
                try
                {
                    // Logs each retry of this call at debug level; the handler is attached just
                    // for the length of the request.
                    EventHandler<RetryingEventArgs> retryingHandler = 
                        (sender, args) => Log.Debug("Retrying: sender={0}, args={1}", sender, args);

                    // The event belongs to the shared policy, so the handler must be attached
                    // before ExecuteAsync starts to see its first retry.
                    RetryPolicy.Retrying += retryingHandler;
                    try
                    {
                        response = await RetryPolicy.ExecuteAsync(
                            () => _httpClient.PostAsync(endpoint, createProjectRequest, cancellationToken: cancellationToken),
                            cancellationToken);
                    }
                    finally
                    {
                        // Detached also when the call fails, so handlers do not pile up on the policy.
                        RetryPolicy.Retrying -= retryingHandler;
                    }
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.NameInvalid:
                            // The name is formatted into the message so callers see which project
                            // name was refused.
                            throw new InvalidNameException(string.Format(Resources.ProjectNameArg1IsEmptyTooLongOrInvalid, projectName), e);
                        case ServerError.ObjectAlreadyExists:
                            throw new ObjectExistsException(string.Format(Resources.ProjectArg1AlreadyExists, projectName), e);
                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<ProjectResponse>(response.ResponseData);
            }
        }

        /// <summary>
        /// Creates a queue inside a project with a POST of the queue name; the project id goes into
        /// the path, so it is checked locally, while the queue name is left for the server to
        /// judge.
        /// </summary>
        public async Task<QueueResponse> CreateQueueAsync(string projectId, 
                                                          string queueName, 
                                                          CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"projectId={projectId}, queueName={queueName}"))
            {
                // Null is rejected first so the whitespace test below deals only with real
                // strings.
                ThrowIf.ParamNull(projectId, nameof(projectId));
                ThrowIf.ParamNull(queueName, nameof(queueName));

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(projectId))
                    throw new ProjectNotFoundException(projectId, Resources.ProjectIdEmptyOrWhiteSpace);

                // EscapeUriString percent-encodes characters such as spaces, so an id like "a b"
                // becomes "a%20b" in the path.
                var endpoint = new Uri($"/projects/{Uri.EscapeUriString(projectId)}/queues", UriKind.Relative);
                var createQueueRequest = JsonConvert.SerializeObject(new CreateQueueRequest {QueueName = queueName});
                IHttpResponse response;
                try
                {
                    response = await RetryPolicy.ExecuteAsync(
                        () => _httpClient.PostAsync(endpoint, createQueueRequest, cancellationToken: cancellationToken),
                        cancellationToken);
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.NameInvalid:
                            throw new InvalidNameException(string.Format(Resources.QueueNameRejectedByServer, queueName), e);
                        case ServerError.ObjectAlreadyExists:
                            throw new ObjectExistsException(string.Format(Resources.QueueNamedArg1AlreadyExists, queueName), e);
                        // Unlike the name errors, a missing project is reported with the id as
                        // well, so the caller can tell which project was not found.
                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId, string.Format(Resources.NoProjectWithIdArg1Found, projectId), e);
                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<QueueResponse>(response.ResponseData);
            }
        }

        /// <summary>
        /// Deletes a project and reports the outcome as a bool: true when the DELETE succeeds,
        /// false when the server says the project does not exist, and an exception for access or
        /// any other error.
        /// </summary>
        public async Task<bool> DeleteProjectAsync(string projectId, 
                                                   CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"projectId={projectId}"))
            {
                ThrowIf.ParamNull(projectId, nameof(projectId));

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(projectId))
                    throw new ProjectNotFoundException(projectId, Resources.ProjectIdEmptyOrWhiteSpace);

                // A whitespace id never gets this far, so the path always has a non-empty project
                // segment.
                var endpoint = new Uri($"/projects/{Uri.EscapeUriString(projectId)}", UriKind.Relative);
                try
                {
                    // The response content is not needed; only whether the call threw matters.
                    await RetryPolicy.ExecuteAsync(
                        () => _httpClient.DeleteAsync(endpoint, cancellationToken: cancellationToken),
                        cancellationToken);
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.ProjectIdNotFound:
                            // Deleting a project that is already gone is treated as a normal
                            // result, not an error.
                            return false;
                        default:
                            throw;
                    }
                }

                // Reached only when ExecuteAsync completed without throwing.
                return true;
            }
        }

        /// <summary>
        /// Deletes one queue and returns false only when the server reports the queue name as not
        /// found; a missing project is not mapped and falls through to the rethrow.
        /// </summary>
        public async Task<bool> DeleteQueueAsync(string projectId, 
                                                 string queueName, 
                                                 CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"projectId={projectId}, queueName={queueName}"))
            {
                // Both ids are needed for the path, so both are checked for null and then for
                // whitespace.
                ThrowIf.ParamNull(projectId, nameof(projectId));
                ThrowIf.ParamNull(queueName, nameof(queueName));

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(projectId))
                    throw new QueueNotFoundException(projectId, queueName, Resources.ProjectIdEmptyOrWhiteSpace);

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(queueName))
                    throw new QueueNotFoundException(projectId, queueName, Resources.QueueNameEmptyOrWhiteSpace);

		// Both segments are escaped separately and placed into the path, so each must be non-empty
		// for the URI to point at a queue.
		var endpoint = new Uri($"/projects/{Uri.EscapeUriString(projectId)}/queues/{Uri.EscapeUriString(queueName)}", UriKind.Relative);
                try
                {
                    await RetryPolicy.ExecuteAsync(
                        () => _httpClient.DeleteAsync(endpoint, cancellationToken: cancellationToken),
			cancellationToken);
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.QueueNameNotFound:
                            // Like DeleteProjectAsync, an absent queue gives false rather than an
                            // exception.
                            return false;
                        default:
                            throw;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Fetches one message by id; a missing project or queue throws, while a blank or invalid
        /// message id gives null.
        /// </summary>
        public async Task<GetMessageByIdResponse> GetMessageByIdAsync(string projectId, 
                                                                      string queueName, 
                                                                      string messageId,
                                                                      CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"projectId={projectId}, queueName={queueName}, messageId={messageId}"))
            {
                ThrowIf.ParamNull(projectId, nameof(projectId));
                ThrowIf.ParamNull(queueName, nameof(queueName));
                // All three ids are required to be non-null, but only project and queue blanks
                // throw.
                ThrowIf.ParamNull(messageId, nameof(messageId));

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(projectId))
                    throw new ProjectNotFoundException(projectId, Resources.ProjectIdEmptyOrWhiteSpace);

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(queueName))
                    throw new QueueNotFoundException(projectId, queueName, Resources.QueueNameEmptyOrWhiteSpace);

                // A blank message id returns null without any request, matching the server's
                // MessageIdInvalid case below.
                if (string.IsNullOrWhiteSpace(messageId))
                    return null;

		// All three values are escaped on their own and joined into one path.
		var endpoint = new Uri($"/projects/{Uri.EscapeUriString(projectId)}/queues/{Uri.EscapeUriString(queueName)}/messages/{Uri.EscapeUriString(messageId)}", UriKind.Relative);
                IHttpResponse response;
                try
                {
                    response = await RetryPolicy.ExecuteAsync(
                        () => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                        cancellationToken);                        
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.MessageIdInvalid:
                            // An invalid message id is reported as "no such message" rather than
                            // as an error.
                            return null;
                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId, string.Format(Resources.NoProjectWithIdArg1Found, projectId), e);
                        case ServerError.QueueNameNotFound:
                            throw new QueueNotFoundException(projectId, queueName, string.Format(Resources.NoQueueWithNameArg1Found, queueName), e);
                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<GetMessageByIdResponse>(response.ResponseData);
            }
        }

        /// <summary>
        /// Lists all projects visible to the token with a GET on the projects collection; the reply
        /// is deserialized as an array.
        /// </summary>
        public async Task<ProjectResponse[]> GetProjectsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod())
            {
                var endpoint = new Uri("/projects", UriKind.Relative);
                IHttpResponse response;
                try
                {
                    response = await RetryPolicy.ExecuteAsync(
                        () => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                        cancellationToken);
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        default:
                            throw;
                    }
                }

                // The whole JSON array is turned into ProjectResponse objects in one call.
                return JsonConvert.DeserializeObject<ProjectResponse[]>(response.ResponseData);
            }
        }

        /// <summary>
        /// Reads one queue's details; a blank queue name or a server "queue not found" both give
        /// null, while a missing project throws.
        /// </summary>
        public async Task<QueueResponse> GetQueueInfoAsync(string projectId, 
                                                           string queueName, 
                                                           CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"projectId={projectId}, queueName={queueName}"))
            {
                ThrowIf.ParamNull(projectId, nameof(projectId));
                ThrowIf.ParamNull(queueName, nameof(queueName));

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(projectId))
                    throw new ProjectNotFoundException(projectId, Resources.ProjectIdIsEmptyOrWhiteSpace);

                // Returns before any request, the same as the server's QueueNameNotFound answer.
                if (string.IsNullOrWhiteSpace(queueName))
                    return null;

		var endpoint = new Uri($"/projects/{Uri.EscapeUriString(projectId)}/queues/{Uri.EscapeUriString(queueName)}", UriKind.Relative);
                IHttpResponse response;
                try
                {
                    response = await RetryPolicy.ExecuteAsync(
                        () => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
			cancellationToken);
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId, string.Format(Resources.NoProjectWithIdArg1Found, projectId), e);
                        case ServerError.QueueNameNotFound:
                            // A missing queue is answered with null so callers can test for its
                            // existence without catching.
                            return null;
                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<QueueResponse>(response.ResponseData);
            }
        }

        /// <summary>
        /// Lists the queues of one project; the project must exist, or ProjectNotFoundException is
        /// thrown.
        /// </summary>
        public async Task<QueueResponse[]> GetQueuesAsync(string projectId, 
                                                          CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"projectId={projectId}"))
            {
                ThrowIf.ParamNull(projectId, nameof(projectId));

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(projectId))
                    throw new ProjectNotFoundException(projectId, Resources.ProjectIdIsEmptyOrWhiteSpace);

                var endpoint = new Uri($"/projects/{Uri.EscapeUriString(projectId)}/queues", UriKind.Relative);
                IHttpResponse response;
                try
                {
                    response = await RetryPolicy.ExecuteAsync(
                        () => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                        cancellationToken);
                }
                catch (ServerErrorException e)
                {
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId, string.Format(Resources.NoProjectWithIdArg1Found, projectId), e);
                        default:
                            throw;
                    }
                }

                // The array holds one QueueResponse for each queue the server returns.
                return JsonConvert.DeserializeObject<QueueResponse[]>(response.ResponseData);
            }
        }

        /// <summary>
        /// Convenience overload that wraps each string in a Message with no second value and passes
        /// on to the Message overload, which does all checks and the request.
        /// </summary>
        public Task<PostMessagesResponse> PostMessagesAsync(
            string projectId, 
            string queueName, 
            IList<string> messages,  
            IDictionary<string, string> headers = null,
            MessageFormat messageFormat = MessageFormat.Plain,
            EncodingScheme encodingScheme = EncodingScheme.Base64,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null list is passed on as null so the other overload's null check reports it under
            // the same parameter name.
            IList<Message> wrappedMessages;
            try
            {
                // ToList forces the lazy Select to run inside this try, so errors raised while
                // building a Message are caught here.
                wrappedMessages = (messages == null) ?  
                     null :
                     messages.Select(message => new Message(message, null)).ToList();
            }
            catch (ArgumentNullException)
            {
                // Any ArgumentNullException raised while wrapping is reported as an
                // ArgumentException naming the messages parameter.
                throw new ArgumentException(Resources.OneOrMoreElementsIsNullEmptyOrWhiteSpace, nameof(messages));
            }
 
            return PostMessagesAsync(projectId,
                                     queueName,
                                     wrappedMessages,
                                     headers,
                                     messageFormat,
                                     encodingScheme,
                                     cancellationToken);
        }

        /// <summary>
        /// Posts a batch of messages in one request and tracks each message's state: they are
        /// marked Posted, then Sending, and finally Sent with the server id or Failed with a
        /// reason, with StatusChanged raised at each stage.
        /// </summary>
        public async Task<PostMessagesResponse> PostMessagesAsync(
            string projectId, 
            string queueName, 
            IList<Message> messages,  
            IDictionary<string, string> headers = null,
            MessageFormat messageFormat = MessageFormat.Plain,
            EncodingScheme encodingScheme = EncodingScheme.Base64,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only counts of messages and headers are logged here, not their contents.
            using (Log.DebugMethod(
                $"projectId={projectId}, queueName={queueName}, messages={(messages == null ? "(null)" : $"[Count={messages.Count}]")}, headers={(headers == null ? "(null)" : $"[Count={headers.Count}]")}, messageFormat={messageFormat}, encodingScheme={encodingScheme}"))
            {
                // Checks run in this order: null arguments, then blank path segments, then null
                // list items.
                ThrowIf.ParamNull(projectId,   nameof(projectId));
                ThrowIf.ParamNull(queueName,   nameof(queueName));
                ThrowIf.ParamNull(messages,    nameof(messages));

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(projectId))
                    throw new ProjectNotFoundException(projectId, Resources.ProjectIdIsEmptyOrWhiteSpace);

                // NOTE can only tell this is invalid by URI; not on json format
                if (string.IsNullOrWhiteSpace(queueName))
                    throw new QueueNotFoundException(projectId, queueName, Resources.QueueNameIsEmptyOrWhiteSpace);

                // Handle some special cases even though the server is required to handle them as well
                if (messages.Contains(null))
                    throw new ArgumentException(Resources.OneOrMoreElementsIsNull, nameof(messages));

                // Builds a single log line from the arrow, the endpoint, each header written as
                // {key,value} and every message content.
                string logMessageContent = "->";
                var endpoint = new Uri($"/projects/{Uri.EscapeUriString(projectId)}/queues/{Uri.EscapeUriString(queueName)}/messages", UriKind.Relative);
                logMessageContent += endpoint.ToString();

                if (headers != null)
                {
                    // Example: headers {a=1, b=2} add "{a,1} {b,2} " to the log text.
                    logMessageContent = 
                        headers.Aggregate(logMessageContent, 
                                          (current, h) => $"{current}{{{h.Key},{h.Value}}} ");
                }

                // Bodies has one slot per message, in the same order, so the returned ids can be
                // matched back by index.
                var nMessages = messages.Count;
                var messageBodies = new MessageBodies{Bodies = new MessageBody[nMessages]};
                for (int i = 0; i < nMessages; i++)
                {
                    logMessageContent += messages[i].Content;

                    // The position is logged counting from one.
                    Log.Debug("#{0}: {1}", i + 1, messages[i]);

                    var message = messages[i];
                    // Messages already Posted or Failed keep their state; all others are stamped
                    // with the target project and queue.
                    if (message.Status != Message.StatusType.Posted && message.Status != Message.StatusType.Failed)
                    {
                        message.MarkPosted(projectId, queueName);
                    }

                    // Each body starts with a header of the form "=?media_type:<type><subtype>?=",
                    // followed by the payload.
                    messageBodies.Bodies[i] = new MessageBody {Body = "=?media_type:" + messageFormat.ToMediaType()};
                    // For a file base URL no encoding is used; once set to None, every later
                    // message in the loop also stays unencoded.
                    if (_httpClient.BaseUrl.IsFile)
                        encodingScheme = EncodingScheme.None;
                    if (encodingScheme != EncodingScheme.None)
                        messageBodies.Bodies[i].Body += encodingScheme.ToMediaSubtype();
                    messageBodies.Bodies[i].Body += "?=";
                    // Without encoding, the Message object itself is appended through its string
                    // conversion; otherwise its Content is encoded with the chosen scheme.
                    if (encodingScheme == EncodingScheme.None)
                        messageBodies.Bodies[i].Body += message; 
                    else
                        messageBodies.Bodies[i].Body += MessageEncoder.EncodeMessage(encodingScheme, message.Content); 
                }

                // All bodies go into one JSON document, so the whole batch is sent in a single
                // POST.
                var body = JsonConvert.SerializeObject(messageBodies);
                // Stays null unless the response is read, and the finally block uses that null to
                // decide whether to mark failures.
                PostMessagesResponse returnValue = null;
                // Keeps the value Unknown unless a ServerErrorException supplies a reason.
                var failureReason = Unknown;

                try
                {
                    // First, mark all messages as Sending
                    foreach (var message in messages)
                    {
                        // Every message is Sending before the request starts, so listeners see the
                        // whole batch move at once.
                        message.MarkSending();
                    }
                    RaiseStatusChangedEvent(messages);

                    Log.Data(logMessageContent);
                    // Headers are passed only to this request; the other operations send none.
                    var response = await RetryPolicy.ExecuteAsync(
                        () => _httpClient.PostAsync(endpoint, body, headers, cancellationToken),
                        cancellationToken);

                    returnValue = JsonConvert.DeserializeObject<PostMessagesResponse>(response.ResponseData);

                    // The log line now records the parsed response after an arrow.
                    logMessageContent = $"<-{returnValue}";
                    Log.Data(logMessageContent);

                    // Second, revert from Sending to Sent (or intermediate sent, pending cloud content service) and set message Id
                    if (!BaseUrl.IsFile)
                    {
                        // Ids are matched to messages by position, walking the returned id array.
                        for (int i = 0; i < returnValue.Ids.Length; i++)
                        {
                            messages[i].MarkSent(returnValue.Ids[i]);
                        }
                    }
                    else
                    {
                        foreach (var message in messages)
                        {
                            // A file URL gives no ids, so every message is marked Sent with the
                            // Unknown id.
                            message.MarkSent(Unknown);
                        }
                    }
                    // Second notification: listeners now see Sent states and ids.
                    RaiseStatusChangedEvent(messages);
                }
                catch (ServerErrorException e)
                {
                    // Capture failure reason. Not able to reference message (mark failed, RaiseStatusChangedEvent(messages)) 
                    // since the failure could be outside of the server boundary (then the message Id would not be set) 
                    // although the assumption is that it was an origin server error (e.g. message cound below matrix size 
                    // limit).
                    failureReason = $"{e.ErrorCode} ({(int) e.ErrorCode}): {e.Details}";

                    // Example reason: a size error gives "SizeLimitExceeded (<code number>):
                    // <details>".
                    switch (e.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, e);
                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId, string.Format(Resources.NoProjectWithIdArg1Found, projectId), e);
                        case ServerError.QueueNameNotFound:
                            throw new QueueNotFoundException(projectId, queueName, string.Format(Resources.NoQueueWithNameArg1Found, queueName), e);
                        case ServerError.SizeLimitExceeded:
                            // A size limit error is reported as a bad argument; the server
                            // exception is not kept as the inner exception.
                            throw new ArgumentException(Resources.MaximumNoOfMessagesExceeded, nameof(messages));
                        default:
                            throw;
                    }
                }
                finally
                {
                    // Runs for any exception, including cancellation and network errors; in those
                    // cases failureReason is still Unknown. The marking happens before the
                    // exception reaches the caller, so listeners see Failed first.
                    if (returnValue == null)          // Response to POST is not available (exception thrown); mark as failed
                    {
                        foreach (var message in messages)
                        {
                            message.MarkFailed(failureReason);
                        }
                        RaiseStatusChangedEvent(messages);
                    }
                }

                // Reached only after a response was read, so the value returned here is never the
                // null seen in the finally block.
                return returnValue;
            }
        }

        /// <summary>
        /// Collects the events from local message list and uses <see cref="StatusChanged"/> to deliver them to callers.
        /// </summary>
        private void RaiseStatusChangedEvent(ICollection<Message> messages)
        {
            // Copied to a local so that an unsubscribe on another thread between the check and the
            // call cannot leave a null delegate.
            var handler = StatusChanged;

            // No event is raised when nobody listens or the batch is empty.
            if (handler == null || !messages.Any()) return;
                                                                     
            using (Log.DebugScope($"RestApi raising StatusChanged event on {messages.Count} message(s)"))
            {
                try
                {
                    // The same message collection is handed to listeners, so they see the objects
                    // whose state just changed.
                    handler.Invoke(this, new StatusChangedEventArgs(messages));
                }
                catch (Exception e)
                {
                    // A listener exception is logged and swallowed, so a faulty handler cannot
                    // break posting or the failure marking in the finally block.
                    Log.Warn("Uncaught exception in PdsmqRestApi StatusChanged event handler:");
                    Log.Warn(e);

                    // When debugging, stops here so the handler exception can be inspected.
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();
                }
            }
        }
    }
}
