/*
 * Records a print task as an event, with key/value details describing the print. PrintTaskDetails
 * fills the inherited Dictionary in its constructor. It turns the PrintType into text through
 * ToSchemaString and the page count through invariant formatting. PrintTask gives EventingTask the
 * names "task" and "task_print" and forwards Initiated and Completed to it. Completed is where a
 * PrintTaskDetails object is attached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using IXVEVO.PdsmqOldManaged.Properties;
using IXVEVO.PdsmqOldManaged.Extra.Eventing;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks;

namespace IXVEVO.PdsmqManaged.Extra.Eventing.EventingTasks
{
    public sealed class PrintTaskDetails : EventDetails
    {
        /// <summary>
        /// Stored under the schema key next to the print values, so every record built here carries
        /// this schema name and version.
        /// </summary>
        private const string SchemaNameAndVersion = @"app_eventinfo_printtask/1.0.0";

        /// <summary>
        /// Hands rhs to the base EventDetails constructor, which decides what is carried over from
        /// it.
        /// </summary>
        public PrintTaskDetails( PrintTaskDetails rhs )
            : base( rhs )
        { }

        /// <summary>
        /// Adds four entries. printSource is stored as given. An undefined printType makes
        /// ToSchemaString throw, so no details object is produced.
        /// </summary>
        public PrintTaskDetails( string printSource, PrintType printType, int numPages )
        {
            Dictionary.Add( @"app_event_print_schema", SchemaNameAndVersion );
            Dictionary.Add( @"app_event_print_source", printSource );
            Dictionary.Add( @"app_event_print_type", printType.ToSchemaString() );
            // The invariant culture keeps the page text the same on every machine; for example, -3
            // is always "-3".
            Dictionary.Add( @"app_event_print_pages", numPages.ToString( CultureInfo.InvariantCulture ) );
        }

        public enum PrintType
        {
            Unknown,
            Document,
            Image
        }
    }

    internal static class PrintTaskDetailsExtensions
    {
        public static string ToSchemaString( this PrintTaskDetails.PrintType value )
        {
            switch( value )
            {
                case PrintTaskDetails.PrintType.Unknown: return @"unknown";
                case PrintTaskDetails.PrintType.Document: return @"document";
                case PrintTaskDetails.PrintType.Image: return @"image";
                // Reached by any value outside the three members, such as (PrintType)5 cast from
                // an int.
                default: throw new ArgumentOutOfRangeException( @"value", string.Format( Resources.InternalErrorUnrecognizedValueArg1, value ) );
            }
        }
    }

    public sealed class PrintTask : EventingTask
    {
        [Obsolete(@"This is temporary (for backward compatibility with Gotham) until Pepto 3.1", true)]
        public PrintTask( EventContext eventContext = null )
            : base( @"task", @"task_print", eventContext )          // break encapsulation, need eventContext until things are rearranged for Pepto 3.1
        { }

        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        /// <summary>
        /// Typing details as PrintTaskDetails limits callers to print details. Both arguments,
        /// including the empty-string and null defaults, reach the base unchanged.
        /// </summary>
        public CompletionEvent Completed( string taskResult = @"", PrintTaskDetails details = null )
        {
            return base.Completed( taskResult, details );
        }
    }
}
