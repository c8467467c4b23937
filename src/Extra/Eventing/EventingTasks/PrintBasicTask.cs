/*
 * Builds the details payload for a basic print task and the task type that reports it.
 * PrintBasicTaskDetails converts four enums through the ToSchemaString extensions into fixed
 * lowercase tokens, writes the page count in invariant form and the paper size as given, and adds
 * a schema entry last. PrintBasicTask takes an optional EventContext, and its Completed accepts
 * only PrintBasicTaskDetails before handing off to EventingTask.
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
    public sealed class PrintBasicTaskDetails : EventDetails
    {
        /// <summary>
        /// Written under "schema" as the last entry, identifying which key set the payload uses.
        /// </summary>
        private const string SchemaNameAndVersion = "app_event_task_print_basic/1.0.0";

        /// <summary>
        /// As with every enum here, Unknown is declared first, so the default value 0 serializes as
        /// "unknown".
        /// </summary>
        public enum SubsystemType
        {
            Unknown,
            Native,
            Ipp
        }

        public enum SourceItemType
        {
            Unknown,
            Document,
            PhotoSingle,
            PhotoMulti
        }

        public enum SourceMimeType
        {
            Unknown,
            ApplicationPdf,
            Image
        }

        /// <summary>
        /// Named print sizes; the extension spells them as size_WxH, with a "_cm" suffix on the
        /// three metric ones, e.g. Size10X15Cm gives "size_10x15_cm".
        /// </summary>
        public enum SourceItemPrintSize
        {
            Unknown,
            Full,
            Size3P5X5,
            Size4X6,
            Size5X7,
            Size8X10,
            Size9X13Cm,
            Size10X15Cm,
            Size13X18Cm
        }

        /// <summary>
        /// Copy constructor; copying is left entirely to the EventDetails base.
        /// </summary>
        public PrintBasicTaskDetails(PrintBasicTaskDetails other) : base(other)
        {
        }

        /// <summary>
        /// Parameter order differs from the order of the Adds, which run by key name with schema
        /// last. Any enum value outside its declared members makes ToSchemaString throw
        /// ArgumentOutOfRangeException, failing construction; pages and paperSize are not checked.
        /// </summary>
        public PrintBasicTaskDetails(SubsystemType subsystemType, SourceItemType sourceItemType,
            SourceMimeType sourceMimeType,
            SourceItemPrintSize sourceItemPrintSize,
            string paperSize, int pages)
        {
            Dictionary.Add("print_basic_mimetype", sourceMimeType.ToSchemaString());
            // Invariant culture keeps the count as plain digits, e.g. 2 becomes "2" under any
            // locale.
            Dictionary.Add("print_basic_pages", pages.ToString(CultureInfo.InvariantCulture));
            // The only free-text field: stored exactly as passed, with no mapping or format check.
            Dictionary.Add("print_basic_papersize", paperSize);
            Dictionary.Add("print_basic_size", sourceItemPrintSize.ToSchemaString());
            Dictionary.Add("print_basic_subsystem", subsystemType.ToSchemaString());
            Dictionary.Add("print_basic_type", sourceItemType.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    /// <summary>
    ///     Private extension methods
    /// </summary>
    internal static class PrintBasicTaskDetailsExtensions
    {
        /// <summary>
        /// Each ToSchemaString below matches by member, so reordering cases is harmless, but a new
        /// enum member needs its own case to avoid the throw.
        /// </summary>
        internal static string ToSchemaString(this PrintBasicTaskDetails.SubsystemType value)
        {
            switch (value)
            {
                case PrintBasicTaskDetails.SubsystemType.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SubsystemType.Native:
                    return "native";
                case PrintBasicTaskDetails.SubsystemType.Ipp:
                    return "ipp";
                default:
                    // Reached only when an integer with no declared member is cast to the enum;
                    // the resource format string receives the value.
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        internal static string ToSchemaString(this PrintBasicTaskDetails.SourceItemType value)
        {
            switch (value)
            {
                case PrintBasicTaskDetails.SourceItemType.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SourceItemType.Document:
                    return "document";
                case PrintBasicTaskDetails.SourceItemType.PhotoSingle:
                    // The two photo kinds share a "photo/" prefix: PhotoSingle gives
                    // "photo/single" and PhotoMulti gives "photo/multi".
                    return "photo/single";
                case PrintBasicTaskDetails.SourceItemType.PhotoMulti:
                    return "photo/multi";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        internal static string ToSchemaString(this PrintBasicTaskDetails.SourceMimeType value)
        {
            switch (value)
            {
                case PrintBasicTaskDetails.SourceMimeType.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SourceMimeType.ApplicationPdf:
                    return "application/pdf";
                case PrintBasicTaskDetails.SourceMimeType.Image:
                    return "image/*";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        internal static string ToSchemaString(this PrintBasicTaskDetails.SourceItemPrintSize value)
        {
            switch (value)
            {
                case PrintBasicTaskDetails.SourceItemPrintSize.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SourceItemPrintSize.Full:
                    return "full";
                // Written as "size_3p5x5": the member name lowercased, with an underscore after
                // "size".
                case PrintBasicTaskDetails.SourceItemPrintSize.Size3P5X5:
                    return "size_3p5x5";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size4X6:
                    return "size_4x6";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size5X7:
                    return "size_5x7";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size8X10:
                    return "size_8x10";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size9X13Cm:
                    return "size_9x13_cm";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size10X15Cm:
                    return "size_10x15_cm";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size13X18Cm:
                    return "size_13x18_cm";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }

    /// <summary>
    ///     Represents an eventing task defined as a print_basic task.
    /// </summary>
    public sealed class PrintBasicTask : EventingTask
    {
        /// <summary>
        /// Fixes the category "task" and type "task_print_basic"; a missing eventContext is passed
        /// on as null.
        /// </summary>
        public PrintBasicTask(EventContext eventContext = null)
            : base("task", "task_print_basic", eventContext)
        {
        }

        //! Definition of starting event
        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        //! Definition of completing event
        public CompletionEvent Completed(string taskResult, PrintBasicTaskDetails details)
        {
            // Restricts the attached details to PrintBasicTaskDetails and returns whatever
            // CompletionEvent the base builds.
            return base.Completed(taskResult, details);
        }
    }
}
