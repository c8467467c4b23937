/*
 * JSON model wrapping an array of MessageBody items under the key "messages"; ToString reports
 * only the count, e.g. Bodies[3].
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class MessageBodies
    {
        [JsonProperty("messages")]
        public MessageBody[] Bodies { get; set; }

        public override string ToString()
        {
            return $"{{MessageBodies: Bodies[{Bodies.Length}]}}";
        }
    }
}
