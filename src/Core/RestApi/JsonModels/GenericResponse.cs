using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    /// <summary>
    /// This is the "standard" response.
    /// It will always contain a <see cref="Message"/> property
    /// which may simply be empty (the normal condition)
    /// </summary>
    [JsonObject]
    public class GenericResponse
    {
        /// <summary>
        /// This holds any optional message provided in a server response.
        /// </summary>
        [JsonProperty("msg")]
        public string Message { get; set; }

        /// <summary>
        /// Return a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Derived responses end their own ToString with this text, so "msg" appears in every
            // response that inherits it.
            return $"{{GenericResponse: Message={Message}}}";
        }
    }
}
