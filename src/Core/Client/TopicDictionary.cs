/*
 * Maps each TopicId to the one topic bound under it, with equality by project id and queue name.
 * Every member that reads or changes the inner dictionary takes a lock on it, so binding, lookup
 * and snapshots may run from several threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Core.Client
{
    /// <summary>
    /// A client's bound topics by their ids.
    /// </summary>
    [DataContract]
    internal sealed class TopicDictionary : IDisposable
    {
        [DataMember(Name = "Topics")]
        private Dictionary<TopicId, AbstractTopic> _topics = new Dictionary<TopicId, AbstractTopic>();

        public void Add(AbstractTopic topic)
        {
            ThrowIf.ParamNull(topic, nameof(topic));
            lock (_topics)
            {
                // Dictionary.Add throws ArgumentException for an id already present, so a second
                // topic cannot be bound under the same project and queue.
                _topics.Add(topic.TopicId, topic);
            }
        }

        public AbstractTopic Lookup(TopicId topicId)
        {
            lock (_topics)
            {
                // An unknown id gives null rather than an exception.
                return _topics.TryGetValue(topicId, out var topic) ? topic : null;
            }
        }

        /// <summary>
        /// A snapshot, so callers can walk the topics while others are bound.
        /// </summary>
        public AbstractTopic[] ToArray()
        {
            lock (_topics)
            {
                return _topics.Values.ToArray();
            }
        }

        public void Dispose()
        {
            // Works on a snapshot, so the lock is not held while each topic is disposed; the
            // topics stay in the dictionary and only refuse further posts.
            foreach (var topic in ToArray())
            {
                topic.Dispose();
            }
        }

        public override string ToString()
        {
            return $"{{TopicDictionary: [Count={_topics.Count:#,0}]}}";
        }
    }
}
