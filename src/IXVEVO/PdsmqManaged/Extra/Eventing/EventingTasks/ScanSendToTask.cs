/*
 * Records a scan-and-send task as an event, with details describing what was scanned and where it
 * was sent. ScanSendToTaskDetails takes four enum choices and a page count, and turns each enum
 * into schema text through one of four ToSchemaString overloads before storing it in the inherited
 * Dictionary. Any value without a case in its overload throws ArgumentOutOfRangeException, so the
 * details object is never built. ScanSendToTask names itself "task_scan_sendto" to EventingTask
 * and forwards Initiated and Completed, with Completed accepting only these details. Unlike the
 * print and save keys, these keys carry no "app_event_" prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using IXVEVO.PdsmqOldManaged.Properties;
using IXVEVO.PdsmqOldManaged.Extra.Eventing;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks;

namespace IXVEVO.PdsmqManaged.Extra.Eventing.EventingTasks
{
    public sealed class ScanSendToTaskDetails : EventDetails
    {
        /// <summary>
        /// Stored under the plain "schema" key, so a reader can tell which layout the other five
        /// keys follow.
        /// </summary>
        private const string SchemaNameAndVersion = @"app_event_task_scan_sendto/1.0.0";

        public ScanSendToTaskDetails( ScanSendToTaskDetails rhs )
            : base( rhs )
        { }

        /// <summary>
        /// Each enum goes through its own overload, in the order shortcut, variance, mime type,
        /// destination. The first undefined value stops the constructor with an exception.
        /// </summary>
        public ScanSendToTaskDetails( Shortcut shortcut, ShortcutVariance shortcutVariance, MimeType mimeType, Destination destination, int pages )
        {
            Dictionary.Add( @"schema", SchemaNameAndVersion );
            Dictionary.Add( @"scan_sendto_shortcut", shortcut.ToSchemaString() );
            Dictionary.Add( @"scan_sendto_shortcut_variance", shortcutVariance.ToSchemaString() );
            Dictionary.Add( @"scan_sendto_mimetype", mimeType.ToSchemaString() );
            Dictionary.Add( @"scan_sendto_destination", destination.ToSchemaString() );
            // Invariant culture keeps the count culture-neutral; for example, 3 pages becomes "3".
            Dictionary.Add( @"scan_sendto_pages", pages.ToString( CultureInfo.InvariantCulture ) );
        }

        /// <summary>
        /// Unknown is the first member, so it has the value 0. A default(Shortcut) is therefore
        /// Unknown and is written as "unknown".
        /// </summary>
        public enum Shortcut
        {
            Unknown,
            SavePdf,
            SaveJpg,
            SaveText,
            EmailPdf,
            EmailJpg,
            SendCloud,
            EveryDayScan,
            User
        }

        /// <summary>
        /// Each variance maps to a snake-case string; for example, ModifiedOneOff becomes
        /// "modified_one_off".
        /// </summary>
        public enum ShortcutVariance
        {
            Unknown,
            Original,
            OriginalOneOff,
            Modified,
            ModifiedOneOff,
            User,
            UserOneOff
        }

        /// <summary>
        /// The ToSchemaString overload writes these as the MIME-style strings given in each
        /// summary, and Unknown as "unknown".
        /// </summary>
        public enum MimeType
        {
            Unknown,

            /// <summary>
            /// File saved with extension .pdf, "application/pdf"
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// File saved with extension .pdf, "application/pdfsearchable"
            /// </summary>
            ApplicationPdfSearchable,

            /// <summary>
            /// File saved with extension .jpeg, "image/jpg"
            /// </summary>
            ImageJpg,

            /// <summary>
            /// File saved with extension .bmp, "image/bmp"
            /// </summary>
            ImageBmp,

            /// <summary>
            /// File saved with extension .tif, "image/tiff"
            /// </summary>
            ImageTiff,

            /// <summary>
            /// File saved with extension .png, "image/png"
            /// </summary>
            ImagePng,

            /// <summary>
            /// File saved with extension .rtf, "application/rtf"
            /// </summary>
            ApplicationRtf,

            /// <summary>
            /// File saved with extension .txt, "text/unicode"
            /// </summary>
            TextUnicode,

            /// <summary>
            /// File saved with extension .txt, "text/ansi"
            /// </summary>
            TextAnsi,

            /// <summary>
            /// File saved with extension .txt, "text/utf8"
            /// </summary>
            TextUtf8
        }

        /// <summary>
        /// Each destination maps to a snake-case string; for example, CloudGoogleDrive becomes
        /// "cloud_googledrive".
        /// </summary>
        public enum Destination
        {
            Unknown,
            Folder,
            EmailMapi,
            EmailSmtp,
            CloudGoogleDrive,
            CloudDropBox,
            CloudBox,
            CloudOneDrive
        }
    }

    /// <summary>
    /// Four overloads, one per enum nested in ScanSendToTaskDetails. C# picks the overload from the
    /// type of the enum in each call.
    /// </summary>
    internal static class ScanSendToTaskDetailExtensions
    {
        /// <summary>
        /// The cases cover all eight Destination members, so only values cast from an integer
        /// outside them, such as (Destination)20, reach the default.
        /// </summary>
        internal static string ToSchemaString( this ScanSendToTaskDetails.Destination value )
        {
            switch( value )
            {
                case ScanSendToTaskDetails.Destination.Unknown: return @"unknown";
                case ScanSendToTaskDetails.Destination.Folder: return @"folder";
                case ScanSendToTaskDetails.Destination.EmailMapi: return @"email_mapi";
                case ScanSendToTaskDetails.Destination.EmailSmtp: return @"email_smtp";
                case ScanSendToTaskDetails.Destination.CloudGoogleDrive: return @"cloud_googledrive";
                case ScanSendToTaskDetails.Destination.CloudDropBox: return @"cloud_dropbox";
                case ScanSendToTaskDetails.Destination.CloudBox: return @"cloud_box";
                case ScanSendToTaskDetails.Destination.CloudOneDrive: return @"cloud_onedrive";
                default: throw new ArgumentOutOfRangeException( @"value", string.Format( Resources.InternalErrorUnrecognizedValueArg1, value ) );
            }
        }

        /// <summary>
        /// Covers all eleven MimeType members. Both PDF kinds keep distinct strings,
        /// "application/pdf" and "application/pdfsearchable".
        /// </summary>
        internal static string ToSchemaString( this ScanSendToTaskDetails.MimeType value )
        {
            switch( value )
            {
                case ScanSendToTaskDetails.MimeType.Unknown: return @"unknown";
                case ScanSendToTaskDetails.MimeType.ApplicationPdf: return @"application/pdf";
                case ScanSendToTaskDetails.MimeType.ApplicationPdfSearchable: return @"application/pdfsearchable";
                case ScanSendToTaskDetails.MimeType.ImageJpg: return @"image/jpg";
                case ScanSendToTaskDetails.MimeType.ImageBmp: return @"image/bmp";
                case ScanSendToTaskDetails.MimeType.ImageTiff: return @"image/tiff";
                case ScanSendToTaskDetails.MimeType.ImagePng: return @"image/png";
                case ScanSendToTaskDetails.MimeType.ApplicationRtf: return @"application/rtf";
                case ScanSendToTaskDetails.MimeType.TextUnicode: return @"text/unicode";
                case ScanSendToTaskDetails.MimeType.TextAnsi: return @"text/ansi";
                case ScanSendToTaskDetails.MimeType.TextUtf8: return @"text/utf8";
                default: throw new ArgumentOutOfRangeException( @"value", string.Format( Resources.InternalErrorUnrecognizedValueArg1, value ) );
            }
        }

        /// <summary>
        /// Covers all nine Shortcut members. The resource message is formatted with the
        /// unrecognized value before it is thrown.
        /// </summary>
        internal static string ToSchemaString( this ScanSendToTaskDetails.Shortcut value )
        {
            switch( value )
            {
                case ScanSendToTaskDetails.Shortcut.Unknown: return @"unknown";
                case ScanSendToTaskDetails.Shortcut.SavePdf: return @"save_pdf";
                case ScanSendToTaskDetails.Shortcut.SaveJpg: return @"save_jpg";
                case ScanSendToTaskDetails.Shortcut.SaveText: return @"save_text";
                case ScanSendToTaskDetails.Shortcut.EmailPdf: return @"email_pdf";
                case ScanSendToTaskDetails.Shortcut.EmailJpg: return @"email_jpg";
                case ScanSendToTaskDetails.Shortcut.SendCloud: return @"send_cloud";
                case ScanSendToTaskDetails.Shortcut.EveryDayScan: return @"every_day_scan";
                case ScanSendToTaskDetails.Shortcut.User: return @"user";
                default: throw new ArgumentOutOfRangeException( @"value", string.Format( Resources.InternalErrorUnrecognizedValueArg1, value ) );
            }
        }

        /// <summary>
        /// Covers all seven ShortcutVariance members. Both User and Shortcut.User yield "user", and
        /// the key they are stored under keeps them apart.
        /// </summary>
        internal static string ToSchemaString( this ScanSendToTaskDetails.ShortcutVariance value )
        {
            switch( value )
            {
                case ScanSendToTaskDetails.ShortcutVariance.Unknown: return @"unknown";
                case ScanSendToTaskDetails.ShortcutVariance.Original: return @"original";
                case ScanSendToTaskDetails.ShortcutVariance.OriginalOneOff: return @"original_one_off";
                case ScanSendToTaskDetails.ShortcutVariance.Modified: return @"modified";
                case ScanSendToTaskDetails.ShortcutVariance.ModifiedOneOff: return @"modified_one_off";
                case ScanSendToTaskDetails.ShortcutVariance.User: return @"user";
                case ScanSendToTaskDetails.ShortcutVariance.UserOneOff: return @"user_one_off";
                default: throw new ArgumentOutOfRangeException( @"value", string.Format( Resources.InternalErrorUnrecognizedValueArg1, value ) );
            }
        }
    }

    public sealed class ScanSendToTask : EventingTask
    {
        /// <summary>
        /// eventContext may be omitted, and its null default reaches the base constructor
        /// unchanged.
        /// </summary>
        public ScanSendToTask( EventContext eventContext = null )
            : base( @"task", @"task_scan_sendto", eventContext )
        { }

        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        /// <summary>
        /// taskResult has no default here, so every caller must supply it. details may still be
        /// null.
        /// </summary>
        public CompletionEvent Completed( string taskResult, ScanSendToTaskDetails details = null )
        {
            return base.Completed( taskResult, details );
        }
    }

}
