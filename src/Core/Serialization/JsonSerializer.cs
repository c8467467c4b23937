/*
 * Turns one message's key-value pairs into a compact JSON object string: OnSerialize, called with
 * the pairs from the base serializer, hands them to ToJObject, which walks them once and recurses
 * into each nested PdsmqDictionary.
 */
using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.PdsmqOldManaged.Core.Serialization
{
    /// <summary>
    /// Writes the merged key-value pairs as one JSON object; a nested PdsmqDictionary becomes a
    /// nested object.
    /// </summary>
    public class JsonSerializer : AbstractSerializer
    {
        #region Private Members

        private static readonly LogHelper Log = new LogHelper(typeof(JsonSerializer).FullName);

        #endregion Private Members

        #region Public Constructors

        public JsonSerializer(bool manageSessionId = true) : base(manageSessionId)
        {
        }

        #endregion Public Constructors

        #region Protected Method(s)

        protected override string OnSerialize(IDictionary<string, object> keyValuePairs)
        {
            // The log text reads Count before anything else runs, so a null argument throws
            // NullReferenceException here.
            using (Log.DebugMethod($"keyValuePairs=[Count: {keyValuePairs.Count}]"))
            {
                // Formatting.None writes one line without indentation, e.g.
                // {"a":"1","b":{"c":null}}.
                return ToJObject(keyValuePairs).ToString(Formatting.None);
            }
        }

        #endregion Protected Method(s)

        #region Private Method(s)

        private static JObject ToJObject(IEnumerable<KeyValuePair<string, object>> keyValuePairs)
        {
            var jObject = new JObject();
            foreach (var kvp in keyValuePairs)
            {
                // Nested dictionaries are caught before JToken.FromObject, which would write this
                // enumerable type as an array rather than an object.
                var dictionary = kvp.Value as PdsmqDictionary;
                if (dictionary != null)
                {
                    jObject.Add(kvp.Key, ToJObject(dictionary));
                }
                else
                {
                    // Null becomes a JSON null; any other value goes through Json.NET's default
                    // conversion.
                    jObject.Add(kvp.Key, kvp.Value == null ? JValue.CreateNull() : JToken.FromObject(kvp.Value));
                }
            }
            return jObject;
        }

        #endregion Private Method(s)
    }
}
