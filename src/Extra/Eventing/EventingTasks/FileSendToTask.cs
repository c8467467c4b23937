/*
 * Defines the send-to eventing task and the details attached to its completion event.
 * FileSendToTask fixes the task type to "task" and the label to "task_file_sendto". Its public
 * Completed admits only FileSendToTaskDetails and then calls the protected base method.
 * FileSendToTaskDetails converts four enums into schema strings through the extension methods
 * below, and stores them in its dictionary with the page count and the schema name. Each converter
 * throws ArgumentOutOfRangeException for a value that has no case, so a new enum member needs a
 * matching case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    public sealed class FileSendToTask : EventingTask
    {
        public FileSendToTask(EventContext eventContext = null)
            : base("task", "task_file_sendto", eventContext)
        {
        }

        /// <summary>
        /// Delegates to the base, which records the start time that Completed later reports, so
        /// call this before Completed.
        /// </summary>
        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        /// <summary>
        /// Typed entry to the protected base Completed, which rejects a null or badly formatted
        /// taskResult.
        /// </summary>
        public CompletionEvent Completed(string taskResult, FileSendToTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }

    public sealed class FileSendToTaskDetails : EventDetails
    {
        /// <summary>
        /// Unknown maps to "unknown", like the Unknown member of the other enums, giving a value
        /// that converts without throwing when the shortcut is not classified.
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
            User,
        }

        /// <summary>
        /// The OneOff members map to names with a _one_off suffix, e.g. ModifiedOneOff gives
        /// "modified_one_off".
        /// </summary>
        public enum ShortcutVariance
        {
            Unknown,
            Modified,
            ModifiedOneOff,
            Original,
            OriginalOneOff,
            User,
            UserOneOff,
        }

        /// <summary>
        /// Converted to slash-separated strings rather than snake_case, e.g.
        /// ApplicationPdfSearchable gives "application/pdfsearchable" and TextUtf8 gives
        /// "text/utf8".
        /// </summary>
        public enum MimeType
        {
            Unknown,
            ApplicationPdf,
            ApplicationPdfSearchable,
            ImageJpg,
            ImageBmp,
            ImageTiff,
            ImagePng,
            ApplicationRtf,
            TextUnicode,
            TextAnsi,
            TextUtf8,
        }

        /// <summary>
        /// Cloud members map to a cloud_ prefix followed by the service name run together, e.g.
        /// CloudGoogleDrive gives "cloud_googledrive".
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
            CloudOneDrive,
        }

        /// <summary>
        /// Stored under the "schema" key by the converting constructor, naming the payload format
        /// that the other scan_sendto_ keys follow.
        /// </summary>
        private const string SchemaNameAndVersion = "app_event_task_file_sendto/1.0.0";

        //  Copy constructor
        //
        public FileSendToTaskDetails(FileSendToTaskDetails other)
            : base(other)
        {
        }

        /// <summary>
        /// Converts the destination first, then the mime type, then the shortcut and the variance;
        /// if any conversion throws, the constructor fails and no details object is returned. Pages
        /// is formatted with the invariant culture, so the text does not depend on the current
        /// locale. It is not range-checked, so 0 or -1 are written as "0" and "-1".
        /// </summary>
        public FileSendToTaskDetails(Shortcut shortcut, ShortcutVariance shortcutVariance, MimeType mimeType,
            Destination destination,
            int pages)
        {
            Dictionary.Add("scan_sendto_destination", destination.ToSchemaString());
            Dictionary.Add("scan_sendto_mimetype", mimeType.ToSchemaString());
            Dictionary.Add("scan_sendto_pages", pages.ToString(CultureInfo.InvariantCulture));
            Dictionary.Add("scan_sendto_shortcut", shortcut.ToSchemaString());
            Dictionary.Add("scan_sendto_shortcut_variance", shortcutVariance.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    internal static class FileSendToTaskDetailExtensions
    {
        /// <summary>
        /// Each Destination member maps to one string; a value cast from an undefined number falls
        /// to the default and throws ArgumentOutOfRangeException naming the value.
        /// </summary>
        internal static string ToSchemaString(this FileSendToTaskDetails.Destination value)
        {
            switch (value)
            {
                case FileSendToTaskDetails.Destination.Unknown:
                    return "unknown";
                case FileSendToTaskDetails.Destination.Folder:
                    return "folder";
                case FileSendToTaskDetails.Destination.EmailMapi:
                    return "email_mapi";
                case FileSendToTaskDetails.Destination.EmailSmtp:
                    return "email_smtp";
                case FileSendToTaskDetails.Destination.CloudGoogleDrive:
                    return "cloud_googledrive";
                case FileSendToTaskDetails.Destination.CloudDropBox:
                    return "cloud_dropbox";
                case FileSendToTaskDetails.Destination.CloudBox:
                    return "cloud_box";
                case FileSendToTaskDetails.Destination.CloudOneDrive:
                    return "cloud_onedrive";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Mapping used for the scan_sendto_mimetype key; undefined values throw as in the other
        /// converters.
        /// </summary>
        internal static string ToSchemaString(this FileSendToTaskDetails.MimeType value)
        {
            switch (value)
            {
                case FileSendToTaskDetails.MimeType.Unknown:
                    return "unknown";
                case FileSendToTaskDetails.MimeType.ApplicationPdf:
                    return "application/pdf";
                case FileSendToTaskDetails.MimeType.ApplicationPdfSearchable:
                    return "application/pdfsearchable";
                case FileSendToTaskDetails.MimeType.ImageJpg:
                    return "image/jpg";
                case FileSendToTaskDetails.MimeType.ImageBmp:
                    return "image/bmp";
                case FileSendToTaskDetails.MimeType.ImageTiff:
                    return "image/tiff";
                case FileSendToTaskDetails.MimeType.ImagePng:
                    return "image/png";
                case FileSendToTaskDetails.MimeType.ApplicationRtf:
                    return "application/rtf";
                case FileSendToTaskDetails.MimeType.TextUnicode:
                    return "text/unicode";
                case FileSendToTaskDetails.MimeType.TextAnsi:
                    return "text/ansi";
                case FileSendToTaskDetails.MimeType.TextUtf8:
                    return "text/utf8";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Mapping for the scan_sendto_shortcut key, e.g. EveryDayScan becomes "every_day_scan".
        /// </summary>
        internal static string ToSchemaString(this FileSendToTaskDetails.Shortcut value)
        {
            switch (value)
            {
                case FileSendToTaskDetails.Shortcut.Unknown:
                    return "unknown";
                case FileSendToTaskDetails.Shortcut.SavePdf:
                    return "save_pdf";
                case FileSendToTaskDetails.Shortcut.SaveJpg:
                    return "save_jpg";
                case FileSendToTaskDetails.Shortcut.SaveText:
                    return "save_text";
                case FileSendToTaskDetails.Shortcut.EmailPdf:
                    return "email_pdf";
                case FileSendToTaskDetails.Shortcut.EmailJpg:
                    return "email_jpg";
                case FileSendToTaskDetails.Shortcut.SendCloud:
                    return "send_cloud";
                case FileSendToTaskDetails.Shortcut.EveryDayScan:
                    return "every_day_scan";
                case FileSendToTaskDetails.Shortcut.User:
                    return "user";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Mapping for the scan_sendto_shortcut_variance key; Shortcut.User and
        /// ShortcutVariance.User both yield "user" and are told apart only by the key they are
        /// stored under.
        /// </summary>
        internal static string ToSchemaString(this FileSendToTaskDetails.ShortcutVariance value)
        {
            switch (value)
            {
                case FileSendToTaskDetails.ShortcutVariance.Unknown:
                    return "unknown";
                case FileSendToTaskDetails.ShortcutVariance.Modified:
                    return "modified";
                case FileSendToTaskDetails.ShortcutVariance.ModifiedOneOff:
                    return "modified_one_off";
                case FileSendToTaskDetails.ShortcutVariance.Original:
                    return "original";
                case FileSendToTaskDetails.ShortcutVariance.OriginalOneOff:
                    return "original_one_off";
                case FileSendToTaskDetails.ShortcutVariance.User:
                    return "user";
                case FileSendToTaskDetails.ShortcutVariance.UserOneOff:
                    return "user_one_off";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
