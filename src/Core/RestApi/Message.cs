/*
 * Tracks one queued message through its send lifecycle: the constructor checks the content and
 * starts the status at Created, then each Mark method overwrites the status and records the data
 * of that step. The Mark methods do not check the current status, so the caller sets the order in
 * which they run. Every property is a data member, so a serialized copy keeps the status, ids and
 * failure reason.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi
{
    /// <summary>
    /// One message posted to a queue, with the status it has reached on its way to the server.
    /// </summary>
    [DataContract]
    public sealed class Message
    {
        public enum StatusType
        {
            Created,
            Posted,
            Sending,
            Sent,
            Failed
        }

        // === CONSTRUCTORS ====================================================
        #region constructors

        public Message(string content)
            : this(content, null)
        {
        }

        /// <summary>
        /// A messageId given here is kept only until MarkSent, which replaces it.
        /// </summary>
        public Message(string content, string messageId)
        {
            // PdsmqRestApi turns an ArgumentNullException from here into its "null, empty or
            // white space" error, so all three throw it.
            if (string.IsNullOrWhiteSpace(content))
                throw new ArgumentNullException(nameof(content));

            Content = content;
            MessageId = messageId;
            Status = StatusType.Created;
        }

        #endregion constructors

        [DataMember]
        public string Content { get; private set; }

        [DataMember]
        public StatusType Status { get; private set; }

        [DataMember]
        public string ProjectId { get; private set; }

        [DataMember]
        public string QueueName { get; private set; }

        [DataMember]
        public string MessageId { get; private set; }

        [DataMember]
        public string FailureReason { get; private set; }

        /// <summary>
        /// Stores the project and queue the message went to; later Mark calls leave both set.
        /// </summary>
        public void MarkPosted(string projectId, string queueName)
        {
            ProjectId = projectId;
            QueueName = queueName;
            Status = StatusType.Posted;
        }

        public void MarkSending()
        {
            Status = StatusType.Sending;
        }

        public void MarkSent(string messageId)
        {
            MessageId = messageId;
            Status = StatusType.Sent;
        }

        /// <summary>
        /// Leaves ProjectId, QueueName and MessageId as they were, so a failed message still shows
        /// how far it got.
        /// </summary>
        public void MarkFailed(string reason)
        {
            FailureReason = reason;
            Status = StatusType.Failed;
        }

        /// <summary>
        /// Returns only the content; the status and ids are not shown.
        /// </summary>
        public override string ToString()
        {
            return Content;
        }
    }
}
