using IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions;
using IXVEVO.PdsmqOldManaged.Properties;
using System;
using System.Globalization;
using System.Text;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Media
{
    /// <summary>
    /// Used internally for message body encode/decode
    /// </summary>
    internal static class MessageEncoder
    {
        /// <summary>
        /// Just change the message into its encoded form.
        /// </summary>
        internal static string EncodeMessage(EncodingScheme encodingScheme, string text)
        {
            // None returns the text unchanged, including null.
            switch (encodingScheme)
            {
                case EncodingScheme.None: return text; //  There isn't any
                // The string is turned into UTF-8 bytes before encoding, so "hi" becomes "aGk=". A
                // null string makes Encoding.UTF8.GetBytes throw ArgumentNullException.
                case EncodingScheme.Base64: return EncodeBase64(text); // base64

                // Should never happen, but needed to avoid compiler warning
                default: throw new ArgumentOutOfRangeException(nameof(encodingScheme),
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, encodingScheme));
            }
        }

        /// <summary>
        /// Just change the binary into its encoded form.
        /// Although PDS doesn't support this, mimic the text one.
        /// </summary>
        public static string EncodeMessage(EncodingScheme encodingScheme, Byte[] data)
        {
            switch (encodingScheme)
            {
                // Raw bytes have no unencoded string form, so None is rejected for binary data
                // even though text accepts it.
                case EncodingScheme.None: // There isn't any
                      throw new ArgumentOutOfRangeException(nameof(encodingScheme),string.Format(
                          CultureInfo.CurrentCulture, Resources.Arg1IsNotValidEncodingScheme, EncodingScheme.None));
                case EncodingScheme.Base64: return EncodeBase64(data); // base64

                // Should never happen, but needed to avoid compiler warning
                default: throw new ArgumentOutOfRangeException(nameof(encodingScheme),
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, encodingScheme));
            }
        }

        /// <summary>
        /// Base64-encode a string.
        /// </summary>
        private static string EncodeBase64(String text)
        {
            return EncodeBase64(Encoding.UTF8.GetBytes(text));
        }

        private static string EncodeBase64(Byte[] bytes)
        {
            // Convert.ToBase64String inserts no line breaks and throws on null.
            return Convert.ToBase64String(bytes);
        }
     }
}
