/*
 * Records a save task as an event, in the same shape as the print task but with save keys and the
 * name "task_save". SaveTaskDetails fills the inherited Dictionary with a schema entry, the
 * source, the SaveType text from ToSchemaString and the invariant page count. SaveTask passes its
 * names to EventingTask and forwards Initiated and Completed, with Completed accepting only
 * SaveTaskDetails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using IXVEVO.PdsmqOldManaged.Properties;
using IXVEVO.PdsmqOldManaged.Extra.Eventing;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks;

namespace IXVEVO.PdsmqManaged.Extra.Eventing.EventingTasks
{
    public sealed class SaveTaskDetails : EventDetails
    {
        private const string SchemaNameAndVersion = @"app_eventinfo_savetask/1.0.0";

        public SaveTaskDetails( SaveTaskDetails rhs )
            : base( rhs )
        { }

        /// <summary>
        /// Adds four keys under the "app_event_save_" prefix. saveSource is stored as given. An
        /// undefined saveType throws from ToSchemaString and aborts the constructor.
        /// </summary>
        public SaveTaskDetails( string saveSource, SaveType saveType, int numPages )
        {
            Dictionary.Add( @"app_event_save_schema", SchemaNameAndVersion );
            Dictionary.Add( @"app_event_save_source", saveSource );
            Dictionary.Add( @"app_event_save_type", saveType.ToSchemaString() );
            // Invariant formatting gives the same digits and sign whatever the current culture;
            // for example, 12 becomes "12".
            Dictionary.Add( @"app_event_save_pages", numPages.ToString( CultureInfo.InvariantCulture ) );
        }

        public enum SaveType
        {
            Unknown,
            Document,
            Image
        }
    }

    internal static class SaveTaskDetailsExtensions
    {
        /// <summary>
        /// Each member maps to its lower-case name. A member added to SaveType without a case here
        /// would throw whenever details are built with it.
        /// </summary>
        public static string ToSchemaString( this SaveTaskDetails.SaveType value )
        {
            switch( value )
            {
                case SaveTaskDetails.SaveType.Unknown: return @"unknown";
                case SaveTaskDetails.SaveType.Document: return @"document";
                case SaveTaskDetails.SaveType.Image: return @"image";
                default: throw new ArgumentOutOfRangeException( @"value", string.Format( Resources.InternalErrorUnrecognizedValueArg1, value ) );
            }
        }
    }
        
    public sealed class SaveTask : EventingTask
    {
        [Obsolete(@"This is temporary (for backward compatibility with Gotham) until Pepto 3.1", true)]
        public SaveTask( EventContext eventContext = null )
            : base( @"task", @"task_save", eventContext )          // break encapsulation, need eventContext until things are rearranged for Pepto 3.1
        { }

        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        /// <summary>
        /// The base receives taskResult, which defaults to an empty string, and details, which may
        /// be null, without change.
        /// </summary>
        public CompletionEvent Completed( string taskResult = @"", SaveTaskDetails details = null )
        {
            return base.Completed( taskResult, details );
        }
    }
}
