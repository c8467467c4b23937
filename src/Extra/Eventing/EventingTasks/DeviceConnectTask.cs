/*
 * Defines the device-connect eventing task and the details payload for its completion event.
 * DeviceConnectTask fixes the task type to "task" and the label to "task_device_connect". Its
 * public Completed accepts only DeviceConnectTaskDetails and then calls the protected base method.
 * DeviceConnectTaskDetails converts a connection scenario and method into lowercase schema strings
 * through the extension methods below, and stores them with the schema name in its dictionary.
 */
using System;
using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    public sealed class DeviceConnectTask : EventingTask
    {
        public DeviceConnectTask(EventContext eventContext = null)
            : base("task", "task_device_connect", eventContext)
        {
        }

        /// <summary>
        /// Only delegates to the base, which records the start time that the later Completed call
        /// reports, so call this before Completed.
        /// </summary>
        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        /// <summary>
        /// Exposes the protected base Completed with a typed details argument; the base throws for
        /// a null or badly formatted taskResult.
        /// </summary>
        public CompletionEvent Completed(string taskResult, DeviceConnectTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }

    public sealed class DeviceConnectTaskDetails : EventDetails
    {
        /// <summary>
        /// Each member needs a case in the ConnectionScenario ToSchemaString below, or constructing
        /// details with it throws ArgumentOutOfRangeException.
        /// </summary>
        public enum ConnectionScenario
        {
            Unknown,
            Connect,
            Add,
            Reconfigure,
            Convert,
        }

        public enum ConnectionMethod
        {
            Unknown,
            Usb,
            Ethernet,
            AlreadyOnNetwork,
            AutoWirelessConnect,
            UsbSetupOfWireless,
            FrontPanelSetupOfWireless,
            WifiDirect,
            UsbPlusWifi,
            UsbToWifi,
            Later,
            PressWirelessButton,
        }

        private const string SchemaNameAndVersion = "app_event_task_device_connect/1.0.0";

        //  Copy constructor
        //
        private DeviceConnectTaskDetails(DeviceConnectTaskDetails other)
            : base(other)
        {
        }

        /// <summary>
        /// The method is converted first and the scenario second; a value outside the defined
        /// members, such as (ConnectionMethod)99, throws from ToSchemaString and no details object
        /// is returned.
        /// </summary>
        public DeviceConnectTaskDetails(ConnectionScenario scenario, ConnectionMethod method)
        {
            Dictionary.Add("connect_method", method.ToSchemaString());
            Dictionary.Add("connect_scenario", scenario.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    internal static class DeviceConnectTaskDetailsExtensions
    {
        /// <summary>
        /// Maps each scenario to its lowercase schema string, e.g. Reconfigure gives "reconfigure";
        /// any other numeric value falls to the default and throws with the unrecognized-value
        /// resource message.
        /// </summary>
        public static string ToSchemaString(this DeviceConnectTaskDetails.ConnectionScenario value)
        {
            switch (value)
            {
                case DeviceConnectTaskDetails.ConnectionScenario.Unknown:
                    return "unknown";
                case DeviceConnectTaskDetails.ConnectionScenario.Connect:
                    return "connect";
                case DeviceConnectTaskDetails.ConnectionScenario.Add:
                    return "add";
                case DeviceConnectTaskDetails.ConnectionScenario.Reconfigure:
                    return "reconfigure";
                case DeviceConnectTaskDetails.ConnectionScenario.Convert:
                    return "convert";
                default:
                    throw new ArgumentOutOfRangeException("value", String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Maps each method to a snake_case schema string; FrontPanelSetupOfWireless becomes
        /// "frontpanel_setup_of_wireless", with no underscore inside frontpanel, so the text is not
        /// a plain split of the member name.
        /// </summary>
        public static string ToSchemaString(this DeviceConnectTaskDetails.ConnectionMethod value)
        {
            switch (value)
            {
                case DeviceConnectTaskDetails.ConnectionMethod.Unknown:
                    return "unknown";
                case DeviceConnectTaskDetails.ConnectionMethod.Usb:
                    return "usb";
                case DeviceConnectTaskDetails.ConnectionMethod.Ethernet:
                    return "ethernet";
                case DeviceConnectTaskDetails.ConnectionMethod.AlreadyOnNetwork:
                    return "already_on_network";
                case DeviceConnectTaskDetails.ConnectionMethod.AutoWirelessConnect:
                    return "auto_wireless_connect";
                case DeviceConnectTaskDetails.ConnectionMethod.UsbSetupOfWireless:
                    return "usb_setup_of_wireless";
                case DeviceConnectTaskDetails.ConnectionMethod.FrontPanelSetupOfWireless:
                    return "frontpanel_setup_of_wireless";
                case DeviceConnectTaskDetails.ConnectionMethod.WifiDirect:
                    return "wifi_direct";
                case DeviceConnectTaskDetails.ConnectionMethod.UsbPlusWifi:
                    return "usb_plus_wifi";
                case DeviceConnectTaskDetails.ConnectionMethod.UsbToWifi:
                    return "usb_to_wifi";
                case DeviceConnectTaskDetails.ConnectionMethod.Later:
                    return "later";
                case DeviceConnectTaskDetails.ConnectionMethod.PressWirelessButton:
                    return "press_wireless_button";
                default:
                    throw new ArgumentOutOfRangeException("value", String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }

}
