using IXVEVO.PdsmqOldManaged.Core;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an eventing object corresponding to an interactive object labeled "tile".
    /// </summary>
    public sealed class EventingTile : EventingObject
    {
        /// <summary>
        /// Tile labels are not validated, and the details may be null.
        /// </summary>
        public EventingTile(string objectLabel, EventDetails details = null)
            : base(objectLabel, "tile", details)
        {
        }
    }
}
