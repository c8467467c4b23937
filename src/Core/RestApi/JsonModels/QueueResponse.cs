/*
 * JSON model for a queue reply, mapping the lower-case keys projectid, queueid, queuename and
 * uniquename onto four string properties that only this assembly can set; ToString lists all four.
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    public sealed class QueueResponse
    {
        [JsonProperty("projectid")]
        public string ProjectId { get; internal set; }

        [JsonProperty("queueid")]
        public string QueueId { get; internal set; }

        [JsonProperty("queuename")]
        public string QueueName { get; internal set; }

        [JsonProperty("uniquename")]
        public string UniqueName { get; internal set; }

        public override string ToString()
        {
            return $"{{QueueResponse: ProjectId={ProjectId}, QueueId={QueueId}, QueueName={QueueName}, UniqueName={UniqueName}}}";
        }
    }
}
