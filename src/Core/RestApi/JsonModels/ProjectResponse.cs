/*
 * JSON model for a project reply, mapping the keys projectid and projectname onto two strings that
 * only this assembly can set.
 */
using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    [JsonObject]
    public sealed class ProjectResponse
    {
        [JsonProperty("projectid")]
        public string ProjectId { get; internal set; }

        [JsonProperty("projectname")]
        public string ProjectName { get; internal set; }

        public override string ToString()
        {
            return $"{{ProjectResponse: ProjectId={ProjectId}, ProjectName={ProjectName}}}";
        }
    }
}
