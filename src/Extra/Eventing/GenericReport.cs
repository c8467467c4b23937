using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     The details of a generated report, named by its moniker.
    /// </summary>
    /// <remarks>
    ///     The moniker must follow the following format:
    ///     x-{organization}_{application}_report_{name}/{version}
    /// </remarks>
    public sealed class GenericReport : EventDetails
    {
        private const RegexOptions RegexOpts = RegexOptions.Compiled | RegexOptions.ECMAScript;
        private const string SchemaNameAndVersion = "app_event_report_generic/1.0.0";

        /// <summary>
        /// The name is one or two lowercase words joined by an underscore, and the version is
        /// two numbers joined by a dot, as Api builds it: "x-acme_app_report_sign_up/1.0".
        /// </summary>
        private static readonly Regex RgxValidMoniker = new Regex(
            "^x-[a-z]+_[a-z]+_report_[a-z]+(_[a-z]+)?/[0-9]+\\.[0-9]+$",
            RegexOpts);

        /// <summary>
        /// The details are copied first, then the moniker is checked; a null moniker throws
        /// ArgumentNullException from IsMatch. A "moniker" or "schema" key in the details fails
        /// as a duplicate key.
        /// </summary>
        public GenericReport(string moniker, IDictionary<string, string> details) : base(details)
        {
            if (!RgxValidMoniker.IsMatch(moniker))
            {
                throw new ArgumentException(
                    "Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_report_{name}/{version-1dot} (e.g. x-acme_app_report_sign_up/1.0)",
                    "moniker");
            }

            Dictionary.Add("moniker", moniker);
            Dictionary.Add("schema", SchemaNameAndVersion);
            ObjectLabel = moniker;
        }

        /// <summary>
        ///     The moniker, used as the label of the generated event
        /// </summary>
        public string ObjectLabel { get; private set; }
    }
}
