/*
 * Base for eventing tasks that emit an initiated event and a later completion event sharing one
 * task guid, type, label and context. The constructor always builds a new EventContext for the
 * task and records the guid in it. Initiated stores the initiated event's creation time, and
 * Completed validates the result string and passes that time to the CompletionEvent, so Initiated
 * should run first.
 */
using System;
using System.Text.RegularExpressions;
using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    public class EventingTask
    {
        private const RegexOptions RegexOpts = RegexOptions.Compiled | RegexOptions.ECMAScript;

        private const string
            ActorNameSelf = "self";

        /// <summary>
        /// Accepts success, unknown, error, or error_ followed either by a letter and at least one
        /// more letter or digit, or by digits only: "error_timeout" and "error_404" pass, "error_a"
        /// and "Success" fail.
        /// </summary>
        private static readonly Regex RegexValidTaskResult
            = new Regex(@"^(success|unknown|(error(_([a-zA-Z][a-zA-Z0-9]+|[0-9]+))?))$", RegexOpts);

        private double _initialTime;

        protected EventingTask(string taskType, string taskLabel, EventContext eventContext = null)
        {
            this.EventContext = eventContext == null ? new EventContext() : new EventContext(eventContext);
            TaskGuid = Guid.NewGuid();
            TaskLabel = taskLabel;
            TaskType = taskType;
            this.EventContext.AddToLocalContext("_app_event_task_guid", TaskGuid.ToString());
        }

        public EventContext EventContext { get; private set; }
        public Guid TaskGuid { get; private set; }
        public string TaskLabel { get; private set; }
        public string TaskType { get; private set; }

        public virtual EventingEvent Initiated()
        {
            var initiatedEvent = new EventingEvent(ActorNameSelf, "initiated", TaskType, TaskLabel, this.EventContext, null);
            _initialTime = initiatedEvent.CreationTime;

            return initiatedEvent;
        }

        protected CompletionEvent Completed(string taskResult = "", EventDetails details = null)
        {
            ThrowIf.ParamNull(taskResult, "taskResult");

            if (!RegexValidTaskResult.IsMatch(taskResult))
                throw new ArgumentException(
                    "Task result is not formatted correctly. Must be of form success|unknown|(error(_([a-zA-Z][a-zA-Z0-9]+|[0-9]+))?)",
                    "taskResult");

            return new CompletionEvent(ActorNameSelf, "completed",
                TaskType, TaskLabel, taskResult, _initialTime, this.EventContext, details);
        }
    }
}
