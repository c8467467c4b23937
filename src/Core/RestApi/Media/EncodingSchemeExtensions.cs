using IXVEVO.PdsmqOldManaged.Properties;
using System;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Media
{
    /// <summary>
    /// Casting the enum should generate these.
    /// However, the enum contains a space in its name (C# syntax error),
    /// so we provide this.
    /// </summary>
    internal static class EncodingSchemeExtensions
    {
        //   T h e   f o l l o w i n g   l i n k s   h a v e   m o r e   i n f o :
        //
        //   https://www.iana.org/assignments/media-types/media-types.xhtml
        //   https://www.w3.org/TR/html40/types.html#type-cdata

        /// <summary>
        /// Get the media subtype suffix for the encoding scheme.
        /// </summary>
        internal static string ToMediaSubtype(this EncodingScheme encodingScheme)
        {
            // Each EncodingScheme member needs a case here. A new member that lacks one reaches
            // the default and throws at run time, not at compile time.
            switch (encodingScheme)
            {
                case EncodingScheme.None: return ""; // None
                // Base64 gives ".b64", and None gives an empty suffix.
                case EncodingScheme.Base64: return ".b64"; // This one is ours (Body is base64 encoded.)

                // Should never happen, but needed to avoid compiler warning
                default: throw new ArgumentOutOfRangeException(nameof(encodingScheme),
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, encodingScheme));
            }
        }
    }
}
