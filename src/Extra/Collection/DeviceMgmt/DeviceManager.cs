/*
 * Builds one IDevice record per local printer queue. GetInstalledPrinters reads the queues from
 * WMI Win32_Printer, drops those whose port name contains an ignored token, and passes the rest to
 * CollectDeviceInfo. CollectDeviceInfo drops incomplete, fax and Remote Desktop Easy Print queues.
 * It then fills a Device from the spooler's port list, a registry driver version, the print
 * queue's status, and a UUID taken from the registry or, failing that, from ini files. The UUID is
 * hashed into a Biid, which only network devices keep.
 */
using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Printing;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt
{
	class DeviceManager : IDeviceManager
	{
		static readonly LogHelper Log = new LogHelper(typeof(DeviceManager).FullName);

		/// <summary>
		/// Each token is matched case-insensitively as a substring of the WMI port name, so a port
		/// such as "nul:", or one with "pdf" anywhere in its name, is skipped.
		/// </summary>
		readonly string[] _ignorePorts = { "FAX", "FILE", "PROMPT", "PDF", "NUL", "XPSPORT" };
		readonly string[] _manufacturer = { "IXVEVO", "unknown" };

		const string QueryWmiString = "SELECT PortName,DriverName,Name,Default,WorkOffline FROM Win32_Printer";
		/// <summary>
		/// The format arguments are the driver package version ("3" or "4") and the driver name;
		/// the x86 path below is used on a 32-bit OS.
		/// </summary>
		const string DriverVersionPath = @"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers\Version-{0}\{1}";
		const string DriverVersionPath32Bit = @"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows NT x86\Drivers\Version-{0}\{1}";
		const string ContainerIdPath = @"SYSTEM\CurrentControlSet\Control\Print\Printers\{0}\PnPData";
		const string Unknown = "unknown";
		const string V3Driver = "3";
		const string V4Driver = "4";
		const string DeviceInfo = "DeviceInfo";
		const string GuidKey = "GUID";
		const string IniExtension = "*.ini";
		const string UrnUuid = "urn:uuid:";

		const string PortName = "PortName";
		const string DriverName = "DriverName";
		const string PrinterName = "Name";
		const string IsDefaultPrinter = "Default";
		const string WorkOffline = "WorkOffline";

		const string WsdMonitorPrefix = "WSD";
		const string UsbPortPrefix = "USB";
		const string JalviRel = "IXVEVO";

		readonly string _networkConfigIniPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"IXVEVO\{0}\NetworkDevices");

		/// <summary>
		/// Re-runs the spooler port enumeration on every access, once per queue that reaches the
		/// port lookup. A null (failed) result becomes an exception, which aborts that queue and
		/// lands in the catch of GetInstalledPrinters.
		/// </summary>
		static IEnumerable<PORT_INFO_2> InstalledPorts
		{
			get
			{
				var ports = DeviceManagerHelper.GetInstalledPorts();
				if (ports == null)
				{
					throw new Exception("GetInstalledPorts failed");
				}

				return ports;
			}
		}

		public IList<Collection.IDevice> GetInstalledPrinters()
		{
			IList<Collection.IDevice> devices = new List<Collection.IDevice>();
			try
			{
				var managementScope = new ManagementScope(ManagementPath.DefaultPath);
				managementScope.Connect();
				var objectQuery = new SelectQuery(QueryWmiString);
				using (var searcher = new ManagementObjectSearcher(managementScope, objectQuery))
				{
					// The query is lazy, so CollectDeviceInfo runs for each queue only while the
					// foreach below pulls items, and its exceptions are raised inside this try.
					var result = (from ManagementBaseObject mgmtBaseObject in searcher.Get()
						let printer = mgmtBaseObject as ManagementObject
						let devicePort = printer?.GetPropertyValue(PortName)
						where devicePort != null
						let portName = devicePort.ToString()
						where !_ignorePorts.Any(x => portName.ToLower().Contains(x.ToLower()))
						select CollectDeviceInfo(printer))
						.Where(device => device != null);

					foreach (var device in result)
					{
						devices.Add(device);
					}
				}
			}
			catch (Exception ex)
			{
				// Despite the message, the returned list still holds every device added before the
				// failure.
				Log.Warn("Exception getting installed printers; returning empty list:");
				Log.Warn(ex);
				if (Debugger.IsAttached) Debugger.Break();
			}

			return devices;
		}

		Collection.IDevice CollectDeviceInfo(ManagementBaseObject printer)
		{
			var driverName = printer.GetPropertyValue(DriverName);
			var friendlyName = printer.GetPropertyValue(PrinterName);
			var portName = printer.GetPropertyValue(PortName);
			var isDefaultPrinter = printer.GetPropertyValue(IsDefaultPrinter);
			var workOffline = printer.GetPropertyValue(WorkOffline);

			// A queue missing any of these four values is dropped; WorkOffline may be null and
			// only feeds the offline flag.
			if (driverName == null || portName == null || isDefaultPrinter == null || friendlyName == null)
			{
				return null;
			}

			// This check is case-sensitive, so a driver name is dropped only when it contains
			// "Fax" with that exact casing.
			if (driverName.ToString().Contains("Fax"))
			{
				return null;
			}

			var device = new Device();
			var foundConnection = false;
			// The first installed port whose name contains the WMI port name, ignoring case,
			// decides the connection, so WMI "WSD-1" can also match an installed "WSD-10". A
			// net-attached port gives Network; its monitor name then gives Wsd if it starts with
			// "WSD", otherwise Tcpip.
			foreach(var port in InstalledPorts.Where(port => port.pPortName.ToLower().Contains(portName.ToString().ToLower())))
			{
				device.ConnectionType = Convert.ToBoolean(port.fPortType & PortType.NetAttached) ? ConnectionType.Network : ConnectionType.Usb;
				device.PortMonitor = port.pMonitorName.StartsWith(WsdMonitorPrefix) ? Port.Wsd : Port.Tcpip;
				foundConnection = true;
				break;
			}

			// This fallback applies when no port matched or the match was not net-attached. A port
			// name starting with "USB" (case-sensitive) gives Usb/Usb and anything else gives
			// Network/Tcpip; for example "USB001" becomes Usb, but "usb001" becomes Network.
			if (!foundConnection || device.ConnectionType == ConnectionType.Usb)
			{
				device.ConnectionType = (portName.ToString().StartsWith(UsbPortPrefix)) ? ConnectionType.Usb : ConnectionType.Network;
				device.PortMonitor = (portName.ToString().StartsWith(UsbPortPrefix)) ? Port.Usb : Port.Tcpip;
			}

			// The model name comes from the driver name, not the queue name, and also serves as
			// the folder key for the ini-file UUID fallback.
			var modelName = GetGenericModelName(driverName.ToString());
			if(modelName.Contains("Remote Desktop Easy Print"))
			{
				return null;
			}

			device.ModelName = modelName;
			// Convert.ToBoolean parses the text "True" or "False" and throws FormatException on
			// anything else.
			device.DefaultPrinter = Convert.ToBoolean(isDefaultPrinter.ToString()) ? Status.True : Status.False;
			device.Manufacturer = driverName.ToString().StartsWith(JalviRel) ? _manufacturer[0] : _manufacturer[1];
			var driverVersion = GetPrinterDriverVersion(driverName.ToString());
			device.DriverVersion = string.IsNullOrEmpty(driverVersion) ? Unknown : driverVersion;

			var deviceOnline = Status.Unknown;
			var deviceReachable = Status.Unknown;

			// An offline flag from WMI pre-sets Online to False, and GetPrinterStatusInformation
			// keeps it. If opening the queue fails, both values are reset to Unknown instead.
			if (workOffline != null && Convert.ToBoolean(workOffline.ToString()))
			{
				deviceOnline = Status.False;
			}

			GetPrinterStatusInformation(friendlyName.ToString(), ref deviceOnline, ref deviceReachable);

			device.Online = deviceOnline;
			device.QueueReachable = deviceReachable;

			// A registry container ID takes priority; only an exact "unknown" result triggers the
			// ini-file lookup.
			var uuid = GetPrinterContainerId(friendlyName.ToString());
			if (uuid.Equals(Unknown))
			{
				uuid = GetUuidFromKarnakPath(modelName);
			}

			var biid = Unknown;

			// TryParse keeps malformed values away from ToBiid, whose Guid.Parse would throw; a
			// malformed value is still stored in Uuid.
			if (uuid != Unknown && Guid.TryParse(uuid, out _))
			{
				biid = PdsmqManaged.Core.Anonymization.Biid.ToBiid(uuid);
			}

			device.Uuid = uuid;
			device.Biid = biid;

			// Non-network devices report "unknown" as their Biid but keep their Uuid.
			if (device.ConnectionType != ConnectionType.Network)
			{
				device.Biid = Unknown;
			}

			return device;
		}

		/// <summary>
		/// Queues whose name contains a backslash (connections to another server) are skipped and
		/// keep their current status. A queue that opens is reachable; any failure resets both
		/// values to Unknown.
		/// </summary>
		static void GetPrinterStatusInformation(string printerName, ref Status deviceOnline, ref Status deviceReachable)
		{
			try
			{
				if (!printerName.Contains(@"\"))
				{
					using (var server = new PrintServer($"\\\\{Environment.MachineName}"))
					using (var printer = new PrintQueue(server, printerName, PrintSystemDesiredAccess.UsePrinter))
					{
						if (deviceOnline == Status.Unknown)
						{
							deviceOnline = printer.IsOffline ? Status.False : Status.True;
						}

						deviceReachable = Status.True;
					}
				}
			}
			catch
			{
				if (Debugger.IsAttached) Debugger.Break();
				deviceOnline = deviceReachable = Status.Unknown;
			}
		}

		static string GetPrinterDriverVersion(string driverName)
		{
			// For example, driver "D" on a 64-bit OS is looked up under ...\Windows
			// x64\Drivers\Version-3\D. Version-4\D is tried only if the first lookup yields
			// exactly "unknown".
			var keyPath = Environment.Is64BitOperatingSystem ? DriverVersionPath : DriverVersionPath32Bit;
			Utils.GetDriverVersionFromRegistry(string.Format(keyPath, V3Driver, driverName), out string driverVersion);

			if (driverVersion == Unknown)
			{
				Utils.GetDriverVersionFromRegistry(string.Format(keyPath, V4Driver, driverName), out driverVersion);
			}

			return driverVersion;
		}

		static string GetPrinterContainerId(string friendlyName)
		{
			var containerIdSubKeyPath = string.Format(ContainerIdPath, friendlyName);
			var containerId = Unknown;

			Utils.GetPrinterUuidFromRegistry(containerIdSubKeyPath, ref containerId);

			return containerId;
		}

		/// <summary>
		/// Takes the first ini file whose DeviceInfo GUID is not "unknown", upper-cases it and
		/// strips a "urn:uuid:" prefix (matched in upper case, after upper-casing).
		/// </summary>
		string GetUuidFromKarnakPath(string modelName)
		{
			var uuid = Unknown;
			var karnakWatchPath = string.Format(_networkConfigIniPath, modelName);

			if (Directory.Exists(karnakWatchPath))
			{
				// Directory.GetFiles guarantees no order, so when there are several ini files,
				// which GUID wins depends on file-system order.
				foreach (var iniFile in Directory.GetFiles(karnakWatchPath, IniExtension))
				{
					uuid = Utils.GetValueFromIniFile(iniFile, DeviceInfo, GuidKey);
					if (!uuid.Equals(Unknown))
					{
						uuid = uuid.ToUpper();
						break;
					}
				}
			}

			// For example, "urn:uuid:ab-cd" becomes "URN:UUID:AB-CD" and is returned as "AB-CD";
			// "unknown" has no prefix and passes through unchanged.
			return uuid.Replace(UrnUuid.ToUpper(), string.Empty);
		}

		/// <summary>
		/// Markers are tried in order and the first one found wins, so " PCL Class" is cut before
		/// the broader " Class". "Model X PCL Class Driver" becomes "Model X", not "Model X PCL",
		/// and "Model X PCL 6" becomes "Model X". Matching is case-sensitive, and a name with no
		/// marker is returned unchanged.
		/// </summary>
		static string GetGenericModelName(string modelName)
		{
			int index;
			var genericModelName = modelName;
			if ((index = modelName.IndexOf(" PCL Class", StringComparison.InvariantCulture)) != -1)
			{
				genericModelName = modelName.Substring(0, index);
			}
			else if ((index = modelName.IndexOf(" PS Class", StringComparison.InvariantCulture)) != -1)
			{
				genericModelName = modelName.Substring(0, index);
			}
			else if ((index = modelName.IndexOf(" Class", StringComparison.InvariantCulture)) != -1)
			{
				genericModelName = modelName.Substring(0, index);
			}
			else if ((index = modelName.IndexOf(" PCL ", StringComparison.InvariantCulture)) != -1)
			{
				genericModelName = modelName.Substring(0, index);
			}
			return genericModelName;
		}
	}
}
