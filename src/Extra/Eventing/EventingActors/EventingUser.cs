namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingActors
{
    using global::IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects;

    /// <summary>
    /// Imports a series of factory methods that are used to create user-related events.
    /// </summary>
    public static class EventingUser
    {
        /// <summary>
        /// Checked and Unchecked are separate actions on the same checkbox object, so consumers
        /// tell the two states apart by action alone.
        /// </summary>
        private const string ActionChecked = "checked";

        /// <summary>
        /// Shared by the ad, button, hyperlink and tile overloads, which differ only in the object
        /// passed to the constructor.
        /// </summary>
        private const string ActionClicked = "clicked";

        private const string ActionClosed = "closed";

        private const string ActionSubmitted = "submitted";

        private const string ActionUnchecked = "unchecked";

        private const string ActorUser = "user";

        /// <summary>
        /// Forms carry no object type of their own, so this constant supplies it.
        /// </summary>
        private const string ObjectForm = "form";

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingCheckbox"/> was checked.
        /// </summary>
        public static EventingEvent Checked(
            EventingCheckbox checkbox,
            EventContext context = null)
        {
            // The checkbox supplies its own type and label through the four-argument constructor.
            return new EventingEvent(ActorUser, ActionChecked, checkbox, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingAd"/> was clicked.
        /// </summary>
        public static EventingEvent Clicked(
            EventingAd ad,
            EventContext context = null)
        {
            // An ad click uses the same action as button, hyperlink and tile clicks; the object
            // distinguishes them.
            return new EventingEvent(ActorUser, ActionClicked, ad, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingButton"/> was clicked.
        /// </summary>
        public static EventingEvent Clicked(
            EventingButton button,
            EventContext context = null)
        {
            return new EventingEvent(ActorUser, ActionClicked, button, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingHyperlink"/> was clicked.
        /// </summary>
        public static EventingEvent Clicked(
            EventingHyperlink hyperlink,
            EventContext context = null)
        {
            return new EventingEvent(ActorUser, ActionClicked, hyperlink, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingTile"/> was clicked.
        /// </summary>
        public static EventingEvent Clicked(
            EventingTile tile,
            EventContext context = null)
        {
            return new EventingEvent(ActorUser, ActionClicked, tile, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingAd"/> was closed.
        /// </summary>
        public static EventingEvent Closed(
            EventingAd ad,
            EventContext context = null)
        {
            // Closing an ad is a user action, while displaying one is recorded by the app as
            // actor.
            return new EventingEvent(ActorUser, ActionClosed, ad, context);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified form
        /// was submitted.
        /// </summary>
        public static EventingEvent Submitted(
            GenericForm details,
            EventContext context = null)
        {
            // The form is passed twice, once for its label and once as the event details; a null
            // form throws when its label is read.
            return new EventingEvent(ActorUser, ActionSubmitted, ObjectForm, details.ObjectLabel, context, details);
        }

        /// <summary>
        /// Returns an <see cref="EventingEvent"/> that was generated when the specified
        /// <see cref="EventingCheckbox"/> was unchecked.
        /// </summary>
        public static EventingEvent Unchecked(
            EventingCheckbox checkbox,
            EventContext context = null)
        {
            // The mirror of Checked, built from the same checkbox object with the opposite action.
            return new EventingEvent(ActorUser, ActionUnchecked, checkbox, context);
        }
    }
}
