/*
 * Answers the REST client's HTTP calls in process, without a network. Each verb hands its method,
 * path and body to RequestAsync, which checks the auth token, turns the path into a route and,
 * under one lock, dispatches to helpers that read or change the projects, queues and messages this
 * instance keeps. Results go back as JSON in an HttpResponse, with Created for POST routes and OK
 * for the rest. Every server error is thrown as a ServerErrorException instead of being returned
 * as a status code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
using IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels;
using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Communication
{
    /// <summary>
    /// An in-process emulation of the message-queue server, used by <see cref="PdsmqRestApi"/> for
    /// <see cref="PdsmqRestApi.MockBaseUrl"/>. It answers the routes PdsmqRestApi calls over
    /// projects, queues and messages kept in memory by this instance, and raises the server's
    /// errors as <see cref="ServerErrorException"/>.
    /// </summary>
    internal sealed class HttpClientMock : IHttpClient
    {
        private static readonly LogHelper Log = new LogHelper(typeof(HttpClientMock).FullName);

        /// <summary>
        /// Project and queue names: 1 to 64 letters, digits, '_', '-' or '.'.
        /// </summary>
        private static readonly Regex NameRegex = new Regex(@"\A[A-Za-z0-9_.\-]{1,64}\z", RegexOptions.Compiled);

        /// <summary>
        /// A message body as PdsmqRestApi builds it: "=?media_type:" + media type + optional ".b64"
        /// + "?=" + payload.
        /// </summary>
        private static readonly Regex MessageBodyRegex = new Regex(
            @"\A=\?media_type:(?<mediaType>[^?]+?)(?<base64>\.b64)?\?=(?<payload>.*)\z",
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Guards _projects and every queue and message list beneath it; RequestAsync holds it for
        /// the whole dispatch, so requests are handled one at a time.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// The root of all stored state, in creation order; projects are found by id, not by
        /// position.
        /// </summary>
        private readonly List<Project> _projects = new List<Project>();

        internal HttpClientMock(Uri baseUrl, string authToken, string userAgent, HttpRetryPolicy retryPolicy)
        {
            // An empty token is masked as well; only null is logged as null.
            using (Log.DebugMethod($"baseUrl={baseUrl}, authToken={(authToken == null ? null : "***")}, userAgent={userAgent}, retryPolicy={retryPolicy}"))
            {
                BaseUrl = baseUrl;
                AuthToken = authToken;
                UserAgent = userAgent;
                RetryPolicy = retryPolicy;
            }
        }

        public string AuthToken { get; }
        public Uri BaseUrl { get; }
        public HttpRetryPolicy RetryPolicy { get; }
        public string UserAgent { get; }

        #region IHttpClient Members

        /// <summary>
        /// Headers are ignored by every verb; DELETE and GET pass no body.
        /// </summary>
        public Task<IHttpResponse> DeleteAsync(Uri endpoint, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"endpoint={endpoint}"))
            {
                return RequestAsync("DELETE", endpoint, null, cancellationToken);
            }
        }

        public Task<IHttpResponse> GetAsync(Uri endpoint, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"endpoint={endpoint}"))
            {
                return RequestAsync("GET", endpoint, null, cancellationToken);
            }
        }

        public Task<IHttpResponse> PostAsync(Uri endpoint, string body, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"endpoint={endpoint}, body={body}"))
            {
                return RequestAsync("POST", endpoint, body, cancellationToken);
            }
        }

        public Task<IHttpResponse> PutAsync(Uri endpoint, string body, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"endpoint={endpoint}, body={body}"))
            {
                return RequestAsync("PUT", endpoint, body, cancellationToken);
            }
        }

        #endregion

        public override string ToString()
        {
            return $"{{HttpClientMock: BaseUrl={BaseUrl}, AuthToken={AuthToken}, UserAgent={UserAgent}, RetryPolicy={RetryPolicy}}}";
        }

        /// <summary>
        /// The method never awaits, so it finishes synchronously, but being async it puts every
        /// exception, cancellation included, into the returned task rather than throwing it to the
        /// caller.
        /// </summary>
        private async Task<IHttpResponse> RequestAsync(string method, Uri endpoint, string body, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The token checks come before routing, so a missing token gives TokenMissing even for
            // a path that does not exist.
            if (string.IsNullOrEmpty(AuthToken))
                throw new ServerErrorException(ServerError.TokenMissing);
            if (AuthToken == PdsmqRestApi.InvalidAuthToken)
                throw new ServerErrorException(ServerError.TokenError);

            // The route is the method and the path, with each project id, queue name and message
            // id (every second segment under /projects) replaced by "*".
            var segments = endpoint.OriginalString.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries)
                                                  .Select(Uri.UnescapeDataString)
                                                  .ToArray();
            // Only paths that start with "projects" have their ids starred; "service/bind" is
            // matched literally.
            var underProjects = segments.Length > 0 && segments[0] == "projects";
            var route = method + " /" + string.Join("/", segments.Select((s, i) => underProjects && i % 2 == 1 ? "*" : s));

            lock (_lock)
            {
                switch (route)
                {
                    case "GET /service/bind":
                        // Epoch is the current Unix time in seconds, sent as a string.
                        return Answer(HttpStatusCode.OK, new BindResponse
                        {
                            Client = UserAgent,
                            Epoch = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
                            Url = BaseUrl.ToString()
                        });
                    case "GET /projects":
                        return Answer(HttpStatusCode.OK, _projects.Select(p => p.ToResponse()).ToArray());
                    case "POST /projects":
                        return Answer(HttpStatusCode.Created, CreateProject(body));
                    case "DELETE /projects/*":
                        // FindProject throws ProjectIdNotFound for an unknown id, so Remove always
                        // has a target; the project's queues and messages go with it.
                        _projects.Remove(FindProject(segments[1]));
                        return Answer(HttpStatusCode.OK, new GenericResponse {Message = "OK"});
                    case "GET /projects/*/queues":
                        return Answer(HttpStatusCode.OK, FindProject(segments[1]).Queues.Select(q => q.ToResponse()).ToArray());
                    case "POST /projects/*/queues":
                        return Answer(HttpStatusCode.Created, CreateQueue(FindProject(segments[1]), body));
                    case "GET /projects/*/queues/*":
                        // Queues are addressed by name within the project, and an unknown project
                        // fails with ProjectIdNotFound before the queue is searched.
                        return Answer(HttpStatusCode.OK, FindQueue(segments[1], segments[3]).ToResponse());
                    case "DELETE /projects/*/queues/*":
                        FindProject(segments[1]).Queues.Remove(FindQueue(segments[1], segments[3]));
                        return Answer(HttpStatusCode.OK, new GenericResponse {Message = "OK"});
                    case "POST /projects/*/queues/*/messages":
                        return Answer(HttpStatusCode.Created, PostMessages(FindQueue(segments[1], segments[3]), body));
                    case "GET /projects/*/queues/*/messages/*":
                        // The lookup stays within the queue, so an id stored under another queue
                        // gives MessageIdInvalid.
                        return Answer(HttpStatusCode.OK, GetMessageById(FindQueue(segments[1], segments[3]), segments[5]));
                    default:
                        // A known path with the wrong method also ends here.
                        throw new ServerErrorException(ServerError.RouteNotFound);
                }
            }
        }

        private static IHttpResponse Answer(HttpStatusCode statusCode, object response)
        {
            return new HttpResponse(statusCode, JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// A null body, malformed JSON and the JSON literal null all end in PostBodyError.
        /// </summary>
        private static T ReadBody<T>(string body) where T : class
        {
            T request = null;
            try
            {
                if (body != null)
                    request = JsonConvert.DeserializeObject<T>(body);
            }
            catch (JsonException)
            {
            }

            if (request == null)
                throw new ServerErrorException(ServerError.PostBodyError);
            return request;
        }

        private static string ValidName(string name)
        {
            // For example, "my project" fails on its space, and a 65-character name fails on
            // length.
            if (name == null || !NameRegex.IsMatch(name))
                throw new ServerErrorException(ServerError.NameInvalid);
            return name;
        }

        private Project FindProject(string projectId)
        {
            var project = _projects.FirstOrDefault(p => p.Id == projectId);
            if (project == null)
                throw new ServerErrorException(ServerError.ProjectIdNotFound);
            return project;
        }

        private Queue FindQueue(string projectId, string queueName)
        {
            var queue = FindProject(projectId).Queues.FirstOrDefault(q => q.Name == queueName);
            if (queue == null)
                throw new ServerErrorException(ServerError.QueueNameNotFound);
            return queue;
        }

        private ProjectResponse CreateProject(string body)
        {
            var name = ValidName(ReadBody<CreateProjectRequest>(body).ProjectName);
            // Names are unique across projects under ordinal comparison; a duplicate gives
            // ObjectAlreadyExists. The project is then addressed by its generated id, not its
            // name.
            if (_projects.Any(p => p.Name == name))
                throw new ServerErrorException(ServerError.ObjectAlreadyExists);

            var project = new Project {Id = NewId(), Name = name};
            _projects.Add(project);
            return project.ToResponse();
        }

        private static QueueResponse CreateQueue(Project project, string body)
        {
            var name = ValidName(ReadBody<CreateQueueRequest>(body).QueueName);
            // Queue names need to be unique only within their own project.
            if (project.Queues.Any(q => q.Name == name))
                throw new ServerErrorException(ServerError.ObjectAlreadyExists);

            var queue = new Queue {Id = NewId(), Name = name, Project = project};
            project.Queues.Add(queue);
            return queue.ToResponse();
        }

        private static PostMessagesResponse PostMessages(Queue queue, string body)
        {
            var bodies = ReadBody<MessageBodies>(body).Bodies;
            // A missing bodies list is refused, but an empty list stores nothing and answers with
            // an empty Ids array.
            if (bodies == null)
                throw new ServerErrorException(ServerError.PostBodyError);

            // Every body is read before any is stored, so a bad body stores none of the batch.
            var messages = bodies.Select(b => ReadMessage(b?.Body)).ToList();
            queue.Messages.AddRange(messages);
            // The ids come back in the same order as the bodies in the request.
            return new PostMessagesResponse {Ids = messages.Select(m => m.Id).ToArray()};
        }

        private static StoredMessage ReadMessage(string body)
        {
            // A null body is matched as an empty string, which fails the pattern. For
            // "=?media_type:text/plain?=hello" the media type is "text/plain" and the payload is
            // "hello"; with "text/plain.b64" the lazy group stops before ".b64", so the media type
            // is still "text/plain" and the payload is decoded.
            var match = MessageBodyRegex.Match(body ?? "");
            if (!match.Success)
                throw new ServerErrorException(ServerError.PostBodyError);

            var payload = match.Groups["payload"].Value;
            if (match.Groups["base64"].Success)
            {
                try
                {
                    // Invalid Base64 raises FormatException, reported as PostBodyError; the
                    // decoded bytes are stored as UTF-8 text.
                    payload = Encoding.UTF8.GetString(Convert.FromBase64String(payload));
                }
                catch (FormatException)
                {
                    throw new ServerErrorException(ServerError.PostBodyError);
                }
            }

            return new StoredMessage {Id = NewId(), MediaType = match.Groups["mediaType"].Value, Body = payload};
        }

        private static GetMessageByIdResponse GetMessageById(Queue queue, string messageId)
        {
            var message = queue.Messages.FirstOrDefault(m => m.Id == messageId);
            if (message == null)
                throw new ServerErrorException(ServerError.MessageIdInvalid);

            // The envelope carries only the media type that was stored with the message.
            return new GetMessageByIdResponse
            {
                Body = message.Body,
                Envelope = new Envelope {MediaType = message.MediaType},
                Id = message.Id
            };
        }

        private static string NewId()
        {
            // The "N" format gives 32 hex digits with no hyphens, which also pass NameRegex.
            return Guid.NewGuid().ToString("N");
        }

        #region stored objects

        private sealed class Project
        {
            public string Id;
            public string Name;
            public readonly List<Queue> Queues = new List<Queue>();

            public ProjectResponse ToResponse() => new ProjectResponse {ProjectId = Id, ProjectName = Name};
        }

        private sealed class Queue
        {
            public string Id;
            public string Name;
            /// <summary>
            /// The back-reference lets ToResponse report the owning project's id.
            /// </summary>
            public Project Project;
            public readonly List<StoredMessage> Messages = new List<StoredMessage>();

            public QueueResponse ToResponse() => new QueueResponse
            {
                ProjectId = Project.Id,
                QueueId = Id,
                QueueName = Name,
                UniqueName = $"{Project.Id}.{Name}"
            };
        }

        private sealed class StoredMessage
        {
            public string Id;
            public string MediaType;
            public string Body;
        }

        #endregion stored objects
    }
}
