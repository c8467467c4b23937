using IXVEVO.PdsmqOldManaged.Core;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an eventing object corresponding to an interactive object labeled "screen".
    /// </summary>
    public sealed class EventingScreen : EventingObject
    {
        /// <summary>
        /// Screen labels are stored as given, with no format check, unlike hyperlinks.
        /// </summary>
        public EventingScreen(string objectLabel, EventDetails details = null)
            : base(objectLabel, "screen", details)
        {
        }
    }
}
