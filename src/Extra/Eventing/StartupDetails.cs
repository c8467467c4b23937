namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     Optional details that travel with the session's started event.
    /// </summary>
    public sealed class StartupDetails : EventDetails
    {
    }
}
