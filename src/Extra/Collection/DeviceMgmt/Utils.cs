using System;
using System.IO;
using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using Microsoft.Win32;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt
{
	/// <summary>
	/// Registry and ini-file reads for DeviceManager. A value that is absent or can't be read
	/// comes back as "unknown"; nothing here throws for a missing key or file.
	/// </summary>
	static class Utils
	{
		static readonly LogHelper Log = new LogHelper(typeof(Utils).FullName);

		const string Unknown = "unknown";
		const string DriverVersionValue = "DriverVersion";
		const string DeviceContainerIdValue = "DeviceContainerId";

		/// <summary>
		/// Reads DriverVersion under HKLM\keyPath. A REG_QWORD version is written as its four
		/// 16-bit parts, major first; a string is taken as it is.
		/// </summary>
		public static void GetDriverVersionFromRegistry(string keyPath, out string version)
		{
			using (Log.DebugMethod($"keyPath={keyPath}"))
			{
				ThrowIf.ParamNull(keyPath, nameof(keyPath));
				version = Unknown;
				try
				{
					using (var key = Registry.LocalMachine.OpenSubKey(keyPath))
					{
						var value = key?.GetValue(DriverVersionValue);
						if (value is long qword)
						{
							version = $"{(qword >> 48) & 0xFFFF}.{(qword >> 32) & 0xFFFF}.{(qword >> 16) & 0xFFFF}.{qword & 0xFFFF}";
						}
						else if (!string.IsNullOrWhiteSpace(value?.ToString()))
						{
							version = value.ToString();
						}
					}
				}
				catch (Exception ex)
				{
					Log.Debug("Exception reading driver version; leaving it unknown:");
					Log.Debug(ex);
				}
			}
		}

		/// <summary>
		/// Reads DeviceContainerId under HKLM\subKeyPath into containerId; leaves containerId as
		/// it was when the value is absent or can't be read.
		/// </summary>
		public static void GetPrinterUuidFromRegistry(string subKeyPath, ref string containerId)
		{
			using (Log.DebugMethod($"subKeyPath={subKeyPath}"))
			{
				ThrowIf.ParamNull(subKeyPath, nameof(subKeyPath));
				try
				{
					using (var key = Registry.LocalMachine.OpenSubKey(subKeyPath))
					{
						var value = key?.GetValue(DeviceContainerIdValue)?.ToString();
						if (!string.IsNullOrWhiteSpace(value))
						{
							containerId = value;
						}
					}
				}
				catch (Exception ex)
				{
					Log.Debug("Exception reading printer container id; leaving it unchanged:");
					Log.Debug(ex);
				}
			}
		}

		/// <summary>
		/// Returns the trimmed value of key in [section] of the ini file, matching both names
		/// case-insensitively as Windows does; "unknown" when the file, section or key is absent,
		/// the value is empty, or the file can't be read.
		/// </summary>
		public static string GetValueFromIniFile(string file, string section, string key)
		{
			using (Log.DebugMethod($"file={file}, section={section}, key={key}"))
			{
				ThrowIf.ParamNull(file, nameof(file));
				ThrowIf.ParamNull(section, nameof(section));
				ThrowIf.ParamNull(key, nameof(key));
				try
				{
					var inSection = false;
					foreach (var rawLine in File.ReadAllLines(file))
					{
						var line = rawLine.Trim();
						if (line.StartsWith("[") && line.EndsWith("]"))
						{
							inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
							continue;
						}

						var separatorIndex = line.IndexOf('=');
						if (inSection && separatorIndex > 0 && string.Equals(line.Substring(0, separatorIndex).Trim(), key, StringComparison.OrdinalIgnoreCase))
						{
							var value = line.Substring(separatorIndex + 1).Trim();
							return value.Length == 0 ? Unknown : value;
						}
					}
				}
				catch (Exception ex)
				{
					Log.Debug("Exception reading ini file; returning unknown:");
					Log.Debug(ex);
				}

				return Unknown;
			}
		}
	}
}
