using System;
using System.Globalization;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.Serialization;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     One event: an actor performed an action on an object, in a context, with optional details.
    /// </summary>
    public class EventingEvent
    {
        private static readonly LogHelper Log = new LogHelper(typeof(EventingEvent).FullName);

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Takes the object type, label and details from the object; a null object throws.
        /// </summary>
        public EventingEvent(string actor, string action, EventingObject obj, EventContext context)
            : this(actor, action, obj.ObjectType, obj.ObjectLabel, context, obj.Details)
        {
        }

        /// <summary>
        /// A null context stands for an empty one. The details are kept by reference and may be
        /// null.
        /// </summary>
        public EventingEvent(string actor, string action, string objectType, string objectLabel,
            EventContext context, EventDetails details)
        {
            Actor = actor;
            Action = action;
            ObjectType = objectType;
            ObjectLabel = objectLabel;
            Context = context ?? new EventContext();
            Details = details;
            CreationTime = Math.Floor((DateTime.UtcNow - UnixEpoch).TotalMilliseconds);
        }

        public string Action { get; private set; }
        public string Actor { get; private set; }
        public EventContext Context { get; private set; }

        /// <summary>
        ///     The creation time, in whole milliseconds since 1970-01-01 UTC
        /// </summary>
        public double CreationTime { get; private set; }

        public EventDetails Details { get; private set; }
        public string ObjectLabel { get; private set; }
        public string ObjectType { get; private set; }

        /// <summary>
        /// Everything the event carries, in the one dictionary the tracker serializes: the context's
        /// local entries and the details are nested dictionaries, copied so later changes do not
        /// show. The subsession's id is added when one is given. The serializer adds
        /// app_session_uuid itself, so that key is never written here.
        /// </summary>
        public virtual PdsmqDictionary ToPdsmqDictionary(SessionTracker.Subsession subsession = null)
        {
            using (Log.DebugMethod($"subsession={subsession}"))
            {
                var dictionary = new PdsmqDictionary
                {
                    {"app_event_actor", Actor},
                    {"app_event_action", Action},
                    {"app_event_object_type", ObjectType},
                    {"app_event_object_label", ObjectLabel},
                    {"app_event_global_context", Context.GlobalContext?.Value},
                    {"app_event_local_context", new PdsmqDictionary(Context.LocalContext.Dictionary)},
                    {"app_event_details", new EventDetails(Details).Dictionary},
                    {"app_event_creation_time", CreationTime.ToString(CultureInfo.InvariantCulture)}
                };
                if (subsession != null)
                {
                    dictionary.Add("app_subsession_uuid", subsession.Id.ToString());
                }

                return dictionary;
            }
        }
    }

    /// <summary>
    ///     The event that completes a task: it also carries the task result and the time since the
    ///     task's initiated event.
    /// </summary>
    public class CompletionEvent : EventingEvent
    {
        /// <summary>
        /// The initial time is the initiated event's creation time; the duration is measured from
        /// it, so an initial time of 0 (Initiated never called) gives the whole creation time.
        /// </summary>
        public CompletionEvent(string actor, string action, string taskType, string taskLabel, string taskResult,
            double initialTime, EventContext context, EventDetails details)
            : base(actor, action, taskType, taskLabel, context, details)
        {
            TaskResult = taskResult;
            Duration = CreationTime - initialTime;
        }

        /// <summary>
        ///     Milliseconds from the initiated event to this one
        /// </summary>
        public double Duration { get; private set; }

        public string TaskResult { get; private set; }

        public override PdsmqDictionary ToPdsmqDictionary(SessionTracker.Subsession subsession = null)
        {
            var dictionary = base.ToPdsmqDictionary(subsession);
            dictionary.Add("app_event_task_result", TaskResult);
            dictionary.Add("app_event_task_duration", Duration.ToString(CultureInfo.InvariantCulture));
            return dictionary;
        }
    }
}
