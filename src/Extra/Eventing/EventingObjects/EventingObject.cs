using System;
using IXVEVO.PdsmqOldManaged.Core;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an interactive object found in the UI. This object tracks standard object names established
    ///     in the API spec, the label for the object and any details the UI might want to attach to the object itself.
    /// </summary>
    public abstract class EventingObject
    {
        /// <summary>
        ///     Constructs a copy of an EventingObject.
        /// </summary>
        /// <param name="other"></param>
        protected EventingObject(EventingObject other)
        {
            // Details is read without a null check, so copying an object whose Details is null
            // depends on how EventDetails handles a null source.
            Details = new EventDetails(other.Details);
            ObjectLabel = other.ObjectLabel;
            ObjectType = other.ObjectType;
        }

        /// <summary>
        /// The details are kept by reference, not copied, so later changes to the caller's
        /// EventDetails show through this object.
        /// </summary>
        protected EventingObject(string objectLabel, string objectType = "undefined", EventDetails details = null)
        {
            ObjectType = objectType;
            ObjectLabel = objectLabel;
            Details = details;
        }

        /// <summary>
        ///     Any and all details to associate with this interactive object
        /// </summary>
        public EventDetails Details { get; protected set; }

        /// <summary>
        ///     Object label used to identify this object in the UI
        /// </summary>
        public string ObjectLabel { get; protected set; }

        /// <summary>
        ///     Object type used to identify this object in the UI. Should be one of the types listed in this directory
        /// </summary>
        public string ObjectType { get; protected set; }
    }
}
