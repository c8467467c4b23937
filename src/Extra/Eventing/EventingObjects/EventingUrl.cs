using System;
using System.Text.RegularExpressions;
using IXVEVO.PdsmqOldManaged.Core;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an eventing object corresponding to an interactive object labeled "url". This object marks the entrance
    ///     or exit of a location external to the device. Also used to mark a downloadable/launchable object that may be
    ///     downloaded outside of the UI's knowledge or a server/website returning a 404. See API specification
    /// </summary>
    public sealed class EventingUrl : EventingObject
    {
        private const RegexOptions RegexOpts = RegexOptions.Compiled;

        private static readonly Regex ValidLabel = new Regex(@"(?i)\A(file|https?)://[^?]+\z", RegexOpts);

        //! Initialize a new url with a label and details
        /*!
            /note Label must be of form ^(file|https?)://[^?]+$
        */
        public EventingUrl(string objectLabel, EventDetails details = null)
            : base(objectLabel, "url", details)
        {
            // The label is checked after the base constructor runs. A null label makes IsMatch
            // throw ArgumentNullException.
            if (!IsValidLabel(objectLabel))
            {
                throw new ArgumentException(
                    @"Object label must be of form ^(file|https?)://[^?]+$",
                    "objectLabel");
            }
        }

        private static bool IsValidLabel(string label)
        {
            return ValidLabel.IsMatch(label);
        }
    }
}
