using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.Client.Buffered;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
using IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels;
using IXVEVO.PdsmqOldManaged.Properties;
using Media = IXVEVO.PdsmqOldManaged.Core.RestApi.Media;
using Communication = IXVEVO.PdsmqOldManaged.Core.RestApi.Communication;

namespace IXVEVO.PdsmqOldManaged.Core.Client
{
    [KnownType(typeof(BufferedClient))]
    [DataContract(IsReference = true)]
    public abstract class AbstractClient : IDisposable
    {
        private static readonly LogHelper Log = new LogHelper(typeof(AbstractClient).FullName);

        public const int DefaultFlushTimeoutMsec = 10000;

        [DataMember(Name = nameof(Options))]
        private readonly ClientOptions _options;

        [DataMember(Name = nameof(UserHasOptedIn))]
        private bool _userHasOptedIn;

        public abstract bool Paused { get; }

        public ClientOptions Options => new ClientOptions(_options);

        [DataMember]
        internal TopicDictionary TopicDictionary { get; private set; }

        public bool UserHasOptedIn
        {
            get => _userHasOptedIn;
            set
            {
                var shouldNotify = _userHasOptedIn != value;
                _userHasOptedIn = value;
                if (shouldNotify) OnUserHasOptedInChanged();
            }
        }

        protected bool IsDisposed { get; private set; }

        internal IPdsmqRestApi RestApi { get; private set; }

        protected AbstractClient(ClientOptions options)
        {
            using (Log.DebugMethod($"{nameof(options)}={options}"))
            {
                OnDeserializing(default(StreamingContext));

                _options = ThrowIf.ParamNull(options, nameof(options));

                RestApi = PdsmqRestApiFrom(options);
                RestApi.StatusChanged += OnStatusChanged;
            }
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            IsDisposed = true;
        }

        #endregion IDisposable implementation

        public AbstractTopic BindTopic(string projectId, string queueName,
            Media.MessageFormat messageFormat = Media.MessageFormat.Json)
        {
            using (Log.DebugMethod(
                $"{nameof(projectId)}={projectId}, {nameof(queueName)}={queueName}, {nameof(messageFormat)}={messageFormat}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                var topicId = new TopicId(projectId, queueName);

                var topic = TopicDictionary.Lookup(topicId);
                if (topic == null)
                {
                    topic = TopicFactory(topicId, messageFormat);
                    TopicDictionary.Add(topic);
                }
                else if (topic.MessageFormat != messageFormat)
                    throw new NotSupportedException(
                        string.Format(Resources.PreviouslyBoundTopicArg1CannotBeChangedToFormatArg2,
                            topic,
                            messageFormat)
                    );

                return topic;
            }
        }

        public async Task<ProjectInfo> CreateProjectAsync(string projectName)
        {
            using (Log.DebugMethod($"{nameof(projectName)}={projectName}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                ThrowIf.ParamNull(projectName, nameof(projectName));

                try
                {
                    var response = await RestApi.CreateProjectAsync(projectName).ConfigureAwait(false);

                    Log.Debug("New project '{0}' created successfully:", projectName);
                    Log.Debug("{0}", response);

                    return new ProjectInfo(response.ProjectId, response.ProjectName);
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to create new project '{0}':", projectName);
                    Log.Warn(ex);
                    throw;
                }
                catch (InvalidNameException ex)
                {
                    Log.Warn("Project name '{0}' is blank, too long, or contains invalid characters:", projectName);
                    Log.Warn(ex);
                    throw;
                }
                catch (ObjectExistsException ex)
                {
                    Log.Warn("A project named \"{0}\" already exists on the server:", projectName);
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred creating new project:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred creating new project:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public async Task<QueueInfo> CreateQueueAsync(string projectId, string queueName)
        {
            using (Log.DebugMethod($"{nameof(projectId)}={projectId}, {nameof(queueName)}={queueName}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                var topicId = new TopicId(projectId, queueName);

                try
                {
                    var response = await RestApi.CreateQueueAsync(topicId.ProjectId, topicId.QueueName)
                        .ConfigureAwait(false);

                    Log.Debug("New queue '{0}' created successfully:", queueName);
                    Log.Debug("{0}", response);

                    return new QueueInfo(response.QueueId, response.QueueName, response.ProjectId,
                        response.UniqueName);
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to create new queue '{0}':", queueName);
                    Log.Warn(ex);
                    throw;
                }
                catch (InvalidNameException ex)
                {
                    Log.Warn("Queue name '{0}' is blank, too long, or contains invalid characters", queueName);
                    Log.Warn(ex);
                    throw;
                }
                catch (ObjectExistsException ex)
                {
                    Log.Warn("The specified project already contains a queue named \"{0}\"", queueName);
                    Log.Warn(ex);
                    throw;
                }
                catch (ProjectNotFoundException ex)
                {
                    Log.Warn("Failed to create new queue '{0}':", queueName);
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred creating new queue:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred creating new queue:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public async Task<bool> DeleteProjectAsync(string projectId, CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(projectId)}={projectId}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                ThrowIf.ParamNull(projectId, nameof(projectId));

                try
                {
                    return await RestApi.DeleteProjectAsync(projectId, cancellationToken).ConfigureAwait(false);
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to delete a project:");
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred attempting to delete a project:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred attempting to delete a project:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public async Task<bool> DeleteQueueAsync(string projectId, string queueName,
            CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(projectId)}={projectId}, {nameof(queueName)}={queueName}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                var topicId = new TopicId(projectId, queueName);

                try
                {
                    return await RestApi.DeleteQueueAsync(topicId.ProjectId, topicId.QueueName, cancellationToken)
                        .ConfigureAwait(false);
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to delete queue:");
                    Log.Warn(ex);
                    throw;
                }
                catch (QueueNotFoundException ex)
                {
                    Log.Warn("Failed to delete queue:");
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred attempting to delete a queue:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred attempting to delete a queue:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public Task<bool> FlushAsync(int timeoutMsec = DefaultFlushTimeoutMsec,
            CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(timeoutMsec)}={timeoutMsec:#,0} msec"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                return OnFlushAsync(timeoutMsec, cancellationToken);
            }
        }

        public async Task<Message> GetMessageAsync(string projectId, string queueName, string messageId,
            CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod(
                $"{nameof(projectId)}={projectId}, {nameof(queueName)}={queueName}, {nameof(messageId)}={messageId}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                var topicId = new TopicId(projectId, queueName);

                ThrowIf.ParamNull(messageId, nameof(messageId));

                try
                {
                    var response = await RestApi
                        .GetMessageByIdAsync(topicId.ProjectId, topicId.QueueName, messageId, cancellationToken)
                        .ConfigureAwait(false);

                    if (response == null)
                    {
                        Log.Debug("Message with ID {0} not found", messageId);
                        return null;
                    }

                    Log.Debug("Message with ID {0} queried successfully:", messageId);
                    Log.Debug("{0}", response);

                    var msg = new Message(response.Body);
                    msg.MarkPosted(projectId, queueName);
                    msg.MarkSending();
                    msg.MarkSent(response.Id);
                    return msg;
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to query message by ID:");
                    Log.Warn(ex);
                    throw;
                }
                catch (ProjectNotFoundException ex)
                {
                    Log.Warn("Failed to query message by ID:");
                    Log.Warn(ex);
                    throw;
                }
                catch (QueueNotFoundException ex)
                {
                    Log.Warn("Failed to query message by ID:");
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred querying message by ID:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred querying message by ID:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public async Task<ProjectInfoCollection> GetProjectListAsync(CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod())
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                try
                {
                    var responses = await RestApi.GetProjectsAsync(cancellationToken).ConfigureAwait(false);

                    Log.Debug("Successfully queried the list of projects:");
                    Log.Debug($"Responses: [Count={responses.Length:#,0}]");

                    return responses.Select(response =>
                        new ProjectInfo(response.ProjectId, response.ProjectName)).AsProjectInfoCollection();
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to query the list of projects:");
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred querying the list of projects:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred querying the list of projects:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public async Task<QueueInfo> GetQueueInfoAsync(string projectId, string queueName,
            CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(projectId)}={projectId}, {nameof(queueName)}={queueName}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                var topicId = new TopicId(projectId, queueName);

                try
                {
                    var response = await RestApi.GetQueueInfoAsync(topicId.ProjectId, topicId.QueueName,
                        cancellationToken).ConfigureAwait(false);

                    if (response == null)
                    {
                        Log.Debug("A queue named \"{0}\" not found under the specified project", queueName);
                        return null;
                    }

                    Log.Debug("Successfully queried detailed info about a queue:");
                    Log.Debug("{0}", response);

                    return new QueueInfo(response.QueueId, response.QueueName, response.ProjectId,
                        response.UniqueName);
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to query detailed info about a queue:");
                    Log.Warn(ex);
                    throw;
                }
                catch (ProjectNotFoundException ex)
                {
                    Log.Warn("Failed to query detailed info about a queue:");
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred querying detailed info about a queue:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred querying detailed info about a queue:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public async Task<QueueInfoCollection> GetQueueListAsync(string projectId,
            CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(projectId)}={projectId}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                ThrowIf.ParamNull(projectId, nameof(projectId));

                try
                {
                    var responses = await RestApi.GetQueuesAsync(projectId, cancellationToken).ConfigureAwait(false);

                    Log.Debug("Successfully queried a project's list of queues:");
                    Log.Debug($"Responses: [Count={responses.Length:#,0}]");

                    return responses
                        .Select(response => new QueueInfo(response.QueueId, response.QueueName, response.ProjectId,
                            response.UniqueName)).AsQueueInfoCollection();
                }
                catch (AccessDeniedException ex)
                {
                    Log.Warn("Failed to query a project's list of queues:");
                    Log.Warn(ex);
                    throw;
                }
                catch (ProjectNotFoundException ex)
                {
                    Log.Warn("Failed to query a project's list of queues:");
                    Log.Warn(ex);
                    throw;
                }
                catch (HttpRequestException ex)
                {
                    Log.Error("UNHANDLED HttpRequestException occurred querying a project's list of queues:");
                    Log.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error("UNEXPECTED EXCEPTION occurred querying a project's list of queues:");
                    Log.Error(ex);
                    throw;
                }
            }
        }

        public void Pause()
        {
            using (Log.DebugMethod())
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                if (!Paused)
                {
                    OnPause();
                }
            }
        }

        public void Resume()
        {
            using (Log.DebugMethod())
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                if (Paused && UserHasOptedIn)
                {
                    OnResume();
                    return;
                }

                Log.Warn(Paused && !UserHasOptedIn, "Ignoring Resume request, because UserHasOptedIn is false");
            }
        }

        public string SerializeState()
        {
            var builder = new StringBuilder();
            using (var xmlWriter = XmlWriter.Create(builder))
            {
                new DataContractSerializer(typeof(AbstractClient)).WriteObject(xmlWriter, this);
            }

            return builder.ToString();
        }

        protected virtual void Dispose(bool disposing)
        {
            using (Log.DebugMethod($"{nameof(disposing)}={disposing}"))
            {
                TopicDictionary.Dispose();
            }
        }

        protected virtual Task<bool> OnFlushAsync(int timeoutMsec, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        protected abstract void OnPause();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            using (Log.DebugMethod($"{nameof(context)}={context}"))
            {
                if (_options == null)
                    throw new InvalidOperationException("Invalid object state after deserialization");

                RestApi = PdsmqRestApiFrom(_options);
                RestApi.StatusChanged += OnStatusChanged;
            }
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            using (Log.DebugMethod($"{nameof(context)}={context}"))
            {
                TopicDictionary = new TopicDictionary();
            }
        }

        protected virtual void OnUserHasOptedInChanged()
        {
        }

        protected abstract void OnResume();

        private void OnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            var dictionary = new Dictionary<TopicId, IList<Message>>();
            foreach (var message in e.Messages)
            {
                if (message.ProjectId != null && message.QueueName != null)
                {
                    var topicId = new TopicId(message.ProjectId, message.QueueName);
                    if (!dictionary.ContainsKey(topicId))
                    {
                        dictionary.Add(topicId, new List<Message>());
                    }

                    dictionary[topicId].Add(message);
                }
            }

            foreach (var topicId in dictionary.Keys)
            {
                var topic = TopicDictionary.Lookup(topicId);
                topic?.RaiseStatusChangedEvent(dictionary[topicId]);
            }
        }

        protected abstract AbstractTopic TopicFactory(TopicId topicId, Media.MessageFormat messageFormat);

        public override string ToString()
        {
            return $"{{AbstractClient: " +
                   $"IsDisposed={IsDisposed}, " +
                   $"Options={Options}, " +
                   $"Paused={Paused}, " +
                   $"RestApi={RestApi}, " +
                   $"TopicDictionary={TopicDictionary}, " +
                   $"UserHasOptedIn={UserHasOptedIn}}}";
        }

        private static IPdsmqRestApi PdsmqRestApiFrom(ClientOptions options)
        {
            return new PdsmqRestApi(
                options.ServerUrl,
                options.ValidationToken,
                new Communication.UserAgent(options.AppName, options.AppVersion),
                options.RetryPolicy
            );
        }
    }
}
