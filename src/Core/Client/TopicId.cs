/*
 * Identifies a queue by project id and queue name, both required to be non-blank, and gives it
 * value equality so it can serve as a dictionary key. Equals and GetHashCode use the same two
 * strings, so equal ids always hash alike.
 */
using System;
using System.Runtime.Serialization;
using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Core.Client
{
    /// <summary>
    /// Names one queue of one project; two ids with the same project id and queue name are equal.
    /// </summary>
    [DataContract]
    public sealed class TopicId : IEquatable<TopicId>
    {
        #region Public Properties

        [DataMember]
        public string ProjectId { get; private set; }

        [DataMember]
        public string QueueName { get; private set; }

        #endregion Public Properties

        #region Public Constructors

        public TopicId(string projectId, string queueName)
        {
            // Blank or whitespace-only values are rejected as well as null.
            ProjectId = ThrowIf.ParamNullOrWhiteSpace(projectId, nameof(projectId));
            QueueName = ThrowIf.ParamNullOrWhiteSpace(queueName, nameof(queueName));
        }

        #endregion Public Constructors

        #region Public Method(s)

        public bool Equals(TopicId other)
        {
            // The comparison is ordinal and case-sensitive: "Orders" and "orders" name different
            // queues.
            return other != null
                   && string.Equals(ProjectId, other.ProjectId, StringComparison.Ordinal)
                   && string.Equals(QueueName, other.QueueName, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a TopicId becomes null here and so compares unequal.
            return Equals(obj as TopicId);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply wrap on overflow instead of throwing when the build
            // checks arithmetic; the factor 397 spreads ProjectId's hash before it is combined
            // with QueueName's.
            unchecked
            {
                return (ProjectId.GetHashCode() * 397) ^ QueueName.GetHashCode();
            }
        }

        public override string ToString()
        {
            return $"{{TopicId: ProjectId={ProjectId}, QueueName={QueueName}}}";
        }

        #endregion Public Method(s)
    }
}
