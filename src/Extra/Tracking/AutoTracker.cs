/*
 * Keeps one process-wide tracker that turns eventing objects and plain key-value records into JSON
 * and posts them to named queues through a buffered client. StartupAsync must come first: it reads
 * the factory settings and builds the serializer, client, project name and event queue that every
 * post and flush uses, then posts the started event. ShutdownAsync posts stopped, flushes and
 * disposes the client. Queue topics are bound lazily under a semaphore, cached per name, and
 * forward their status changes through StatusChanged. The saved opt-in pauses or resumes the
 * client, and an attached frame turns navigations into screen events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Navigation;
using IXVEVO.PdsmqOldManaged.Core.Client;
using IXVEVO.PdsmqOldManaged.Core.Client.Buffered;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using IXVEVO.PdsmqOldManaged.Core.Serialization;
using IXVEVO.PdsmqOldManaged.Core.Utils;
using IXVEVO.PdsmqOldManaged.Extra.Eventing;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingActors;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects;
using static IXVEVO.PdsmqOldManaged.Extra.Eventing.SessionTracker;
using Media = IXVEVO.PdsmqOldManaged.Core.RestApi.Media;

namespace IXVEVO.PdsmqOldManaged.Extra.Tracking
{
    /// <summary>
    /// Joins the eventing model to the buffered client: reads the settings, keeps the user's opt-in,
    /// serializes events and data records and posts them to their queues in the configured project.
    /// </summary>
    public sealed class AutoTracker : IAutoTracker
    {
        // Factory settings keys (PdsmqConfig.xml)
        private const string KeyServerUrl = "ServerUrl";
        private const string KeyValidationToken = "ValidationToken";
        private const string KeyProjectName = "ProjectName";
        /// <summary>
        /// Names the queue PostEventAsync sends to; data records name their own queue.
        /// </summary>
        private const string KeyEventQueue = "EventQueue";

        private static readonly LogHelper Log = new LogHelper(typeof(AutoTracker).FullName);

        /// <summary>
        /// The only instance, since the constructor is private, so all the state below is shared by
        /// every caller in the process.
        /// </summary>
        public static AutoTracker Instance { get; } = new AutoTracker();

        /// <summary>
        /// With a count of 1 this is a lock that can be awaited. Two first posts to the same queue
        /// therefore do not both create it on the server, or both add it to _topics, whose Add
        /// would throw on the second.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);
        /// <summary>
        /// Topics bound so far, keyed by queue name; cleared on each startup, because a new client
        /// is built then.
        /// </summary>
        private readonly Dictionary<string, AbstractTopic> _topics = new Dictionary<string, AbstractTopic>();
        private AbstractClient _client;
        private JsonSerializer _serializer;
        private string _projectName;
        /// <summary>
        /// Found or created on the first post after startup, then reused for every queue.
        /// </summary>
        private string _projectId;
        private string _eventQueue;
        private OnRamp _onRamp;
        private System.Windows.Controls.Frame _rootFrame;

        private AutoTracker()
        {
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public bool IsStarted { get; private set; }

        public bool IsStopped { get; private set; }

        /// <summary>
        /// The &amp;&amp; stops at IsStarted, so _client is not read before the first startup, when
        /// it is still null, or after shutdown has disposed it.
        /// </summary>
        public bool IsTrackingEnabled => IsStarted && _client.UserHasOptedIn && !_client.Paused;

        public void Attach(System.Windows.Controls.Frame rootFrame)
        {
            using (Log.DebugMethod())
            {
                // Detaching first means attaching twice, or to another frame, never leaves the
                // handler on the old frame or subscribed twice.
                Detach();
                _rootFrame = rootFrame;
                // A null frame is allowed and leaves the tracker detached.
                if (_rootFrame != null) _rootFrame.Navigated += OnNavigated;
            }
        }

        public void Detach()
        {
            using (Log.DebugMethod())
            {
                if (_rootFrame != null) _rootFrame.Navigated -= OnNavigated;
                _rootFrame = null;
            }
        }

        public Task<bool> FlushAsync(int timeoutMsec = AbstractClient.DefaultFlushTimeoutMsec, CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(timeoutMsec)}={timeoutMsec}"))
            {
                // Before startup or after shutdown nothing is buffered, so it reports success
                // without waiting.
                return IsStarted ? _client.FlushAsync(timeoutMsec, cancellationToken) : Task.FromResult(true);
            }
        }

        public async Task<bool> GetUserOptInAsync()
        {
            var settings = await Settings.GetInstanceAsync().ConfigureAwait(false);
            // A missing or unparsable value counts as opted out; only text bool.TryParse reads as
            // true, such as "True" or "true", opts in.
            return bool.TryParse(settings.GetLocalValue(IXVEVO.Pdsmq.Api.KeyUserOptIn), out var optIn) && optIn;
        }

        public async Task SetUserOptInAsync(bool userHasOptedIn)
        {
            using (Log.DebugMethod($"{nameof(userHasOptedIn)}={userHasOptedIn}"))
            {
                // Saved before it is applied, so the choice holds even while the tracker is
                // stopped; StartupAsync applies it to the next client.
                await SetLocalValueAsync(IXVEVO.Pdsmq.Api.KeyUserOptIn, userHasOptedIn.ToString()).ConfigureAwait(false);
                if (IsStarted) ApplyOptIn(userHasOptedIn);
            }
        }

        public async Task SetLocalValueAsync(string key, string value)
        {
            var settings = await Settings.GetInstanceAsync().ConfigureAwait(false);
            settings.SetLocalValue(key, value);
            // Each call persists the local settings at once, not only at shutdown.
            await settings.SaveLocalSettingsAsync().ConfigureAwait(false);
        }

        public Task StartupAsync(string appName, string nativeVersion, OnRamp onRamp, StartupDetails details = null,
            PostStartupEventHandler postStartupTasks = null, object postStartupEventContext = null,
            CancellationToken cancellationToken = default)
        {
            // Only moves nativeVersion to the end, so both overloads share one body.
            return StartupAsync(appName, onRamp, details, postStartupTasks, postStartupEventContext, cancellationToken, nativeVersion);
        }

        public async Task StartupAsync(string appName, OnRamp onRamp, StartupDetails details = null,
            PostStartupEventHandler postStartupTasks = null, object postStartupEventContext = null,
            CancellationToken cancellationToken = default, string nativeVersion = null)
        {
            using (Log.DebugMethod($"{nameof(appName)}={appName}, {nameof(onRamp)}={onRamp}, {nameof(nativeVersion)}={nativeVersion}"))
            {
                if (IsStarted)
                {
                    // A second call changes nothing: the running client, topics and on-ramp stay;
                    // ShutdownAsync must run before a new start.
                    Log.Warn("Ignoring StartupAsync: already started");
                    return;
                }

                var settings = await Settings.GetInstanceAsync().ConfigureAwait(false);
                var appVersion = nativeVersion ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown";
                // Built before any field changes, so a malformed ServerUrl throws
                // UriFormatException while the tracker still counts as not started.
                var options = new ClientOptions
                {
                    ServerUrl = new Uri(settings.GetValue(KeyServerUrl)),
                    ValidationToken = settings.GetValue(KeyValidationToken),
                    AppName = appName,
                    AppVersion = appVersion
                };
                _projectName = settings.GetValue(KeyProjectName);
                _eventQueue = settings.GetValue(KeyEventQueue);
                // Reset so GetTopicAsync looks the project up again through the new client.
                _projectId = null;
                _topics.Clear();

                _serializer = new JsonSerializer();
                _serializer.AddCommonKvp("app_name", appName);
                _serializer.AddCommonKvp("app_version", appVersion);

                _client = new BufferedClient(options);
                // Applied before IsStarted turns true; if the user is opted out the client is
                // paused, so PostAsync drops the started event below and returns null.
                ApplyOptIn(await GetUserOptInAsync().ConfigureAwait(false));

                _onRamp = onRamp;
                // Set before posting, because PostAsync throws while not started.
                IsStarted = true;
                IsStopped = false;

                // A failure here, such as the server not answering while the topic is bound,
                // propagates: postStartupTasks does not run, yet the tracker stays started.
                await PostEventAsync(EventingApp.Started(onRamp, null, details), cancellationToken: cancellationToken).ConfigureAwait(false);

                // Runs synchronously on the calling thread, after the started event's post has
                // returned.
                postStartupTasks?.Invoke(this, new PostStartupEventArgs(postStartupEventContext));
            }
        }

        public async Task ShutdownAsync(int timeoutMsec = AbstractClient.DefaultFlushTimeoutMsec, CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(timeoutMsec)}={timeoutMsec}"))
            {
                if (!IsStarted)
                {
                    Log.Warn("Ignoring ShutdownAsync: not started");
                    return;
                }

                try
                {
                    // Stopped is posted before the flush so it goes out with the rest; if either
                    // step throws, the finally block still stops the tracker.
                    await PostEventAsync(EventingApp.Stopped(_onRamp), cancellationToken: cancellationToken).ConfigureAwait(false);
                    await _client.FlushAsync(timeoutMsec, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    Detach();
                    IsStarted = false;
                    IsStopped = true;
                    // Disposed last; IsStarted is already false, so IsTrackingEnabled and
                    // FlushAsync no longer touch it. The cached topics stay in _topics until the
                    // next StartupAsync clears them.
                    _client.Dispose();
                }
            }
        }

        public async Task<Message> PostEventAsync(EventingEvent @event, Subsession subsession = null,
            Dictionary<string, string> userDefined = null, CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod())
            {
                // The event is turned into a dictionary even when tracking is off; PostAsync
                // decides afterwards whether anything is sent.
                return await PostAsync(@event.ToPdsmqDictionary(subsession), _eventQueue, userDefined, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task<Message> PostDataAsync(IDictionary<string, string> data, string queueName,
            Dictionary<string, string> userDefined = null, CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(queueName)}={queueName}"))
            {
                // The queue is named by the caller and is created on the server on first use if it
                // is missing.
                return await PostAsync(new PdsmqDictionary(data), queueName, userDefined, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Serializes the record and hands it to the queue's topic; nothing is posted unless the
        /// tracker is started and the user has opted in.
        /// </summary>
        private async Task<Message> PostAsync(PdsmqDictionary dictionary, string queueName,
            Dictionary<string, string> userDefined, CancellationToken cancellationToken)
        {
            // Throws rather than returning null, so callers can tell "not started" apart from
            // "opted out or paused", which returns null.
            if (!IsStarted)
                throw new InvalidOperationException("AutoTracker is not started");

            if (!IsTrackingEnabled)
            {
                Log.Debug("Tracking is disabled; not posting to '{0}'", queueName);
                return null;
            }

            // The caller's extra values go in nested as one sub-dictionary under user_defined, not
            // merged into the record's own keys.
            if (userDefined != null) dictionary.Add("user_defined", new PdsmqDictionary(userDefined));

            var topic = await GetTopicAsync(queueName).ConfigureAwait(false);
            return await topic.PostAsync(_serializer.Serialize(dictionary), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Binds the queue's topic on first use, finding or creating the configured project and the
        /// queue on the server.
        /// </summary>
        private async Task<AbstractTopic> GetTopicAsync(string queueName)
        {
            await _lock.WaitAsync().ConfigureAwait(false);
            try
            {
                // A cached topic returns at once, with no server call.
                if (_topics.TryGetValue(queueName, out var topic)) return topic;

                if (_projectId == null)
                {
                    var projects = await _client.GetProjectListAsync().ConfigureAwait(false);
                    // The first project with the configured name is used, and one is created when
                    // none matches. The id is assigned only after the lookup or creation succeeds,
                    // so a failure leaves it null and the next call tries again.
                    _projectId = projects.FirstOrDefault(p => p.ProjectName == _projectName)?.ProjectId
                                 ?? (await _client.CreateProjectAsync(_projectName).ConfigureAwait(false)).ProjectId;
                }

                // A queue missing on the server is created before binding; this check runs once
                // per queue name per startup, since the bound topic is cached below.
                if (await _client.GetQueueInfoAsync(_projectId, queueName).ConfigureAwait(false) == null)
                    await _client.CreateQueueAsync(_projectId, queueName).ConfigureAwait(false);

                topic = _client.BindTopic(_projectId, queueName, Media.MessageFormat.Json);
                // Re-raised with the tracker as sender; the event field is read at each raise, so
                // handlers added later still receive it.
                topic.StatusChanged += (sender, e) => StatusChanged?.Invoke(this, e);
                // Cached last, so a server failure above caches nothing and the next post to this
                // queue retries the whole binding.
                _topics.Add(queueName, topic);
                return topic;
            }
            finally
            {
                // Released in finally, so a throwing server call does not leave every later post
                // waiting on the lock.
                _lock.Release();
            }
        }

        private void ApplyOptIn(bool userHasOptedIn)
        {
            // A paused client makes IsTrackingEnabled false, so posts are dropped until opting in
            // resumes it.
            _client.UserHasOptedIn = userHasOptedIn;
            if (userHasOptedIn) _client.Resume();
            else _client.Pause();
        }

        /// <summary>
        /// Each page the root frame navigates to is posted as a displayed screen named after the page's type.
        /// </summary>
        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            if (!IsStarted || e.Content == null) return;

            // Only the content's short type name is used, e.g. a page of class HomePage gives
            // "/HomePage"; the navigation Uri is ignored.
            var screen = new EventingScreen("/" + e.Content.GetType().Name);
            // Not awaited, because an event handler cannot wait; a faulted post is only logged, so
            // its exception is observed rather than lost.
            PostEventAsync(EventingApp.Displayed(screen)).ContinueWith(t => Log.Warn(t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
