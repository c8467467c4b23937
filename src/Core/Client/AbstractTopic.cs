using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.Client.Buffered;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using Media = IXVEVO.PdsmqOldManaged.Core.RestApi.Media;

namespace IXVEVO.PdsmqOldManaged.Core.Client
{
    /// <summary>
    /// One queue of one project that a client has bound, with the format its messages are posted
    /// in. The client routes the status changes of the topic's messages to StatusChanged.
    /// </summary>
    [KnownType(typeof(BufferedTopic))]
    [DataContract(IsReference = true)]
    public abstract class AbstractTopic : IDisposable
    {
        private static readonly LogHelper Log = new LogHelper(typeof(AbstractTopic).FullName);

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        [DataMember]
        public TopicId TopicId { get; private set; }

        [DataMember]
        public Media.MessageFormat MessageFormat { get; private set; }

        protected bool IsDisposed { get; private set; }

        protected AbstractTopic(TopicId topicId, Media.MessageFormat messageFormat)
        {
            using (Log.DebugMethod($"{nameof(topicId)}={topicId}, {nameof(messageFormat)}={messageFormat}"))
            {
                TopicId = ThrowIf.ParamNull(topicId, nameof(topicId));
                MessageFormat = messageFormat;
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// A disposed topic refuses further posts.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        #endregion IDisposable implementation

        /// <summary>
        /// Marks the message Posted to this topic, reports that, and hands it to the topic; the
        /// returned message's status follows it to the server.
        /// </summary>
        public async Task<Message> PostAsync(string content, CancellationToken cancellationToken = default)
        {
            using (Log.DebugMethod($"{nameof(content)}={content}"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                var message = new Message(content);
                message.MarkPosted(TopicId.ProjectId, TopicId.QueueName);
                RaiseStatusChangedEvent(new List<Message> {message});

                await OnPostAsync(message, cancellationToken).ConfigureAwait(false);
                return message;
            }
        }

        public override string ToString()
        {
            return $"{{{GetType().Name}: TopicId={TopicId}, MessageFormat={MessageFormat}}}";
        }

        internal void RaiseStatusChangedEvent(IList<Message> messages)
        {
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(messages));
        }

        protected abstract Task OnPostAsync(Message message, CancellationToken cancellationToken);
    }
}
