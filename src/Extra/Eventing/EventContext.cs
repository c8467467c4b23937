using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     The global context of an event, typically the "country/locale" value (e.g. "US.en").
    /// </summary>
    public sealed class GlobalContext
    {
        /// <summary>
        /// Null is allowed: no global context has been set yet.
        /// </summary>
        public GlobalContext(string globalContext)
        {
            Value = globalContext;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    ///     The local context of an event: key-value pairs describing where in the application it occurred.
    /// </summary>
    public sealed class LocalContext
    {
        /// <summary>
        /// The entries are copied, so adding to this context leaves the caller's dictionary
        /// unchanged.
        /// </summary>
        public LocalContext(IDictionary<string, string> localContext)
        {
            ThrowIf.ParamNull(localContext, nameof(localContext));
            Dictionary = new Dictionary<string, string>(localContext);
        }

        public IDictionary<string, string> Dictionary { get; private set; }
    }

    /// <summary>
    ///     The context an event is raised in: one global context and the local context entries.
    /// </summary>
    public class EventContext
    {
        /// <summary>
        /// No global context and no local entries.
        /// </summary>
        public EventContext() : this(new GlobalContext(null))
        {
        }

        /// <summary>
        /// A real copy: the local entries are copied, so a task adding its GUID to its copy leaves
        /// the original unchanged. The global context is immutable and is shared.
        /// </summary>
        public EventContext(EventContext other)
        {
            ThrowIf.ParamNull(other, nameof(other));
            GlobalContext = other.GlobalContext;
            LocalContext = new LocalContext(other.LocalContext.Dictionary);
        }

        public EventContext(GlobalContext globalContext)
            : this(globalContext, new LocalContext(new Dictionary<string, string>()))
        {
        }

        public EventContext(GlobalContext globalContext, LocalContext localContext)
        {
            GlobalContext = globalContext;
            LocalContext = localContext;
        }

        public GlobalContext GlobalContext { get; private set; }

        public LocalContext LocalContext { get; private set; }

        /// <summary>
        /// A key that is already present throws ArgumentException.
        /// </summary>
        public void AddToLocalContext(string key, string value)
        {
            LocalContext.Dictionary.Add(key, value);
        }
    }
}
