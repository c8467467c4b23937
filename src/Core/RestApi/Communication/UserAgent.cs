using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Communication
{
    /// <summary>
    /// This class represents the contents of an HTTP User-Agent header as defined in RFC 2616.  
    /// You can (and generally should) specify multiple products within a User-Agent header (which are parsed from left to right).
    /// </summary>
    public sealed class UserAgent
    {
        /// <summary>
        /// Fallback product name used by Sanitize when the given name is null, empty or only
        /// whitespace, so a product is never emitted without a name token.
        /// </summary>
        private const string Unknown = "unknown";

        /// <summary>
        /// Expects a string in the format described by RFC 2616, e.g. {name}/{version} ({comment}).
        /// </summary>
        private static readonly Regex ParseProductRegex = new Regex(
            @"\A(?<name>[^""(),/:;<=>?@[\\\]{}]+)(?:/(?<version>[^""""(),/:;<=>?@[\\\]{}]+))?(?: +(?<comment>\(.+\)))?\Z",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// The class contains an ordered collection of products to append in the 
        /// order they are added to this collection.
        /// </summary>
        private readonly IList<string> _products = new List<string>();

        /// <summary>
        /// Initializes a new instance of the UserAgent class that adds an initial 
        /// product in accordance with RFC 2616. This string should be in the format: 
        /// {name}/{version} ({comment}), where only the {name} parameter is required.
        /// </summary>
        /// <example>
        /// IXVEVO.PdsmqOldManaged/6.2.112.0 (Windows NT 10.0.14393.0; .NET CLR 4.0.30319.42000; x64)
        /// Note that the example above only comprises a single 'product'.
        /// </example>
        public UserAgent(string product)
        {
            // Validation runs before the add, so a rejected product throws FormatException or the
            // null check and leaves the collection unchanged.
            ValidateProduct(product);
            _products.Add(product);
        }

        /// <summary>
        /// Initializes a new instance of the UserAgent class that adds an initial
        /// product operand created from the given product name, version, and optional comment.
        /// </summary>
        public UserAgent(string name, string version, string comment = null)
        {
            // This path never throws on bad input: invalid characters are replaced instead of
            // rejected, and a blank name becomes "unknown".
            _products.Add(Sanitize(name, version, comment));
        }

        /// <summary>
        /// Returns a string representation of this UserAgent.
        /// </summary>
        /// <returns>A single string containing all of the product information 
        /// specified by this UserAgent instance.</returns>
        public override string ToString()
        {
            // Products are joined with single spaces in insertion order, e.g. "A/1 (x)" then "B/2"
            // gives "A/1 (x) B/2".
            return string.Join(" ", _products.ToArray());
        }

        /// <summary>
        /// A simple string representing a product i.e. "Name/Version (Comment)" where
        /// only "Name" is mandatory.
        /// </summary>
        /// <param name="product">The user agent product.</param>
        public void Add(string product)
        {
            // Same rule as the string constructor: the whole product must match the
            // name/version/comment pattern or a FormatException is thrown.
            ValidateProduct(product);
            _products.Add(product);
        }

        /// <summary>
        /// A user agent product represented by its individual components.
        /// </summary>
        /// <param name="name">Name or identifier of the user agent product.</param>
        /// <param name="version">Version of the product.</param>
        /// <param name="comment">Additional description of the product. If used, must
        /// be a well-balanced string.</param>
        public void Add(string name, string version, string comment = null)
        {
            // Components are sanitized rather than validated, so any input yields a well-formed
            // product string.
            _products.Add(Sanitize(name, version, comment));
        }

        #region Private methods

        /// <summary>
        /// Ensures that the passed-in product components are valid.
        /// Returns the safe string that gets generated.
        /// </summary>
        /// <param name="name">The product name.</param>
        /// <param name="version">The product version (optional).</param>
        /// <param name="comment">The product's trailing comment (optional).</param>
        /// <returns>A safe string to add to the user agent header.</returns>
        private static string Sanitize(string name, string version = null, string comment = null)
        {
            // Trim and ensure that things are valid...
            char[] invalids = { '"', '(', ')', ',', '/', ':', ';', '<', '=', '>', '?', '@', '[', '\\', ']', '{', '}' };
            // Null and whitespace-only names both collapse to empty here and then to "unknown" on
            // the next line.
            name = (name ?? string.Empty).Trim();
            // Every separator character in the list becomes '_', e.g. "My App:Core" becomes "My
            // App_Core"; inner spaces are kept.
            name = name.Length > 0 ? name.ReplaceAny(invalids, '_') : Unknown;
            version = (version ?? string.Empty).Trim();
            // A blank version becomes null so that no trailing "/" is written.
            version = version.Length > 0 ? version.ReplaceAny(invalids, '_') : null;
            comment = (comment ?? string.Empty).Trim();
            // Repeated outer parentheses are stripped, e.g. "((x))" becomes "x", because the build
            // step adds exactly one pair of its own.
            while (comment.Length > 0)
            {
                // Weed out wrapped-parens..
                if (comment.StartsWith("(") && comment.EndsWith(")"))
                {
                    // A lone "(" is not removed here, since a one-character string cannot both
                    // start with "(" and end with ")" after trimming.
                    comment = comment.Substring(1, comment.Length - 2).Trim();
                    continue;
                }
                break;
            }
            if (comment.Length > 0)
            {
                // Unbalanced parentheses left inside the comment would break the comment syntax,
                // so all parentheses are turned into '_' rather than repaired.
                if (!comment.IsBalanced('(', ')'))
                {
                    comment = comment.Replace('(', '_').Replace(')', '_');
                }
            }
            else
            {
                // An empty comment becomes null so that no empty " ()" is appended.
                comment = null;
            }

            // Build it...
            var b = new StringBuilder(name);
            // The result has the shape name[/version][ (comment)], e.g. ("Tool", "1.2", "win")
            // gives "Tool/1.2 (win)".
            if (version != null)
            {
                b.Append('/');
                b.Append(version);
            }
            if (comment != null)
            {
                b.Append(" (");
                b.Append(comment);
                b.Append(')');
            }
            return b.ToString();
        }

        /// <summary>
        /// <para>
        /// Product     = "User-Agent" ":" 1*( product | comment ) 
        /// 
        /// product     = token ["/" product-version] 
        /// product-version = token 
        /// 
        /// comment     = "(" *( ctext | comment ) ")" 
        /// ctext       = &lt;any TEXT excluding "(" and ")"&gt;
        /// </para>
        /// <para>Example: User-Agent: CERN-LineMode/2.15 libwww/2.17b3</para>
        /// </summary>
        /// <param name="product">User agent product.</param>
        private static void ValidateProduct(string product)
        {
            // A null product is rejected before matching, since the regex cannot run on null.
            ThrowIf.ParamNull(product, "product");
            Match match = ParseProductRegex.Match(product);
            if (!match.Success)
            {
                throw new FormatException(Resources.UnrecognizedFormatOrInvalidChars);
            }
            // Whitespace-only names can match the name group, because its character class does not
            // exclude spaces, so they are checked for separately.
            if (match.Groups["name"].Value.Trim().Length == 0)
            {
                throw new FormatException(Resources.ProductNameTokenIsBlank);
            }
            string comment = match.Groups["comment"].Value;
            // The regex accepts any text between the outer parentheses, so nesting has to be
            // checked apart from the match.
            if (!string.IsNullOrWhiteSpace(comment) && !comment.IsBalanced('(', ')'))
            {
                throw new FormatException(Resources.UnbalancedParensInComment);
            }
        }
        #endregion
    }

}
