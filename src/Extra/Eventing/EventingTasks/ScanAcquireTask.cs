/*
 * Builds the details payload for a scan acquire task and the task type that reports it.
 * ScanAcquireTaskDetails takes eight enums, a map of named boolean features and a page count. Each
 * enum goes through its ToSchemaString extension to a fixed lowercase token, the features become a
 * nested PdsmqDictionary of strings, and a schema entry is added last. ScanAcquireDetailExtensions
 * holds one switch per enum, each throwing ArgumentOutOfRangeException for an undeclared value.
 * ScanAcquireTask takes an optional EventContext, attaches only ScanAcquireTaskDetails when
 * completing, and leaves both events to EventingTask.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXVEVO.PdsmqOldManaged.Core.Serialization;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    /// <summary>
    ///     Represents an eventing task device details object with all of the relevant information
    /// </summary>
    public sealed class ScanAcquireTaskDetails : EventDetails
    {
        /// <summary>
        /// Added under "schema" after all field entries; it names the layout the other keys follow.
        /// </summary>
        private const string SchemaNameAndVersion = "app_event_task_scan_acquire/1.0.0";

        /// <summary>
        /// Unknown is first in this and every enum in the class, so an unset value (0) serializes
        /// as "unknown"; adding a member before Unknown would change that.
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
        /// Each base variance has a one-off form, which ToSchemaString writes with an "_one_off"
        /// suffix, e.g. ModifiedOneOff gives "modified_one_off".
        /// </summary>
        public enum ShortcutVariance
        {
            Unknown,
            Modified,
            ModifiedOneOff,
            Original,
            OriginalOneOff,
            User,
            UserOneOff
        }

        /// <summary>
        /// Same members as the image acquire ItemType but a separate type, with its own
        /// ToSchemaString overload.
        /// </summary>
        public enum ItemType
        {
            Unknown,
            Document,
            Photo
        }

        /// <summary>
        /// Output format of the scan; the extension maps members to MIME-style type/subtype tokens,
        /// including "application/pdfsearchable" and "text/ansi".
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
            TextUtf8
        }

        /// <summary>
        /// Members are ordered by increasing dots per inch and serialize as "dpi_" plus the number,
        /// e.g. Dpi600 gives "dpi_600".
        /// </summary>
        public enum Resolution
        {
            Unknown,
            Dpi75,
            Dpi100,
            Dpi200,
            Dpi240,
            Dpi300,
            Dpi400,
            Dpi500,
            Dpi600,
            Dpi1200,
            Dpi2400,
            Dpi4800
        }

        /// <summary>
        /// Declared in a different order from the cases in its ToSchemaString; matching is by
        /// member, so only the declared values, not their order, affect the output.
        /// </summary>
        public enum ColorMode
        {
            Unknown,
            Color,
            Grayscale,
            Halftone,
            BlackAndWhite,
            Auto
        }

        /// <summary>
        /// Tokens are the lowercased names with no separators, except the Size members, e.g.
        /// ExtraLong gives "extralong" and Size4X6 gives "size_4x6".
        /// </summary>
        public enum PageSize
        {
            Unknown,
            Auto,
            Snap,
            EntireArea,
            Letter,
            Legal,
            Long,
            ExtraLong,
            Custom,
            A4,
            Size4X6,
            Size5X7,
            Size8X10
        }

        public enum Source
        {
            Unknown,
            Flatbed,
            AdfSimplex,
            AdfDuplexBook,
            AdfDuplexTablet
        }

        /// <summary>
        /// Copy constructor; all copying is left to the EventDetails base.
        /// </summary>
        public ScanAcquireTaskDetails(ScanAcquireTaskDetails other) : base(other)
        {
        }

        /// <summary>
        /// Parameters arrive in a different order from the Adds, which run alphabetically by key
        /// with schema last. An undeclared value in any enum throws ArgumentOutOfRangeException
        /// from ToSchemaString and construction fails. pages is not range checked, and features
        /// must not be null because ToDictionary throws ArgumentNullException on a null source.
        /// </summary>
        public ScanAcquireTaskDetails(Shortcut shortcut, ShortcutVariance shortcutVariance, ItemType itemType,
            Resolution resolution, ColorMode colorMode, PageSize pageSize, Source source, MimeType mimeType,
            IDictionary<string, bool> features, int pages)
        {
            Dictionary.Add("scan_acquire_colormode", colorMode.ToSchemaString());
            // The only nested entry: each flag is turned into a string with bool.ToString, so a
            // feature "x" set to true is stored as "x" -> "True", with a capital letter, inside a
            // new PdsmqDictionary.
            Dictionary.Add("scan_acquire_features",
                new PdsmqDictionary(features.ToDictionary(p => p.Key, p => p.Value.ToString())));
            Dictionary.Add("scan_acquire_itemtype", itemType.ToSchemaString());
            Dictionary.Add("scan_acquire_mimetype", mimeType.ToSchemaString());
            // Invariant digits, e.g. 10 pages becomes "10" whatever the culture.
            Dictionary.Add("scan_acquire_pages", pages.ToString(CultureInfo.InvariantCulture));
            Dictionary.Add("scan_acquire_pagesize", pageSize.ToSchemaString());
            Dictionary.Add("scan_acquire_resolution", resolution.ToSchemaString());
            Dictionary.Add("scan_acquire_shortcut", shortcut.ToSchemaString());
            Dictionary.Add("scan_acquire_shortcut_variance", shortcutVariance.ToSchemaString());
            Dictionary.Add("scan_acquire_source", source.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    /// <summary>
    ///     Private extension methods
    /// </summary>
    internal static class ScanAcquireDetailExtensions
    {
        /// <summary>
        /// Tokens are not always the lowercased member name: BlackAndWhite gives "blackwhite" and
        /// Grayscale gives "gray".
        /// </summary>
        internal static string ToSchemaString(this ScanAcquireTaskDetails.ColorMode value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.ColorMode.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.ColorMode.Auto:
                    return "auto";
                case ScanAcquireTaskDetails.ColorMode.BlackAndWhite:
                    return "blackwhite";
                case ScanAcquireTaskDetails.ColorMode.Color:
                    return "color";
                case ScanAcquireTaskDetails.ColorMode.Grayscale:
                    return "gray";
                case ScanAcquireTaskDetails.ColorMode.Halftone:
                    return "halftone";
                default:
                    // Reached only for an integer cast to ColorMode with no declared member; the
                    // value is inserted into the resource message.
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        internal static string ToSchemaString(this ScanAcquireTaskDetails.ItemType value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.ItemType.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.ItemType.Document:
                    return "document";
                case ScanAcquireTaskDetails.ItemType.Photo:
                    return "photo";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Each member maps to a type/subtype token; ApplicationPdfSearchable gives
        /// "application/pdfsearchable", and the three text members give "text/unicode", "text/ansi"
        /// and "text/utf8".
        /// </summary>
        internal static string ToSchemaString(this ScanAcquireTaskDetails.MimeType value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.MimeType.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.MimeType.ApplicationPdf:
                    return "application/pdf";
                case ScanAcquireTaskDetails.MimeType.ApplicationPdfSearchable:
                    return "application/pdfsearchable";
                case ScanAcquireTaskDetails.MimeType.ImageJpg:
                    return "image/jpg";
                case ScanAcquireTaskDetails.MimeType.ImageBmp:
                    return "image/bmp";
                case ScanAcquireTaskDetails.MimeType.ImageTiff:
                    return "image/tiff";
                case ScanAcquireTaskDetails.MimeType.ImagePng:
                    return "image/png";
                case ScanAcquireTaskDetails.MimeType.ApplicationRtf:
                    return "application/rtf";
                case ScanAcquireTaskDetails.MimeType.TextUnicode:
                    return "text/unicode";
                case ScanAcquireTaskDetails.MimeType.TextAnsi:
                    return "text/ansi";
                case ScanAcquireTaskDetails.MimeType.TextUtf8:
                    return "text/utf8";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Thirteen members and thirteen cases plus the throwing default; a new PageSize member
        /// needs its own case here.
        /// </summary>
        internal static string ToSchemaString(this ScanAcquireTaskDetails.PageSize value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.PageSize.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.PageSize.Auto:
                    return "auto";
                case ScanAcquireTaskDetails.PageSize.Snap:
                    return "snap";
                case ScanAcquireTaskDetails.PageSize.EntireArea:
                    return "entirearea";
                case ScanAcquireTaskDetails.PageSize.Letter:
                    return "letter";
                case ScanAcquireTaskDetails.PageSize.Legal:
                    return "legal";
                case ScanAcquireTaskDetails.PageSize.Long:
                    return "long";
                case ScanAcquireTaskDetails.PageSize.ExtraLong:
                    return "extralong";
                case ScanAcquireTaskDetails.PageSize.Custom:
                    return "custom";
                case ScanAcquireTaskDetails.PageSize.A4:
                    return "a4";
                case ScanAcquireTaskDetails.PageSize.Size4X6:
                    return "size_4x6";
                case ScanAcquireTaskDetails.PageSize.Size5X7:
                    return "size_5x7";
                case ScanAcquireTaskDetails.PageSize.Size8X10:
                    return "size_8x10";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// No string is built from the number; each token is written out, so a new resolution
        /// member needs a new case.
        /// </summary>
        internal static string ToSchemaString(this ScanAcquireTaskDetails.Resolution value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.Resolution.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.Resolution.Dpi75:
                    return "dpi_75";
                case ScanAcquireTaskDetails.Resolution.Dpi100:
                    return "dpi_100";
                case ScanAcquireTaskDetails.Resolution.Dpi200:
                    return "dpi_200";
                case ScanAcquireTaskDetails.Resolution.Dpi240:
                    return "dpi_240";
                case ScanAcquireTaskDetails.Resolution.Dpi300:
                    return "dpi_300";
                case ScanAcquireTaskDetails.Resolution.Dpi400:
                    return "dpi_400";
                case ScanAcquireTaskDetails.Resolution.Dpi500:
                    return "dpi_500";
                case ScanAcquireTaskDetails.Resolution.Dpi600:
                    return "dpi_600";
                case ScanAcquireTaskDetails.Resolution.Dpi1200:
                    return "dpi_1200";
                case ScanAcquireTaskDetails.Resolution.Dpi2400:
                    return "dpi_2400";
                case ScanAcquireTaskDetails.Resolution.Dpi4800:
                    return "dpi_4800";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Shortcut tokens use snake case, e.g. EveryDayScan gives "every_day_scan" and SendCloud
        /// gives "send_cloud".
        /// </summary>
        internal static string ToSchemaString(this ScanAcquireTaskDetails.Shortcut value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.Shortcut.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.Shortcut.SavePdf:
                    return "save_pdf";
                case ScanAcquireTaskDetails.Shortcut.SaveJpg:
                    return "save_jpg";
                case ScanAcquireTaskDetails.Shortcut.SaveText:
                    return "save_text";
                case ScanAcquireTaskDetails.Shortcut.EmailPdf:
                    return "email_pdf";
                case ScanAcquireTaskDetails.Shortcut.EmailJpg:
                    return "email_jpg";
                case ScanAcquireTaskDetails.Shortcut.SendCloud:
                    return "send_cloud";
                case ScanAcquireTaskDetails.Shortcut.EveryDayScan:
                    return "every_day_scan";
                case ScanAcquireTaskDetails.Shortcut.User:
                    return "user";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// ShortcutVariance.User and Shortcut.User both serialize as "user", but under different
        /// keys.
        /// </summary>
        internal static string ToSchemaString(this ScanAcquireTaskDetails.ShortcutVariance value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.ShortcutVariance.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.ShortcutVariance.Modified:
                    return "modified";
                case ScanAcquireTaskDetails.ShortcutVariance.ModifiedOneOff:
                    return "modified_one_off";
                case ScanAcquireTaskDetails.ShortcutVariance.Original:
                    return "original";
                case ScanAcquireTaskDetails.ShortcutVariance.OriginalOneOff:
                    return "original_one_off";
                case ScanAcquireTaskDetails.ShortcutVariance.User:
                    return "user";
                case ScanAcquireTaskDetails.ShortcutVariance.UserOneOff:
                    return "user_one_off";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Flatbed gives "flatbed"; the feeder members give "adf_simplex", "adf_duplex_book" and
        /// "adf_duplex_tablet".
        /// </summary>
        internal static string ToSchemaString(this ScanAcquireTaskDetails.Source value)
        {
            switch (value)
            {
                case ScanAcquireTaskDetails.Source.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.Source.Flatbed:
                    return "flatbed";
                case ScanAcquireTaskDetails.Source.AdfSimplex:
                    return "adf_simplex";
                case ScanAcquireTaskDetails.Source.AdfDuplexBook:
                    return "adf_duplex_book";
                case ScanAcquireTaskDetails.Source.AdfDuplexTablet:
                    return "adf_duplex_tablet";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }

    /// <summary>
    ///     Represents an eventing task defined as a scan acquire task.
    /// </summary>
    public sealed class ScanAcquireTask : EventingTask
    {
        /// <summary>
        /// Fixes the category "task" and type "task_scan_acquire"; an omitted eventContext is
        /// passed on as null.
        /// </summary>
        public ScanAcquireTask(EventContext eventContext = null)
            : base("task", "task_scan_acquire", eventContext)
        {
        }

        //! Definition of starting event
        public override EventingEvent Initiated()
        {
            // Adds no behaviour of its own; EventingTask builds the start event.
            return base.Initiated();
        }

        //! Definition of completing event
        public CompletionEvent Completed(string taskResult, ScanAcquireTaskDetails details)
        {
            // Only ScanAcquireTaskDetails can be attached here, though an explicit null still
            // compiles; the event itself comes from the base Completed.
            return base.Completed(taskResult, details);
        }
    }
}
