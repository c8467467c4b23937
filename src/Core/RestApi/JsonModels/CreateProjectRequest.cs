/*
 * Request body holding one field: ProjectName serializes under the JSON key "name", e.g.
 * {"name":"orders"}, and ToString echoes it.
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    /// <summary>
    /// JSON Model: POST v1/admin/projects
    /// </summary>
    [JsonObject]
    internal sealed class CreateProjectRequest
    {
        [JsonProperty("name")]
        public string ProjectName { get; set; }

        public override string ToString()
        {
            return $"{{CreateProjectRequest: ProjectName={ProjectName}}}";
        }
    }
}
