using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using Media = IXVEVO.PdsmqOldManaged.Core.RestApi.Media;

namespace IXVEVO.PdsmqOldManaged.Core.Client.Buffered
{
    /// <summary>
    /// A topic that keeps its posted messages until its BufferedClient sends them in batches.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class BufferedTopic : AbstractTopic
    {
        private static readonly LogHelper Log = new LogHelper(typeof(BufferedTopic).FullName);

        internal const int MaxBatchSize = 100;

        [DataMember(Name = "Buffer")]
        private List<Message> _buffer = new List<Message>();

        internal BufferedTopic(TopicId topicId, Media.MessageFormat messageFormat) : base(topicId, messageFormat)
        {
        }

        internal int Count
        {
            get
            {
                lock (_buffer)
                {
                    return _buffer.Count;
                }
            }
        }

        protected override Task OnPostAsync(Message message, CancellationToken cancellationToken)
        {
            lock (_buffer)
            {
                _buffer.Add(message);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends the oldest messages, up to MaxBatchSize, and reports whether the server took
        /// them. The batch leaves the buffer either way: on failure the REST client has marked
        /// each message Failed. Only the client's one sender calls this, so the batch is still
        /// the head of the buffer when it is removed.
        /// </summary>
        internal async Task<bool> SendBatchAsync(IPdsmqRestApi restApi)
        {
            List<Message> batch;
            lock (_buffer)
            {
                batch = _buffer.Take(MaxBatchSize).ToList();
            }

            using (Log.DebugMethod($"{TopicId}, batch=[Count={batch.Count:#,0}]"))
            {
                try
                {
                    await restApi.PostMessagesAsync(TopicId.ProjectId, TopicId.QueueName, batch,
                        messageFormat: MessageFormat).ConfigureAwait(false);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to send {0} message(s) to {1}:", batch.Count, TopicId);
                    Log.Warn(ex);
                    return false;
                }
                finally
                {
                    lock (_buffer)
                    {
                        _buffer.RemoveRange(0, batch.Count);
                    }
                }
            }
        }

        public override string ToString()
        {
            return $"{{BufferedTopic: TopicId={TopicId}, MessageFormat={MessageFormat}, Buffered={Count:#,0}}}";
        }
    }
}
