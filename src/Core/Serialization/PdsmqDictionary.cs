using System.Collections;
using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Core.Serialization
{
    /// <summary>
    /// The key-value pairs of one message. A value is a string, null, or a nested PdsmqDictionary,
    /// which a serializer writes as a nested object.
    /// </summary>
    public class PdsmqDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        #region Public Properties

        public int Count => Dictionary.Count;

        public IDictionary<string, object> Dictionary { get; }

        #endregion Public Properties

        #region Public Constructors

        public PdsmqDictionary()
        {
            Dictionary = new Dictionary<string, object>();
        }

        public PdsmqDictionary(IDictionary<string, string> dictionary)
        {
            ThrowIf.ParamNull(dictionary, nameof(dictionary));
            Dictionary = new Dictionary<string, object>(dictionary.Count);
            foreach (var kvp in dictionary)
            {
                Dictionary.Add(kvp.Key, kvp.Value);
            }
        }

        #endregion Public Constructors

        #region Public Method(s)

        /// <summary>
        /// A key that is already present throws ArgumentException.
        /// </summary>
        public void Add(string key, object value)
        {
            Dictionary.Add(key, value);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString() => $"{{{nameof(PdsmqDictionary)}: Count={Count:#,0}}}";

        #endregion Public Method(s)
    }
}
