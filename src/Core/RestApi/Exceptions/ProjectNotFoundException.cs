/*
 * Exception carrying the project ID that could not be found; GetObjectData writes the ID and the
 * private deserializing constructor reads it back under the same key.
 */
using IXVEVO.PdsmqOldManaged.Common;
using System;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
    [Serializable]
    public sealed class ProjectNotFoundException : BaseException
    {
        public string ProjectId { get; private set; }

        /// <summary>
        /// The default message is built from projectId before ThrowIf checks it, because base
        /// constructor arguments are evaluated first; a message supplied by the caller replaces the
        /// default.
        /// </summary>
        internal ProjectNotFoundException(string projectId, string message = null, System.Exception innerException = null)
            : base(message ?? $"A project with the ID '{projectId}' was not found", innerException)
        {
            ThrowIf.ParamNull(projectId, nameof(projectId));

            ProjectId = projectId;
        }

        private ProjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ProjectId = info.GetString(nameof(ProjectId));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(nameof(ProjectId), ProjectId, typeof(string));
        }

        public override string ToString()
        {
            return $"{{ProjectNotFoundException: ProjectId={ProjectId}, {base.ToString()}}}";
        }
    }
}
