/*
 * Builds the details of an ad event: the constructor writes the four campaign fields and the
 * schema tag into the dictionary inherited from EventDetails, and the extension method maps the
 * campaign type to its schema text.
 */
using System;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     Details of an ad campaign (type, product, name and variant), attached to an EventingAd.
    /// </summary>
    public sealed class AdEventDetails : EventDetails
    {
        private const string SchemaNameAndVersion = "app_event_ad/1.0.0";

        /// <summary>
        /// Unknown is the default value, so an unset campaign type reports as "unknown".
        /// </summary>
        public enum CampaignType
        {
            Unknown,
            Banner,
            Hyperlink,
            Tile,
            VirtualAlert
        }

        /// <summary>
        /// The strings are stored as given; an undefined campaign type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public AdEventDetails(CampaignType campaignType, string product, string name, string variant)
        {
            Dictionary.Add("ad_campaign_name", name);
            Dictionary.Add("ad_campaign_product", product);
            // A bad campaign type throws here, after name and product were already added, so the
            // half-built object is never returned.
            Dictionary.Add("ad_campaign_type", campaignType.ToSchemaString());
            Dictionary.Add("ad_campaign_variant", variant);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    /// <summary>
    ///     Private extension methods
    /// </summary>
    internal static class AdEventDetailsExtensions
    {
        internal static string ToSchemaString(this AdEventDetails.CampaignType value)
        {
            switch (value)
            {
                case AdEventDetails.CampaignType.Unknown:
                    return "unknown";
                case AdEventDetails.CampaignType.Banner:
                    return "banner";
                case AdEventDetails.CampaignType.Hyperlink:
                    return "hyperlink";
                case AdEventDetails.CampaignType.Tile:
                    return "tile";
                case AdEventDetails.CampaignType.VirtualAlert:
                    // The only member whose schema text is not simply its name in lower case.
                    return "virtual_alert";
                // Catches values outside the enum, e.g. (CampaignType)7, which a cast can produce.
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
