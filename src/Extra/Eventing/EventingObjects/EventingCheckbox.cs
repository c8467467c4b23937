namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an eventing object corresponding to an interactive object labeled "checkbox". Checkbox is a bit of a
    ///     misnomer. Use this object for any UI element that is a 2-valued (bool) input with a label describing what
    ///     it is attached to. Acknowledgement controls with a check mark (e.g. dismissable
    ///     overlays) and on/off toggles are also considered to be checkbox elements.
    /// </summary>
    public sealed class EventingCheckbox : EventingObject
    {
        /// <summary>
        /// The type string stays "checkbox" for any two-valued control, toggles included, so
        /// reports group them together. The label is not validated.
        /// </summary>
        public EventingCheckbox(string objectLabel, EventDetails details = null)
            : base(objectLabel, "checkbox", details)
        {
        }
    }
}
