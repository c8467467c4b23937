/*
 * Request body holding one field: QueueName serializes under the JSON key "name", e.g.
 * {"name":"jobs"}, and ToString echoes it.
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    /// <summary>
    /// JSON Model: POST v1/admin/projects/{projectId}/queues
    /// </summary>
    [JsonObject]
    internal sealed class CreateQueueRequest
    {
        [JsonProperty("name")]
        public string QueueName { get; set; }

        public override string ToString()
        {
            return $"{{CreateQueueRequest: QueueName={QueueName}}}";
        }
    }
}
