using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     The details of a generic form or report, named by its moniker.
    /// </summary>
    /// <remarks>
    ///     The moniker must follow the following format:
    ///     x-{organization}_{application}_{kind}_{name}/{version}, kind being "form" or "report"
    /// </remarks>
    public abstract class GenericMonikerDetails : EventDetails
    {
        /// <summary>
        /// The details are copied first, then the moniker is checked; a null moniker throws
        /// ArgumentNullException from IsMatch. A "moniker" or "schema" key in the details fails
        /// as a duplicate key. The name is one or two lowercase words joined by an underscore, and
        /// the version is two numbers joined by a dot, as Api builds it: "x-acme_app_form_sign_up/1.0".
        /// </summary>
        protected GenericMonikerDetails(string kind, string moniker, IDictionary<string, string> details) : base(details)
        {
            var rgxValidMoniker = new Regex($"^x-[a-z]+_[a-z]+_{kind}_[a-z]+(_[a-z]+)?/[0-9]+\\.[0-9]+$", RegexOptions.ECMAScript);
            if (!rgxValidMoniker.IsMatch(moniker))
            {
                throw new ArgumentException(
                    $"Moniker is not formatted correctly. Must be of form x-{{orgname}}_{{codename}}_{kind}_{{name}}/{{version-1dot}} (e.g. x-acme_app_{kind}_sign_up/1.0)",
                    "moniker");
            }

            Dictionary.Add("moniker", moniker);
            Dictionary.Add("schema", $"app_event_{kind}_generic/1.0.0");
            ObjectLabel = moniker;
        }

        /// <summary>
        ///     The moniker, used as the label of the event
        /// </summary>
        public string ObjectLabel { get; private set; }
    }

    /// <summary>
    ///     The details of a submitted form: x-{organization}_{application}_form_{name}/{version}
    /// </summary>
    public sealed class GenericForm : GenericMonikerDetails
    {
        public GenericForm(string moniker, IDictionary<string, string> details) : base("form", moniker, details)
        {
        }
    }

    /// <summary>
    ///     The details of a generated report: x-{organization}_{application}_report_{name}/{version}
    /// </summary>
    public sealed class GenericReport : GenericMonikerDetails
    {
        public GenericReport(string moniker, IDictionary<string, string> details) : base("report", moniker, details)
        {
        }
    }
}
