/*
 * Holds a project's id and name as read-only values, and groups them in a read-only collection.
 * AsProjectInfoCollection first copies any sequence into a new list, so the collection it returns
 * does not follow later changes to that sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXVEVO.PdsmqOldManaged.Core.Client
{
    /// <summary>
    /// A project on the server, as the client reports it.
    /// </summary>
    public sealed class ProjectInfo
    {
        public string ProjectId { get; }

        public string ProjectName { get; }

        public ProjectInfo(string projectId, string projectName)
        {
            ProjectId = projectId;
            ProjectName = projectName;
        }

        public override string ToString()
        {
            return $"{{ProjectInfo: ProjectId={ProjectId}, ProjectName={ProjectName}}}";
        }
    }

    public sealed class ProjectInfoCollection : ReadOnlyCollection<ProjectInfo>
    {
        /// <summary>
        /// The base class wraps the given list without copying it, so changes made to that list
        /// through another reference show through this collection.
        /// </summary>
        public ProjectInfoCollection(IList<ProjectInfo> list) : base(list)
        {
        }
    }

    public static class ProjectInfoExtensions
    {
        public static ProjectInfoCollection AsProjectInfoCollection(this IEnumerable<ProjectInfo> source)
        {
            return new ProjectInfoCollection(source.ToList());
        }
    }
}
