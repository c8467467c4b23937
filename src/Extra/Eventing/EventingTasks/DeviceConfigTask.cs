using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    /// <summary>
    ///     Device configure task.
    ///
    ///     This task builds a pair of _initiated and _completed eventing events. The task_type of
    ///     these events will be task and the task_label will be task_device_config.
    /// </summary>
    public sealed class DeviceConfigTask : EventingTask
    {
        /// <summary>
        /// Each instance gets its own task GUID and a copy of the given context, so build one task
        /// object per device configuration attempt and use it for both events.
        /// </summary>
        public DeviceConfigTask(EventContext eventContext = null)
            : base ("task", "task_device_config", eventContext)
        {
        }

        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        /// <summary>
        /// The task result must match the pattern enforced in EventingTask.Completed, such as
        /// "success", "unknown", "error" or "error_timeout", or an ArgumentException is thrown.
        /// </summary>
        public CompletionEvent Completed(string taskResult, DeviceConfigTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
