/*
 * Exercises a buffered message-queue client end to end: creating projects and queues, binding
 * topics, posting messages and flushing them to the server. Most tests build a client against the
 * mock base URL through NewClient. NewClientAndTopicAsync also creates a project, a queue and a
 * plain-format topic bound to that queue. Each test owns its client and disposes it with using, so
 * no client state crosses tests. The last test starts a local test server and adds a retry policy,
 * so that a client written to XML and read back can still reach that same server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using IXVEVO.PdsmqOldManaged.Core.Client;
using IXVEVO.PdsmqOldManaged.Core.Client.Buffered;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Media;
using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;
using Xunit;

namespace IXVEVO.Pdsmq.Tests
{
    public class ClientTests
    {
        /// <summary>
        /// Builds a client aimed at the mock base URL with a fixed token, app name and version; the
        /// caller owns the result and must dispose it.
        /// </summary>
        private static BufferedClient NewClient()
        {
            return new BufferedClient(new ClientOptions
            {
                ServerUrl = PdsmqRestApi.MockBaseUrl,
                ValidationToken = "token",
                AppName = "ClientTests",
                AppVersion = "1.0"
            });
        }

        /// <summary>
        /// The queue is created before the topic is bound because posting to a queue that does not
        /// exist ends in a failed send, as the failed-send test shows. The tuple also returns the
        /// client so the caller can dispose it.
        /// </summary>
        private static async Task<(BufferedClient Client, AbstractTopic Topic)> NewClientAndTopicAsync()
        {
            var client = NewClient();
            var project = await client.CreateProjectAsync("demo");
            await client.CreateQueueAsync(project.ProjectId, "events");
            return (client, client.BindTopic(project.ProjectId, "events", MessageFormat.Plain));
        }

        [Fact]
        public async Task CreatedProjectAndQueue_AreListed()
        {
            using (var client = NewClient())
            {
                var project = await client.CreateProjectAsync("demo");
                var queue = await client.CreateQueueAsync(project.ProjectId, "events");

                // The assertion expects exactly one project name, so a new client against the mock
                // must start with no projects.
                Assert.Equal(new[] {"demo"}, (await client.GetProjectListAsync()).Select(p => p.ProjectName));
                Assert.Equal(new[] {queue.QueueId},
                    (await client.GetQueueListAsync(project.ProjectId)).Select(q => q.QueueId));
                Assert.Equal("events", (await client.GetQueueInfoAsync(project.ProjectId, "events")).QueueName);
            }
        }

        [Fact]
        public async Task PostedMessages_ReachTheQueueOnFlush_AndReportEachStatusToTheTopic()
        {
            var (client, topic) = await NewClientAndTopicAsync();
            using (client)
            {
                var statuses = new List<Message.StatusType>();
                // One event can carry several messages, so the handler adds each message's status
                // in arrival order, and the final assertion checks that order.
                topic.StatusChanged += (sender, e) => statuses.AddRange(e.Messages.Select(m => m.Status));

                var messages = new List<Message>();
                foreach (var content in new[] {"one", "two", "three"})
                    messages.Add(await topic.PostAsync(content));

                // FlushAsync returns true here because all three messages were sent. The paused
                // and failed tests expect false when something was left unsent or failed.
                Assert.True(await client.FlushAsync());
                Assert.All(messages, m => Assert.Equal(Message.StatusType.Sent, m.Status));
                Assert.Equal(new[] {"one", "two", "three"}, await Task.WhenAll(messages.Select(async m =>
                    (await client.GetMessageAsync(topic.TopicId.ProjectId, "events", m.MessageId)).Content)));
                // The expected sequence is grouped by phase, not by message: all three messages
                // become Posted, then all three become Sending, then all three become Sent, nine
                // statuses in total.
                Assert.Equal(
                    Enumerable.Repeat(Message.StatusType.Posted, 3)
                        .Concat(Enumerable.Repeat(Message.StatusType.Sending, 3))
                        .Concat(Enumerable.Repeat(Message.StatusType.Sent, 3)),
                    statuses);
            }
        }

        [Fact]
        public async Task Paused_SendsNothing_AndResumeWhileOptedIn_SendsWhatWaits()
        {
            var (client, topic) = await NewClientAndTopicAsync();
            using (client)
            {
                // Pausing before posting keeps the message in the buffer, so the flush below
                // delivers nothing and returns false.
                client.Pause();
                var message = await topic.PostAsync("waiting");

                Assert.False(await client.FlushAsync());
                Assert.Equal(Message.StatusType.Posted, message.Status);

                client.Resume();    // not opted in: ignored
                Assert.True(client.Paused);

                // Resume only takes effect once the user has opted in.
                client.UserHasOptedIn = true;
                client.Resume();
                Assert.False(client.Paused);
                // The test does not await the send that follows Resume. It polls every 50 ms for
                // up to 40 tries, about two seconds, before it checks the status.
                for (var i = 0; i < 40 && message.Status != Message.StatusType.Sent; i++)
                    await Task.Delay(50);
                Assert.Equal(Message.StatusType.Sent, message.Status);
            }
        }

        [Fact]
        public async Task FailedSend_MarksMessagesFailed_FlushReportsItAndTheyLeaveTheBuffer()
        {
            using (var client = NewClient())
            {
                var project = await client.CreateProjectAsync("demo");
                // No queue named missing was ever created, so sending to it fails. This BindTopic
                // call passes no format argument.
                var topic = client.BindTopic(project.ProjectId, "missing");
                var message = await topic.PostAsync("{}");

                Assert.False(await client.FlushAsync());
                Assert.Equal(Message.StatusType.Failed, message.Status);
                // The second flush returns true because the failed message left the buffer once
                // the first flush reported it.
                Assert.True(await client.FlushAsync());
            }
        }

        [Fact]
        public void BindTopic_ReturnsTheBoundTopic_AndRefusesAnotherFormat()
        {
            using (var client = NewClient())
            {
                var topic = client.BindTopic("project", "queue", MessageFormat.Json);

                // Binding the same project, queue and format again returns the same instance.
                // Asking for a different format on that pair throws NotSupportedException.
                Assert.Same(topic, client.BindTopic("project", "queue", MessageFormat.Json));
                Assert.Throws<NotSupportedException>(() => client.BindTopic("project", "queue", MessageFormat.Xml));
            }
        }

        [Fact]
        public async Task SerializeState_NamesTheOptions_AndARestoredClientSendsWhatWasBuffered()
        {
            // The local test server accepts the same token, and its URL is written into the
            // serialized state, so the restored client can reach it.
            using (var server = TestServer.Start("token"))
            using (var client = new BufferedClient(new ClientOptions
                   {
                       ServerUrl = server.BaseUrl, ValidationToken = "token", AppName = "ClientTests",
                       RetryPolicy = new HttpRetryPolicy(new HttpTransientErrorClassifier(), new ExponentialBackoffStrategy())
                   }))
            {
                var project = await client.CreateProjectAsync("demo");
                await client.CreateQueueAsync(project.ProjectId, "events");
                // Pausing keeps the posted message in the buffer, so the message is part of the
                // serialized state.
                client.Pause();
                await client.BindTopic(project.ProjectId, "events").PostAsync("buffered");

                var xml = client.SerializeState();
                Assert.Contains("ClientTests", xml);
                Assert.Contains(server.BaseUrl.ToString(), xml);

                // The state is read back through the AbstractClient base type. The restored client
                // is disposed on its own, inside the original client's scope.
                using (var restored = (AbstractClient) new DataContractSerializer(typeof(AbstractClient))
                           .ReadObject(XmlReader.Create(new StringReader(xml))))
                {
                    Assert.True(restored.Paused);
                    var sent = new List<Message>();
                    // The handler collects only Sent messages, so Single proves that exactly one
                    // message, the buffered one, was delivered by the restored client.
                    restored.BindTopic(project.ProjectId, "events").StatusChanged += (sender, e) =>
                        sent.AddRange(e.Messages.Where(m => m.Status == Message.StatusType.Sent));
                    restored.UserHasOptedIn = true;
                    restored.Resume();

                    Assert.True(await restored.FlushAsync());
                    Assert.Equal("buffered",
                        (await restored.GetMessageAsync(project.ProjectId, "events", sent.Single().MessageId)).Content);
                }
            }
        }
    }
}
