using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Core.Serialization;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     Holds the details attached to an event or an eventing object as key-value pairs. The subclasses
    ///     add their schema entry and fields to <see cref="Dictionary"/>.
    /// </summary>
    public class EventDetails
    {
        /// <summary>
        /// Starts with an empty dictionary, so subclasses can add their entries at once.
        /// </summary>
        public EventDetails()
        {
            Dictionary = new PdsmqDictionary();
        }

        /// <summary>
        /// Copies the entries of another instance; a null source gives empty details. Nested
        /// dictionaries are shared, not copied.
        /// </summary>
        public EventDetails(EventDetails other) : this()
        {
            if (other != null)
            {
                foreach (var kvp in other.Dictionary)
                {
                    Dictionary.Add(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Copies the given entries; later changes to the caller's dictionary do not show here.
        /// </summary>
        public EventDetails(IDictionary<string, string> details)
        {
            Dictionary = new PdsmqDictionary(details);
        }

        /// <summary>
        ///     The details, nested as one dictionary in the event's serialized form
        /// </summary>
        public PdsmqDictionary Dictionary { get; protected set; }
    }
}
