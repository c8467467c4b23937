using System.Globalization;
using System.Text.RegularExpressions;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    /// <summary>
    ///     File download task.
    ///
    ///     This task builds a pair of _initiated and _completed eventing events. The task_type of
    ///     these events will be task and the task_label will be task_file_download.
    /// </summary>
    public sealed class FileDownloadTask : EventingTask
    {
        /// <summary>
        /// Builds paired initiated and completed events with task_type "task" and task_label
        /// "task_file_download"; each instance has its own task GUID.
        /// </summary>
        public FileDownloadTask(EventContext eventContext = null)
            : base("task", "task_file_download", eventContext)
        {
        }

        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        public CompletionEvent Completed(string taskResult, FileDownloadTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }

    /// <summary>
    ///     File download task details.
    ///
    ///     This class encapsulates details describing the file download task.
    /// </summary>
    public sealed class FileDownloadTaskDetails : EventDetails
    {
        private const string SchemaNameAndVersion = "app_event_task_file_download/1.0.0";

        private static readonly Regex InstallVersionRegex = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+(\.[0-9]+)?$");

        /// <summary>
        /// Null arguments are still added under their keys. A download size of 0 means the size was
        /// not given.
        /// </summary>
        public FileDownloadTaskDetails(string downloadName, string downloadUrl,
            double downloadSize = 0)
        {
            Dictionary.Add("download_name", downloadName);
            Dictionary.Add("download_url", downloadUrl);
            // Invariant, like the page counts, so 1.5 is written as "1.5" under any locale.
            Dictionary.Add("download_size", downloadSize.ToString(CultureInfo.InvariantCulture));
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }
}
