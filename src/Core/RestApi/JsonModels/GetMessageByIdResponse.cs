/*
 * JSON model for a single message reply: inherits the "msg" field from GenericResponse and adds
 * body, id and a nested envelope with media type, schema and metadata.
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    public sealed class GetMessageByIdResponse : GenericResponse
    {
        [JsonProperty("body")]
        public string Body { get; internal set; }

        [JsonProperty("envelope")]
        public Envelope Envelope { get; internal set; }

        [JsonProperty("id")]
        public string Id { get; internal set; }

        public override string ToString()
        {
            return $"{{GetMessageByIdResponse: Body={Body}, Envelope={Envelope}, Id={Id}, {base.ToString()}}}";
        }
    }
}
