using Newtonsoft.Json;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels
{
    /// <summary>
    /// Every geoip value, including latitude and longitude, is kept as a string, so none of them is
    /// parsed as a number. MqServerTimestamp is the only numeric member and stays 0 when
    /// "mq_server_timestamp" is absent. MqClientTimestamp, by contrast, is a string.
    /// </summary>
    [JsonObject]
    public sealed class Metadata
    {
        /// <summary>   Gets the geoip area code. </summary>
        ///
        /// <value> The geoip area code. </value>
        [JsonProperty("geoip_area_code")]
        public string GeoipAreaCode { get; internal set; }

        /// <summary>   Gets the geoip city. </summary>
        ///
        /// <value> The geoip city. </value>
        [JsonProperty("geoip_city")]
        public string GeoipCity { get; internal set; }

        /// <summary>   Gets the geoip continent code. </summary>
        ///
        /// <value> The geoip continent code. </value>
        [JsonProperty("geoip_continent_code")]
        public string GeoipContinentCode { get; internal set; }

        /// <summary>   Gets the geoip country code. </summary>
        ///
        /// <value> The geoip country code. </value>
        [JsonProperty("geoip_country_code")]
        public string GeoipCountryCode { get; internal set; }

        /// <summary>   Gets the geoip latitude. </summary>
        ///
        /// <value> The geoip latitude. </value>
        [JsonProperty("geoip_latitude")]
        public string GeoipLatitude { get; internal set; }

        /// <summary>   Gets the geoip longitude. </summary>
        ///
        /// <value> The geoip longitude. </value>
        [JsonProperty("geoip_longitude")]
        public string GeoipLongitude { get; internal set; }

        /// <summary>   Gets the geoip metro code. </summary>
        ///
        /// <value> The geoip metro code. </value>
        [JsonProperty("geoip_metro_code")]
        public string GeoipMetroCode { get; internal set; }

        /// <summary>   Gets the geoip postal code. </summary>
        ///
        /// <value> The geoip postal code. </value>
        [JsonProperty("geoip_postal_code")]
        public string GeoipPostalCode { get; internal set; }

        /// <summary>   Gets the mq oid. </summary>
        ///
        /// <value> The mq oid. </value>
        [JsonProperty("mq_oid")]
        public string MqOid { get; internal set; }

        /// <summary>   Gets the geoip region. </summary>
        ///
        /// <value> The geoip region. </value>
        [JsonProperty("geoip_region")]
        public string GeoipRegion { get; internal set; }

        /// <summary>   Gets the geoip region name. </summary>
        ///
        /// <value> The geoip region name. </value>
        [JsonProperty("geoip_region_name")]
        public string GeoipRegionName { get; internal set; }

        /// <summary>   Gets the mq client timestamp. </summary>
        ///
        /// <value> The mq client timestamp. </value>
        [JsonProperty("mq_client_timestamp")]
        public string MqClientTimestamp { get; internal set; }

        /// <summary>   Gets the mq server timestamp. </summary>
        ///
        /// <value> The mq server timestamp. </value>
        [JsonProperty("mq_server_timestamp")]
        public long MqServerTimestamp { get; internal set; }

        /// <summary>   Gets the type of the user agent. </summary>
        ///
        /// <value> The type of the user agent. </value>
        [JsonProperty("user_agent")]
        public string UserAgent { get; internal set; }

        public override string ToString()
        {
            // The fields are listed in a different order from their declarations. A null string
            // member prints as an empty value after its "=".
            return $"{{Metadata: UserAgent={UserAgent}, " +
                $"MqServerTimestamp={MqServerTimestamp}, MqClientTimestamp={MqClientTimestamp}, " +
                $"GeoipRegionName={GeoipRegionName}, GeoipRegion={GeoipRegion}, MqOid={MqOid}, " +
                $"GeoipPostalCode={GeoipPostalCode}, GeoipMetroCode={GeoipMetroCode}, " +
                $"GeoipLongitude={GeoipLongitude}, GeoipLatitude={GeoipLatitude}, " +
                $"GeoipCountryCode={GeoipCountryCode}, GeoipContinentCode={GeoipContinentCode}, GeoipAreaCode={GeoipAreaCode}, " +
                $"GeoipCity={GeoipCity}}}";
        }
    }
}
