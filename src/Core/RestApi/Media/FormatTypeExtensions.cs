using IXVEVO.PdsmqOldManaged.Properties;
using System;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Media
{
    /// <summary>
    /// Casting the enum should generate these.
    /// </summary>
    // However, the enum contains a lower case char in its name (C# syntax error),
    // so we provide this.
    //
    // T h e   f o l l o w i n g   l i n k s   h a v e   m o r e   i n f o :
    //
    // https://www.iana.org/assignments/media-types/media-types.xhtml
    // https://www.w3.org/TR/html40/types.html#type-cdata
    // https://tools.ietf.org/html/rfc7159 (json)
    // https://www.w3.org/TR/REC-xml/ (xml)
    // https://tools.ietf.org/html/rfc7303 (xml)
    //
    internal static class FormatTypeExtensions
    {
        /// <summary>
        /// This gives the media type string for each format. XML maps to "text/xml", not
        /// "application/xml". A format without a case throws from the default branch.
        /// </summary>
        internal static string ToMediaType(this MessageFormat messageFormat)
        {
            switch (messageFormat)
            {
                case MessageFormat.Json: return "application/json";
                case MessageFormat.Plain: return "text/plain";
                case MessageFormat.Xml: return "text/xml";

                // Should never happen, but needed to avoid compiler warning
                default: throw new ArgumentOutOfRangeException(nameof(messageFormat),
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, messageFormat));
            }
        }
    }
}
