/*
 * Builds the details payload for an image acquire task and the task type that reports it.
 * ImageAcquireTaskDetails turns three enums, a megapixel figure and a page count into string
 * entries in the inherited Dictionary, mapping each enum to a fixed lowercase token through the
 * ToSchemaString extensions and adding a schema entry last. ImageAcquireTask takes an optional
 * EventContext, and its Completed accepts only ImageAcquireTaskDetails; both events are built by
 * EventingTask.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    /// <summary>
    ///     Represents an eventing task device details object with all of the relevant information
    /// </summary>
    public sealed class ImageAcquireTaskDetails : EventDetails
    {
        /// <summary>
        /// Stored under the "schema" key by the field constructor, naming the layout the other keys
        /// follow.
        /// </summary>
        private const string SchemaNameAndVersion = "app_event_task_image_acquire/1.0.0";

        /// <summary>
        /// Unknown is declared first and so has value 0, meaning a default-initialized value
        /// serializes as "unknown"; MimeType and Source follow the same rule.
        /// </summary>
        public enum ItemType
        {
            Unknown,
            Document,
            Photo
        }

        public enum MimeType
        {
            Unknown,
            ApplicationPdf,
            ImageJpg,
            ImageBmp,
            ImageTiff,
            ImagePng
        }

        public enum Source
        {
            Unknown,
            Camera,
            File
        }

        /// <summary>
        /// Copy constructor; all copying is done by the EventDetails base, and no entries are added
        /// here.
        /// </summary>
        public ImageAcquireTaskDetails(ImageAcquireTaskDetails other) : base(other)
        {
        }

        /// <summary>
        /// Each enum passes through ToSchemaString before its Add, so a value outside the declared
        /// members, such as (Source)9, throws ArgumentOutOfRangeException and construction fails.
        /// megapixels and numPages are not range checked, so zero or negative values are written as
        /// given.
        /// </summary>
        public ImageAcquireTaskDetails(ItemType itemType, float megapixels, Source source, MimeType mimeType,
            int numPages)
        {
            Dictionary.Add("image_acquire_itemtype", itemType.ToSchemaString());
            // One decimal place in the invariant culture, like the pages below, so 12.34 becomes
            // "12.3" under any locale.
            Dictionary.Add("image_acquire_megapixels", megapixels.ToString("0.0", CultureInfo.InvariantCulture));
            Dictionary.Add("image_acquire_mimetype", mimeType.ToSchemaString());
            // Invariant formatting gives plain digits whatever the current culture, e.g. 3 becomes
            // "3" and -2 becomes "-2".
            Dictionary.Add("image_acquire_pages", numPages.ToString(CultureInfo.InvariantCulture));
            Dictionary.Add("image_acquire_source", source.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    /// <summary>
    ///     Private extension methods
    /// </summary>
    internal static class ImageAcquireDetailsExtensions
    {
        /// <summary>
        /// Matches on each member by name, not by numeric value, so e.g. Photo yields "photo".
        /// </summary>
        internal static string ToSchemaString(this ImageAcquireTaskDetails.ItemType value)
        {
            switch (value)
            {
                case ImageAcquireTaskDetails.ItemType.Unknown:
                    return "unknown";
                case ImageAcquireTaskDetails.ItemType.Document:
                    return "document";
                case ImageAcquireTaskDetails.ItemType.Photo:
                    return "photo";
                default:
                    // Reached only for an integer cast to the enum with no declared member; the
                    // value is inserted into the resource message.
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        internal static string ToSchemaString(this ImageAcquireTaskDetails.MimeType value)
        {
            switch (value)
            {
                case ImageAcquireTaskDetails.MimeType.Unknown:
                    return "unknown";
                case ImageAcquireTaskDetails.MimeType.ApplicationPdf:
                    return "application/pdf";
                case ImageAcquireTaskDetails.MimeType.ImageJpg:
                    return "image/jpg";
                case ImageAcquireTaskDetails.MimeType.ImageBmp:
                    return "image/bmp";
                case ImageAcquireTaskDetails.MimeType.ImageTiff:
                    return "image/tiff";
                case ImageAcquireTaskDetails.MimeType.ImagePng:
                    return "image/png";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        internal static string ToSchemaString(this ImageAcquireTaskDetails.Source value)
        {
            switch (value)
            {
                case ImageAcquireTaskDetails.Source.Unknown:
                    return "unknown";
                case ImageAcquireTaskDetails.Source.Camera:
                    return "camera";
                case ImageAcquireTaskDetails.Source.File:
                    return "file";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }

    /// <summary>
    ///     Represents an eventing task defined as an image acquire task.
    /// </summary>
    public sealed class ImageAcquireTask : EventingTask
    {
        /// <summary>
        /// Passes the fixed category "task" and type "task_image_acquire" to EventingTask; an
        /// omitted eventContext is passed on as null.
        /// </summary>
        public ImageAcquireTask(EventContext eventContext = null)
            : base("task", "task_image_acquire", eventContext)
        {
        }

        //! Definition of starting event
        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        //! Definition of completing event
        public CompletionEvent Completed(string taskResult, ImageAcquireTaskDetails details)
        {
            // Narrows the base Completed so only ImageAcquireTaskDetails can be attached; details
            // has no default, though an explicit null still compiles.
            return base.Completed(taskResult, details);
        }
    }
}
