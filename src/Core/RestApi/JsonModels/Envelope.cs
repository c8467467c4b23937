using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    /// <summary>
    /// This is read from the "envelope" object of a message-by-id response. Its ToString nests
    /// Metadata's own ToString.
    /// </summary>
    [JsonObject]
    public sealed class Envelope
    {
        /// <summary>   Gets type of the media. </summary>
        ///
        /// <value> The type of the media. </value>
        [JsonProperty("media_type")]
        public string MediaType { get; internal set; }

        /// <summary>   Gets the metadata. </summary>
        ///
        /// <value> The metadata. </value>
        [JsonProperty("metadata")]
        public Metadata Metadata { get; internal set; }

        /// <summary>   Gets the schema. </summary>
        ///
        /// <value> The schema. </value>
        [JsonProperty("schema")]
        public string Schema { get; internal set; }

        public override string ToString()
        {
            return $"{{Envelope: MediaType={MediaType}, Metadata={Metadata}, Schema={Schema}}}";
        }
    }
}
