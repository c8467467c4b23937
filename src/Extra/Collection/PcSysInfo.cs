using System;
using System.Collections.Generic;
using System.Globalization;
using IXVEVO.PdsmqOldManaged.Core.Logging;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection
{
	/// <summary>
	/// Collects this machine's system information in the sys_info_base schema, from what the .NET
	/// Framework itself offers, so it reads the same way on any host the library runs on.
	/// </summary>
	public static class PcSysInfo
	{
		static readonly LogHelper Log = new LogHelper(typeof(PcSysInfo).FullName);

		public const string SchemaNameAndVersion = "sys_info_base/1.0.0";

		/// <summary>
		/// An empty culture name (the invariant culture) is reported as this.
		/// </summary>
		const string Unknown = "unknown";

		/// <summary>
		/// Returns a new dictionary on every call; every key is always present.
		/// </summary>
		public static IDictionary<string, string> GetPcSysInfo()
		{
			using (Log.DebugMethod())
			{
				var operatingSystem = Environment.OSVersion;
				return new Dictionary<string, string>
				{
					{"schema", SchemaNameAndVersion},
					{"sys_info_osplatform", operatingSystem.Platform.ToString()},
					{"sys_info_osversion", operatingSystem.Version.ToString()},
					{"sys_info_os64bit", Environment.Is64BitOperatingSystem ? "true" : "false"},
					{"sys_info_processorcount", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture)},
					{"sys_info_clrversion", Environment.Version.ToString()},
					{"sys_info_locale", OrUnknown(CultureInfo.CurrentCulture.Name)},
					{"sys_info_uilanguage", OrUnknown(CultureInfo.CurrentUICulture.Name)},
					{"sys_info_timezone", TimeZoneInfo.Local.Id},
				};
			}
		}

		static string OrUnknown(string value)
		{
			return string.IsNullOrEmpty(value) ? Unknown : value;
		}
	}
}
