using System;
using System.Text.RegularExpressions;
using IXVEVO.PdsmqOldManaged.Core;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects
{
    /// <summary>
    ///     Represents an eventing object corresponding to an interactive object labeled "hyperlink".
    /// </summary>
    /// <remarks>
    ///     (/FLOWNAME.flow)([/SCREENPATH]+)#url_HYPERLINKNAME
    ///     SCREENPATH - zero or more directory and screen names, optionally separated by / (e.g. /Machine/Landing)
    ///     Consecutive slashes are not allowed.
    ///     Use this flexibility to omit portions of a path that is fully specified
    ///     in a screen transition event.
    /// </remarks>
    public sealed class EventingHyperlink : EventingObject
    {
        private const RegexOptions RegexOpts = RegexOptions.Compiled | RegexOptions.ECMAScript;

        /// <summary>
        /// The label must end in "#url_" plus a control name. Each name segment starts and ends
        /// with a letter or digit, and ECMAScript keeps \w to ASCII. For example,
        /// "/Setup.flow/Machine/Landing#url_Help" matches, and "Landing#url_Help" fails because it
        /// has no leading slash.
        /// </summary>
        private static readonly Regex RegexValidLabel =
            new Regex(
                "^(/[A-Za-z0-9](\\w*[A-Za-z0-9])?\\.flow)?(/[A-Za-z0-9](\\w*[A-Za-z0-9])?(/[A-Za-z0-9](\\w*[A-Za-z0-9])?)*)?/[A-Za-z0-9](\\w*[A-Za-z0-9])?(-[A-Za-z0-9]+)?(#url_[A-Za-z0-9]([-\\w]*[A-Za-z0-9])?)$",
                RegexOpts);

        public EventingHyperlink(string objectLabel, EventDetails details = null)
            : base(objectLabel, "hyperlink", details)
        {
            // The check runs after the base constructor has already set the fields. A null label
            // throws ArgumentNullException from IsMatch.
            if (!RegexValidLabel.IsMatch(objectLabel))
            {
                throw new ArgumentException(
                    "objectLabel is not formatted correctly. Must be of form [/<Flow>.flow][/<ScreenPath>]/<ScreenName>[-<Mode>]#url_<ControlName>",
                    "objectLabel");
            }
        }
    }
}
