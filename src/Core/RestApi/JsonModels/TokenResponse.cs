/*
 * JSON model for a token reply: account and service IDs, expiration as both a date string and an
 * epoch-seconds string, a nested jwt object, token entropy, and the inherited "msg" field.
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    public sealed class TokenResponse : GenericResponse
    {
        [JsonProperty("accountId")]
        public string AccountId { get; internal set; }

        /// <summary>
        /// Both expiration fields stay strings; nothing here parses or compares them.
        /// </summary>
        [JsonProperty("expirationDate")]
        public string ExpirationDate { get; internal set; }

        [JsonProperty("expirationEpochSec")]
        public string ExpirationEpochSec { get; internal set; }

        [JsonProperty("jwt")]
        public JsonWebToken Jwt { get; internal set; }

        /// <summary>
        /// Nested model for the "jwt" object, holding an enabled flag, a realm and a string array
        /// of capabilities, all set only from within this assembly.
        /// </summary>
        public sealed class JsonWebToken
        {
            [JsonProperty("enabled")]
            public bool Enabled { get; internal set; }

            [JsonProperty("realm")]
            public string Realm { get; internal set; }

            [JsonProperty("capabilities")]
            public string[] Capabilities { get; internal set; }
        }               
        [JsonProperty("serviceId")]
        public string ServiceId { get; internal set; }

        [JsonProperty("tokenEntropy")]
        public string TokenEntropy { get; internal set; }

        public override string ToString()
        {
            return $"{{TokenResponse: AccountId={AccountId}, ExpirationDate={ExpirationDate}, " +
                $"ExpirationEpochSec={ExpirationEpochSec}, Jwt=" +
                $"{Jwt}, ServiceId={ServiceId}, TokenEntropy={TokenEntropy}, {base.ToString()}}}";
        }
    }
}
