/*
 * Exercises PdsmqRestApi end to end. One shared project, queue and message scenario runs both
 * against a TestServer over HTTP and against the in-process mock base URL. Other tests cover a
 * file base URL that writes the request instead of sending it, masking of the token in
 * HttpClient.ToString, mapping of server errors to typed exceptions, and HttpRetryPolicy behaviour
 * for transient, non-transient and canceled calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Communication;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Media;
using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;
using Xunit;

namespace IXVEVO.Pdsmq.Tests
{
    public class RestApiTests
    {
        /// <summary>
        /// Shared bearer token given both to TestServer and to the clients; the server tests pass
        /// only while the two match.
        /// </summary>
        private const string Token = "test-token";

        /// <summary>
        /// The steps depend on each other's state: the queue needs the project, the fetch needs the
        /// posted ids, and the final second delete must return false because the project is already
        /// gone.
        /// </summary>
        private static async Task ProjectsQueuesAndMessages(PdsmqRestApi api)
        {
            Assert.NotNull((await api.BindAsync()).Epoch);
            var project = await api.CreateProjectAsync("metrics");
            Assert.Contains(await api.GetProjectsAsync(), p => p.ProjectId == project.ProjectId && p.ProjectName == "metrics");
            await api.CreateQueueAsync(project.ProjectId, "events");
            Assert.Equal("events", (await api.GetQueuesAsync(project.ProjectId)).Single().QueueName);

            // One JSON body and one plain body are posted together; the test expects two ids back,
            // each message marked Sent, and MessageId filled in on the objects themselves.
            var messages = new List<Message> {new Message("{\"n\":1}"), new Message("plain two")};
            var posted = await api.PostMessagesAsync(project.ProjectId, "events", messages, messageFormat: MessageFormat.Json);
            Assert.Equal(2, posted.Ids.Length);
            Assert.All(messages, m => Assert.Equal(Message.StatusType.Sent, m.Status));
            var back = await api.GetMessageByIdAsync(project.ProjectId, "events", messages[1].MessageId);
            Assert.Equal("plain two", back.Body);
            Assert.Equal(messages[1].MessageId, back.Id);
            // An unknown id is expected to yield null rather than an exception.
            Assert.Null(await api.GetMessageByIdAsync(project.ProjectId, "events", "no-such-id"));

            Assert.True(await api.DeleteQueueAsync(project.ProjectId, "events"));
            // Once the queue is deleted, its info lookup must return null.
            Assert.Null(await api.GetQueueInfoAsync(project.ProjectId, "events"));
            Assert.True(await api.DeleteProjectAsync(project.ProjectId));
            Assert.False(await api.DeleteProjectAsync(project.ProjectId));
        }

        [Fact]
        public async Task ProjectsQueuesAndMessages_OverHttp()
        {
            // The using block disposes the server after the scenario, even when an assertion
            // throws.
            using (var server = TestServer.Start(Token))
            {
                await ProjectsQueuesAndMessages(new PdsmqRestApi(server.BaseUrl, Token));
            }
        }

        [Fact]
        public async Task ProjectsQueuesAndMessages_InProcessMock()
        {
            // MockBaseUrl starts no server, yet the same scenario must pass unchanged.
            await ProjectsQueuesAndMessages(new PdsmqRestApi(PdsmqRestApi.MockBaseUrl, Token));
        }

        [Fact]
        public async Task FileBaseUrl_WritesThePayloadToAFileInsteadOfSending()
        {
            // A GUID in the name avoids clashes between runs; the finally block deletes the file
            // even when an assertion fails.
            var file = $"pdsmq-payload-{Guid.NewGuid():N}.txt";
            try
            {
                // A file URI as base URL makes the client write the request into that file instead
                // of sending it.
                var api = new PdsmqRestApi(new Uri(System.IO.Path.Combine(System.IO.Path.GetTempPath(), file)), Token);
                var message = new Message("{\"record\":{\"pages\":\"42\"},\"kind\":\"ledm\"}");
                await api.PostMessagesAsync("project", "events", new[] {message}, messageFormat: MessageFormat.Json);

                Assert.Equal(Message.StatusType.Sent, message.Status);
                var written = System.IO.File.ReadAllText(file);
                // The written request must start with the file URI, append the resource path to
                // the file name, carry the bearer header and render the nested record as pages=42.
                Assert.StartsWith("file:///", written);
                Assert.Contains(file + "/projects/project/queues/events/messages", written);
                Assert.Contains("Bearer " + Token, written);
                Assert.Contains("pages=42", written);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void HttpClient_ToString_MasksTheToken()
        {
            // ToString must not reveal the raw token passed to the constructor.
            var text = new HttpClient(new Uri("http://127.0.0.1/"), "secret-token", "agent").ToString();

            Assert.DoesNotContain("secret-token", text);
        }

        [Fact]
        public async Task ServerErrors_MapToTheLibrarysExceptions()
        {
            using (var server = TestServer.Start(Token))
            {
                var api = new PdsmqRestApi(server.BaseUrl, Token);
                var project = await api.CreateProjectAsync("metrics");
                // A repeated name maps to ObjectExistsException, a name with a space and slash to
                // InvalidNameException, and a queue in a missing project to
                // ProjectNotFoundException.
                await Assert.ThrowsAsync<ObjectExistsException>(() => api.CreateProjectAsync("metrics"));
                await Assert.ThrowsAsync<InvalidNameException>(() => api.CreateProjectAsync("no spaces/allowed"));
                await Assert.ThrowsAsync<ProjectNotFoundException>(() => api.CreateQueueAsync("missing", "events"));

                var message = new Message("lost");
                // Besides throwing, a failed post must mark the message Failed, with a reason that
                // starts with the server's error code.
                await Assert.ThrowsAsync<QueueNotFoundException>(
                    () => api.PostMessagesAsync(project.ProjectId, "missing", new[] {message}));
                Assert.Equal(Message.StatusType.Failed, message.Status);
                Assert.StartsWith("QueueNameNotFound", message.FailureReason);
            }
        }

        [Fact]
        public async Task WrongToken_IsAccessDenied()
        {
            using (var server = TestServer.Start(Token))
            {
                // A real server rejects a wrong token, and the mock rejects its own
                // InvalidAuthToken, both as AccessDeniedException.
                await Assert.ThrowsAsync<AccessDeniedException>(() => new PdsmqRestApi(server.BaseUrl, "wrong").BindAsync());
            }
            await Assert.ThrowsAsync<AccessDeniedException>(
                () => new PdsmqRestApi(PdsmqRestApi.MockBaseUrl, PdsmqRestApi.InvalidAuthToken).GetProjectsAsync());
        }

        /// <summary>
        /// Short 20ms fixed intervals keep the retry tests fast.
        /// </summary>
        private static HttpRetryPolicy Policy(int retries) =>
            new HttpRetryPolicy(new HttpTransientErrorClassifier(), new FixedIntervalStrategy(retries, TimeSpan.FromMilliseconds(20)));

        [Fact]
        public async Task Retry_TransientFailureIsRetried_OthersAreNot()
        {
            // With two retries, 503 fails on attempts 1 and 2 and attempt 3 succeeds, so Retrying
            // fires with counts 1 and 2.
            var policy = Policy(2);
            var retries = new List<int>();
            policy.Retrying += (s, e) => retries.Add(e.CurrentRetryCount);

            var attempts = 0;
            var result = await policy.ExecuteAsync(() =>
                ++attempts < 3 ? throw new HttpRequestExceptionWithStatus(HttpStatusCode.ServiceUnavailable) : Task.FromResult("ok"));
            Assert.Equal("ok", result);
            Assert.Equal(new[] {1, 2}, retries);

            attempts = 0;
            await Assert.ThrowsAsync<HttpRequestExceptionWithStatus>(() => policy.ExecuteAsync(async () =>
            {
                attempts++;
                throw new HttpRequestExceptionWithStatus(HttpStatusCode.GatewayTimeout);
            }));
            // A 504 is retried too: 1 attempt plus 2 retries gives 3, after which the exception is
            // rethrown.
            Assert.Equal(3, attempts);

            attempts = 0;
            await Assert.ThrowsAsync<HttpRequestExceptionWithStatus>(() => policy.ExecuteAsync(async () =>
            {
                attempts++;
                throw new HttpRequestExceptionWithStatus(HttpStatusCode.InternalServerError);
            }));
            // A 500 is not treated as transient, so it is thrown after the single attempt.
            Assert.Equal(1, attempts);
        }

        [Fact]
        public async Task Retry_StopsWhenCanceled()
        {
            // firstFastRetry false makes even the first retry wait the full 30s, so the 200ms
            // cancellation lands inside that wait.
            var policy = new HttpRetryPolicy(new HttpTransientErrorClassifier(),
                new FixedIntervalStrategy(null, 5, TimeSpan.FromSeconds(30), firstFastRetry: false));
            var attempts = 0;
            using (var cancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(200)))
            {
                // ThrowsAnyAsync also accepts TaskCanceledException, which derives from
                // OperationCanceledException.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => policy.ExecuteAsync(async () =>
                {
                    attempts++;
                    throw new HttpRequestExceptionWithStatus(HttpStatusCode.ServiceUnavailable);
                }, cancellation.Token));
            }
            // Cancellation during the delay must stop the policy before any second attempt.
            Assert.Equal(1, attempts);
        }
    }
}
