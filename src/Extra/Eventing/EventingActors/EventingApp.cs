namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingActors
{
    using global::IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects;
    using static global::IXVEVO.PdsmqOldManaged.Extra.Eventing.SessionTracker;

    /// <summary>
    /// Imports a series of factory methods that are used to create app-related events.
    /// </summary>
    public static class EventingApp
    {
        /// <summary>
        /// Every event this class builds names the app as actor; ad and screen share this one
        /// action so both overloads emit the same verb.
        /// </summary>
        private const string ActionDisplayed = "displayed";

        private const string ActorApp = "app";

        private const string ObjectSession = "session";

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingAd"/> was displayed.
        /// </summary>
        public static EventingEvent Displayed(
            EventingAd ad,
            EventContext context = null)
        {
            // The four-argument constructor takes the object itself, so the object's own type and
            // label come from the ad rather than from this class.
            return new EventingEvent(ActorApp, ActionDisplayed, ad, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingScreen"/> was displayed.
        /// </summary>
        public static EventingEvent Displayed(
            EventingScreen screen,
            EventContext context = null)
        {
            return new EventingEvent(ActorApp, ActionDisplayed, screen, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the supplied
        /// <see cref="OnRamp"/> instance expired because it had not been refreshed in a timely
        /// manner.
        /// </summary>
        public static EventingEvent Expired(
            OnRamp onRamp,
            EventContext context = null,
            EventDetails details = null)
        {
            // Session events use the OnRamp's string form as the object label, so onRamp must not
            // be null or the call throws before any event is built.
            return new EventingEvent(ActorApp, "expired", ObjectSession, onRamp.ToString(), context, details);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the supplied generic
        /// report was generated.
        /// </summary>
        public static EventingEvent Generated(
            GenericReport report,
            EventContext context = null)
        {
            // The report is passed twice, once for its label and once as the event details, so its
            // label and details always travel together.
            return new EventingEvent(ActorApp, "generated", "report", report.ObjectLabel, context, report);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingUrl"/> was launched via a mechanism other than a hyperlink.
        /// </summary>
        public static EventingEvent Launched(
            EventingUrl url,
            EventContext context = null)
        {
            // Built the same way as the display events, with the URL supplying its own type and
            // label.
            return new EventingEvent(ActorApp, "launched", url, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the supplied
        /// <see cref="OnRamp"/> instance started a new session.
        /// </summary>
        public static EventingEvent Started(
            OnRamp onRamp,
            EventContext context = null,
            EventDetails details = null)
        {
            // Started, Stopped and Expired differ only in the action string, so one session's
            // events share the same object type and label.
            return new EventingEvent(ActorApp, "started", ObjectSession, onRamp.ToString(), context, details);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the supplied
        /// <see cref="OnRamp"/> instance stopped a session.
        /// </summary>
        public static EventingEvent Stopped(
            OnRamp onRamp,
            EventContext context = null,
            EventDetails details = null)
        {
            return new EventingEvent(ActorApp, "stopped", ObjectSession, onRamp.ToString(), context, details);
        }
    }
}
