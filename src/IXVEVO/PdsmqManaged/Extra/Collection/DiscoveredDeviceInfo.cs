/*
 * Holds one discovered printer as a string map whose keys are schema field names, tagged with
 * SchemaNameAndVersion. The constructor fills all six keys and converts the two enums through the
 * ToSchemaString extensions. Biid reads back the dev_biid entry.
 */
using System;
using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqManaged.Extra.Collection
{
	public class DiscoveredDeviceInfo
	{
		static readonly LogHelper Log = new LogHelper(typeof(DiscoveredDeviceInfo).FullName);

		public const string SchemaNameAndVersion = "sys_printer_discoverylist/1.1.0";

		/// <summary>
		/// Unknown is 0, so a default or zeroed value maps to "unknown".
		/// </summary>
		public enum SysPrinterDiscoveryConnectionType
		{
			Unknown = 0,
			Bluetooth,
			Network,
			Usb
		}

		public enum SysPrinterDiscoveryDiscoveryMethod
		{
			Unknown = 0,
			Awc,
			Bonjour,
			Wsd
		}

		/// <summary>
		/// Biid indexes the map directly, so it relies on the dev_biid key the constructor always
		/// adds; if that key is missing, KeyNotFoundException is thrown.
		/// </summary>
		public string Biid => Properties["dev_biid"];

		public IDictionary<string, string> Properties { get; private set; }

		/// <summary>
		/// With every argument omitted, each field except schema is "unknown", because both enum
		/// defaults also convert to "unknown".
		/// </summary>
		public DiscoveredDeviceInfo(
			string devBiid = "unknown",
			string modelName = "unknown",
			string manufacturer = "unknown",
			SysPrinterDiscoveryConnectionType connectionType = SysPrinterDiscoveryConnectionType.Unknown,
			SysPrinterDiscoveryDiscoveryMethod discoveryMethod = SysPrinterDiscoveryDiscoveryMethod.Unknown)
		{
			using (Log.DebugMethod())
			{
				Properties = new Dictionary<string, string>
				{
					{"schema", SchemaNameAndVersion},
					{"dev_biid", devBiid},
					{"sys_printer_discovery_modelname", modelName},
					{"sys_printer_discovery_manufacturer", manufacturer},
					{"sys_printer_discovery_connectiontype", connectionType.ToSchemaString()},
					{"sys_printer_discovery_discoverymethod", discoveryMethod.ToSchemaString()},
				};
			}
		}
	}

	static class DiscoveredDeviceInfoExtensions
	{
		/// <summary>
		/// The switch throws ArgumentOutOfRangeException for values outside the declared members,
		/// such as a cast (SysPrinterDiscoveryConnectionType)7, which makes the constructor fail.
		/// </summary>
		public static string ToSchemaString(this DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType value)
		{
			switch (value)
			{
				case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Unknown:
					return "unknown";
				case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Bluetooth:
					return "bluetooth";
				case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network:
					return "network";
				case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Usb:
					return "usb";
				default:
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
			}
		}

		/// <summary>
		/// Same mapping rule as the connection-type overload: declared members become lowercase
		/// names, and any other value throws.
		/// </summary>
		public static string ToSchemaString(this DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod value)
		{
			switch (value)
			{
				case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Unknown:
					return "unknown";
				case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Awc:
					return "awc";
				case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour:
					return "bonjour";
				case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Wsd:
					return "wsd";
				default:
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
			}
		}
	}
}
