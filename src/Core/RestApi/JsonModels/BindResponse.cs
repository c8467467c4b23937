/*
 * JSON model with client, epoch and url string fields; setters are internal, so code outside this
 * assembly reads but never assigns them.
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    public sealed class BindResponse
    {
        [JsonProperty("client")]
        public string Client { get; internal set; }

        [JsonProperty("epoch")]
        public string Epoch { get; internal set; }

        [JsonProperty("url")]
        public string Url { get; internal set; }

        public override string ToString()
        {
            return $"{{BindResponse: Client={Client}, Epoch={Epoch}, Url={Url}}}";
        }
    }
}
