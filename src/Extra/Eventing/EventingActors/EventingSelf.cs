namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingActors
{
    /// <summary>
    /// Imports a series of factory methods that are used to create self-related events.
    /// </summary>
    public static class EventingSelf
    {
        /// <summary>
        /// Self events have no object instance, so each method supplies the object type and an
        /// empty label itself.
        /// </summary>
        private const string ActorSelf = "self";

        private const string ObjectApp = "application";

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated whenever the current
        /// application was activated after being suspended.
        /// </summary>
        public static EventingEvent Activated(
            EventContext eventContext = null,
            EventDetails eventDetails = null)
        {
            // The label is empty because the application is the only object of this kind; context
            // and details may both be null.
            return new EventingEvent(
                ActorSelf,
                "activated",
                ObjectApp,
                string.Empty,
                eventContext,
                eventDetails);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated whenever the current
        /// application was resumed after being activated.
        /// </summary>
        public static EventingEvent Resumed(
            EventContext eventContext = null,
            EventDetails eventDetails = null)
        {
            return new EventingEvent(
                ActorSelf,
                "resumed",
                ObjectApp,
                string.Empty,
                eventContext,
                eventDetails);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated whenever the current
        /// application was suspended.
        /// </summary>
        public static EventingEvent Suspended(
            EventContext eventContext = null,
            EventDetails eventDetails = null)
        {
            // Same shape as the other self events; only the action string differs.
            return new EventingEvent(ActorSelf, "suspended", ObjectApp, string.Empty, eventContext, eventDetails);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated whenever the current
        /// application was exited.
        /// </summary>
        public static EventingEvent Terminated(
            EventContext eventContext = null,
            EventDetails eventDetails = null)
        {
            return new EventingEvent(
                ActorSelf,
                "terminated",
                ObjectApp,
                string.Empty,
                eventContext,
                eventDetails);
        }
    }
}
