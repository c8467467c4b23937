/*
 * JSON model for one entry, a single "body" string; MessageBodies holds an array of these under
 * "messages".
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class MessageBody
    {
        [JsonProperty("body")]
        public string Body { get; set; }

        public override string ToString()
        {
            return $"{{MessageBody: Body={Body}}}";
        }
    }
}
