using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    public sealed class PostMessagesResponse : GenericResponse
    {
        [JsonProperty("ids")]
        public string[] Ids { get; internal set; }

        public override string ToString()
        {
            return $"{{PostMessagesResponse: Ids={(Ids == null ? "(null)" : string.Join(", ", Ids))}, {base.ToString()}}}";
        }
    }
}
