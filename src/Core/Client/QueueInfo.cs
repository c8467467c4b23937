/*
 * Holds a queue's id, name, owning project id and unique name as read-only values, and groups them
 * in a read-only collection. AsQueueInfoCollection copies the sequence into a new list first, so
 * later changes to the source are not seen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXVEVO.PdsmqOldManaged.Core.Client
{
    /// <summary>
    /// A queue on the server, as the client reports it.
    /// </summary>
    public sealed class QueueInfo
    {
        public string QueueId { get; }

        public string QueueName { get; }

        public string ProjectId { get; }

        /// <summary>
        /// HttpClientMock answers this field as the project id, a dot and the queue name.
        /// </summary>
        public string UniqueName { get; }

        public QueueInfo(string queueId, string queueName, string projectId, string uniqueName)
        {
            QueueId = queueId;
            QueueName = queueName;
            ProjectId = projectId;
            UniqueName = uniqueName;
        }

        public override string ToString()
        {
            return $"{{QueueInfo: QueueId={QueueId}, QueueName={QueueName}, ProjectId={ProjectId}, UniqueName={UniqueName}}}";
        }
    }

    public sealed class QueueInfoCollection : ReadOnlyCollection<QueueInfo>
    {
        /// <summary>
        /// Wraps the list without copying it; changes made elsewhere to that list show through.
        /// </summary>
        public QueueInfoCollection(IList<QueueInfo> list) : base(list)
        {
        }
    }

    public static class QueueInfoExtensions
    {
        public static QueueInfoCollection AsQueueInfoCollection(this IEnumerable<QueueInfo> source)
        {
            return new QueueInfoCollection(source.ToList());
        }
    }
}
