using IXVEVO.PdsmqOldManaged.Core;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an eventing object corresponding to an interactive object labeled "button", usually attached to an
    ///     EventingControl click
    /// </summary>
    public sealed class EventingButton : EventingObject
    {
        /// <summary>
        /// The details are optional and may stay null. No label format is enforced for buttons.
        /// </summary>
        public EventingButton(string objectLabel, EventDetails details = null)
            : base(objectLabel, "button", details)
        {
        }
    }
}
