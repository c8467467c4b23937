using System;
using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection
{
	/// <summary>
	/// Turns the printers DeviceManager finds into sys_printer_queueinfo records, one per queue.
	/// Where WMI is not available DeviceManager finds none, so the list is empty.
	/// </summary>
	public static class PcSysPrintQueueInfo
	{
		static readonly LogHelper Log = new LogHelper(typeof(PcSysPrintQueueInfo).FullName);

		public const string SchemaNameAndVersion = "sys_printer_queueinfo/1.0.0";

		/// <summary>
		/// Returns a new list on every call. The device's Uuid is not reported: dev_biid is its
		/// anonymized form.
		/// </summary>
		public static IList<IDictionary<string, string>> GetPcSysPrintQueueInfo()
		{
			using (Log.DebugMethod())
			{
				var queues = new List<IDictionary<string, string>>();
				foreach (var device in new DeviceManager().GetInstalledPrinters())
				{
					queues.Add(ToPcSysPrintQueueInfo(device));
				}

				return queues;
			}
		}

		internal static IDictionary<string, string> ToPcSysPrintQueueInfo(IDevice device)
		{
			return new Dictionary<string, string>
			{
				{"schema", SchemaNameAndVersion},
				{"dev_biid", device.Biid},
				{"sys_printer_queue_modelname", device.ModelName},
				{"sys_printer_queue_manufacturer", device.Manufacturer},
				{"sys_printer_queue_driverversion", device.DriverVersion},
				{"sys_printer_queue_connectiontype", device.ConnectionType.ToSchemaString()},
				{"sys_printer_queue_portmonitor", device.PortMonitor.ToSchemaString()},
				{"sys_printer_queue_defaultprinter", device.DefaultPrinter.ToSchemaString()},
				{"sys_printer_queue_online", device.Online.ToSchemaString()},
				{"sys_printer_queue_queuereachable", device.QueueReachable.ToSchemaString()},
			};
		}
	}

	static class PcSysPrintQueueInfoExtensions
	{
		/// <summary>
		/// The returned strings are the schema values; new members need a case here or they throw.
		/// </summary>
		public static string ToSchemaString(this ConnectionType value)
		{
			switch (value)
			{
				case ConnectionType.Unknown:
					return "unknown";
				case ConnectionType.Bluetooth:
					return "bluetooth";
				case ConnectionType.Network:
					return "network";
				case ConnectionType.Usb:
					return "usb";
				default:
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
			}
		}

		public static string ToSchemaString(this Port value)
		{
			switch (value)
			{
				case Port.Unknown:
					return "unknown";
				case Port.Hp:
					return "hp";
				case Port.Other:
					return "other";
				case Port.Tcpip:
					return "tcpip";
				case Port.Usb:
					return "usb";
				case Port.Wsd:
					return "wsd";
				default:
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
			}
		}

		public static string ToSchemaString(this Status value)
		{
			switch (value)
			{
				case Status.Unknown:
					return "unknown";
				case Status.False:
					return "false";
				case Status.True:
					return "true";
				default:
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
			}
		}
	}
}
