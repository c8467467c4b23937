using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using Media = IXVEVO.PdsmqOldManaged.Core.RestApi.Media;

namespace IXVEVO.PdsmqOldManaged.Core.Client.Buffered
{
    /// <summary>
    /// The client whose topics buffer posted messages. One sender at a time sends them in
    /// batches: on a timer, on Resume and on FlushAsync; nothing is sent while paused.
    /// </summary>
    [DataContract(IsReference = true)]
    public class BufferedClient : AbstractClient
    {
        private static readonly LogHelper Log = new LogHelper(typeof(BufferedClient).FullName);

        public const int SendIntervalMsec = 5000;

        [DataMember(Name = nameof(Paused))]
        private volatile bool _paused;

        private SemaphoreSlim _sendLock;
        private Timer _timer;

        public BufferedClient(ClientOptions options) : base(options)
        {
            using (Log.DebugMethod($"{nameof(options)}={options}"))
            {
                OnDeserialized(default(StreamingContext));
            }
        }

        public override bool Paused => _paused;

        protected override void Dispose(bool disposing)
        {
            using (Log.DebugMethod($"{nameof(disposing)}={disposing}"))
            {
                _timer?.Dispose();
                _timer = null;
                base.Dispose(disposing);
            }
        }

        protected override async Task<bool> OnFlushAsync(int timeoutMsec, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"{nameof(timeoutMsec)}={timeoutMsec:#,0} msec"))
            {
                if (Paused)
                {
                    Log.Debug("Paused: nothing is sent");
                    return !BufferedTopics().Any(topic => topic.Count > 0);
                }

                // The send is not cancelled on timeout; it goes on in the background and only the
                // wait ends.
                var sendTask = SendBufferedAsync();
                var finished = await Task.WhenAny(sendTask, Task.Delay(timeoutMsec, cancellationToken))
                    .ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                return finished == sendTask && await sendTask.ConfigureAwait(false);
            }
        }

        protected override void OnPause()
        {
            _paused = true;
        }

        protected override void OnResume()
        {
            _paused = false;
            SendInBackground();
        }

        protected override AbstractTopic TopicFactory(TopicId topicId, Media.MessageFormat messageFormat)
        {
            return new BufferedTopic(topicId, messageFormat);
        }

        /// <summary>
        /// The lock and the timer are runtime parts, so they are made here for a deserialized
        /// client as well as for a new one.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _sendLock = new SemaphoreSlim(1);
            _timer = new Timer(state => OnTimer(), null, SendIntervalMsec, SendIntervalMsec);
        }

        private BufferedTopic[] BufferedTopics()
        {
            return TopicDictionary.ToArray().OfType<BufferedTopic>().ToArray();
        }

        private void OnTimer()
        {
            // A send still running is left to finish; the next tick sends what has come since.
            if (!Paused && !IsDisposed && _sendLock.CurrentCount > 0)
            {
                SendInBackground();
            }
        }

        /// <summary>
        /// Sends the topics' buffered messages, batch by batch, until they are empty or the client
        /// is paused, and reports whether every message was sent.
        /// </summary>
        private async Task<bool> SendBufferedAsync()
        {
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var topics = BufferedTopics();
                var allSent = true;
                foreach (var topic in topics)
                {
                    while (!Paused && topic.Count > 0)
                    {
                        allSent &= await topic.SendBatchAsync(RestApi).ConfigureAwait(false);
                    }
                }

                return allSent && topics.All(topic => topic.Count == 0);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private void SendInBackground()
        {
            SendBufferedAsync().ContinueWith(task => Log.Warn(task.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
