/*
 * Builds the details record for a device-configuration task event. It stores the chosen setting,
 * written as its schema word, and a fixed schema name and version in the dictionary inherited from
 * EventDetails. An internal extension method supplies the schema word for each setting.
 */
using System;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    /// <summary>
    ///     Device configure task details: the setting that was configured, with the schema entry.
    /// </summary>
    public sealed class DeviceConfigTaskDetails : EventDetails
    {
        public enum ConfigurationSetting
        {
            Unknown,
            PbutConsentEnable,
            WebServicesRegistration
        }

        /// <summary>
        /// Stored under the "schema" key on every instance, whatever the setting.
        /// </summary>
        private const string SchemaNameAndVersion = "app_event_task_device_config/1.0.0";

        /// <summary>
        /// An undefined setting value throws ArgumentOutOfRangeException before the schema key is
        /// added.
        /// </summary>
        public DeviceConfigTaskDetails(ConfigurationSetting setting)
        {
            Dictionary.Add("device_config_setting", setting.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    internal static class DeviceConfigTaskDetailsExtensions
    {
        /// <summary>
        /// Each defined member maps to its name split at capitals, lowercased and joined by
        /// underscores, e.g. PbutConsentEnable gives "pbut_consent_enable"; a member added to the
        /// enum needs its own case here.
        /// </summary>
        public static string ToSchemaString(this DeviceConfigTaskDetails.ConfigurationSetting value)
        {
            switch (value)
            {
                case DeviceConfigTaskDetails.ConfigurationSetting.Unknown:
                    return "unknown";
                case DeviceConfigTaskDetails.ConfigurationSetting.PbutConsentEnable:
                    return "pbut_consent_enable";
                case DeviceConfigTaskDetails.ConfigurationSetting.WebServicesRegistration:
                    return "web_services_registration";
                default:
                    // Reached only by a value cast from an integer that names no member, e.g.
                    // (ConfigurationSetting)3; the message is the resource format filled with that
                    // number.
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
