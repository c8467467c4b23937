namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an eventing object corresponding to an interactive object labeled "ad".
    /// </summary>
    public sealed class EventingAd : EventingObject
    {
        /// <summary>
        /// Unlike the other objects, the details are required and typed as AdEventDetails.
        /// </summary>
        public EventingAd(string objectLabel, AdEventDetails details) : base(objectLabel, "ad", details)
        {
        }
    }
}
