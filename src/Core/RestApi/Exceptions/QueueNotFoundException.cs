/*
 * Exception naming the project ID and queue name that could not be found; both values survive
 * binary serialization through GetObjectData and the private deserializing constructor.
 */
using IXVEVO.PdsmqOldManaged.Common;
using System;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
    [Serializable]
    public sealed class QueueNotFoundException : BaseException
    {
        public string ProjectId { get; private set; }

        public string QueueName { get; private set; }

        /// <summary>
        /// The default message is formatted before the body runs its null checks, since base
        /// constructor arguments come first; e.g. project "p1" and queue "q" give "A queue named
        /// 'q' under project ID 'p1' was not found".
        /// </summary>
        internal QueueNotFoundException(string projectId, string queueName, string message = null, Exception innerException = null)
            : base(message ?? $"A queue named '{queueName}' under project ID '{projectId}' was not found", innerException)
        {
            ThrowIf.ParamNull(projectId, nameof(projectId));
            ThrowIf.ParamNull(queueName, nameof(queueName));

            ProjectId = projectId;
            QueueName = queueName;
        }

        private QueueNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // These keys must match the ones written in GetObjectData, or the values come back
            // missing.
            ProjectId = info.GetString(nameof(ProjectId));
            QueueName = info.GetString(nameof(QueueName));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(nameof(ProjectId), ProjectId, typeof(string));
            info.AddValue(nameof(QueueName), QueueName, typeof(string));
        }

        public override string ToString()
        {
            return $"{{QueueNotFoundException: ProjectId={ProjectId}, QueueName={QueueName}, {base.ToString()}}}";
        }
    }
}
