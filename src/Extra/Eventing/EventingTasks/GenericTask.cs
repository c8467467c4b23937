using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IXVEVO.PdsmqOldManaged.Core.Serialization;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    /// <summary>
    ///     Represents an eventing task device details object with all of the relevant information
    /// </summary>
    public sealed class GenericTaskDetails : EventDetails
    {
        /// <summary>
        /// ECMAScript limits \w and character classes to ASCII, so labels with accented or other
        /// non-ASCII letters never match.
        /// </summary>
        private const RegexOptions RegexOpts = RegexOptions.Compiled | RegexOptions.ECMAScript;
        private const string SchemaNameAndVersion = "app_event_task_generic/1.0.0";

        /// <summary>
        /// The version is two numbers joined by a dot, such as "18.1". Only lowercase letters are
        /// accepted in the name segments.
        /// </summary>
        private static readonly Regex RgxValidMoniker = new Regex(
            "^x-[a-z]+_[a-z]+_task_[a-z]+(_[a-z]+)?/[0-9]+\\.[0-9]+$",
            RegexOpts);

        public GenericTaskDetails(GenericTaskDetails other) : base(other) { }

        public GenericTaskDetails(string moniker)
        {
            // A null moniker reaches Regex.IsMatch, which throws ArgumentNullException rather than
            // the formatted ArgumentException below.
            if (!IsValidMoniker(moniker))
            {
                throw new ArgumentException(
                    "Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_task_{mycrazyname}/{version-1dot} (e.g. x-cscr_gotham_task_myname/18.1)",
                    "moniker");
            }

            // This replaces the dictionary outright, so this instance carries only moniker and
            // schema and no caller details.
            Dictionary = new PdsmqDictionary
            {
                {"moniker", moniker},
                {"schema", SchemaNameAndVersion}
            };
        }

        /// <summary>
        /// The base constructor fills the dictionary from the details before the moniker is
        /// checked, so an invalid moniker still throws after that copy.
        /// </summary>
        public GenericTaskDetails(string moniker, IDictionary<string, string> details) : base(details)
        {
            if (!IsValidMoniker(moniker))
            {
                throw new ArgumentException(
                    "Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_task_{mycrazyname}/{version-1dot} (e.g. x-cscr_gotham_task_myname/18.1)",
                    "moniker");
            }

            // Add rather than an indexer: if the supplied details already hold a "moniker" or
            // "schema" key, this call fails on the duplicate key.
            Dictionary.Add("moniker", moniker);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        private static bool IsValidMoniker(string moniker)
        {
            return RgxValidMoniker.IsMatch(moniker);
        }
    }

    /// <summary>
    ///     Represents an eventing task defined with a custom moniker. This class can be used to define a task
    ///     that does not follow any of the standard format detailed by the Eventing specification.
    /// </summary>
    /// <remarks>
    ///     The moniker must follow the following format:
    ///     x-{organization}_{application}_task_{name}/{version}
    /// </remarks>
    public sealed class GenericTask : EventingTask
    {
        /// <summary>
        ///     The usage of this class is not recommended. Please talk with the Big Data team before using this class
        /// </summary>
        [Obsolete(
            "The use of the GenericTask class is HIGHLY DISCOURAGED. Please contact the Big Data team before using this class.",
            false)]
        public GenericTask(EventContext eventContext = null) : base("task", "task_generic", eventContext)
        {
        }

        //! Definition of starting event
        public override EventingEvent Initiated()
        {
            // Kept only to restate the starting event on this task type; it adds nothing to the
            // base behaviour.
            return base.Initiated();
        }

        //! Definition of completing event
        public CompletionEvent Completed(string taskResult, GenericTaskDetails details = null)
        {
            // Details may be null here, unlike the other task types, where the details parameter
            // has no default.
            return base.Completed(taskResult, details);
        }
    }
}
