using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using IXVEVO.PdsmqOldManaged.Core.Logging;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt
{
	/// <summary>
	/// Wraps the spooler port enumeration; returns null on any failure.
	/// </summary>
	static class DeviceManagerHelper
	{
		static readonly LogHelper Log = new LogHelper(typeof(DeviceManagerHelper).FullName);

		/// <summary>
		/// Prefix-matched case-insensitively, so "COM1:" also drops any port starting with it.
		/// </summary>
		static readonly string[] StdPorts = { "LPT1:", "LPT2:", "LPT3:", "COM1:", "COM2:", "COM3:", "COM4:", "FILE:", "NUL", "SHRFAX:" };

		/// <summary>
		/// Uses the two-call pattern: size query first, then the real call. Returns only
		/// non-standard ports.
		/// </summary>
		public static IList<PORT_INFO_2> GetInstalledPorts()
		{
			try
			{
				uint bytesNeeded = 0;
				uint count = 0;

				// This call is expected to fail with a "buffer too small" error
				var success = NativeMethods.EnumPorts(null, 2, IntPtr.Zero, 0, ref bytesNeeded, ref count);
				var lastError = Marshal.GetLastWin32Error();
				if (success)
				{
					throw new Exception("EnumPorts should fail!");
				}
				if (lastError != NativeMethods.ERROR_INSUFFICIENT_BUFFER)
				{
					throw new Win32Exception(lastError);
				}

				// Now allocate a buffer of the right size
				var ptr = Marshal.AllocHGlobal((int)bytesNeeded);

				try
				{
					// Call the function again, this time it will succeed
					success = NativeMethods.EnumPorts(null, 2, ptr, bytesNeeded, ref bytesNeeded, ref count);
					lastError = Marshal.GetLastWin32Error();

					if (!success)
					{
						throw new Win32Exception(lastError);
					}

					// Walk the array and extract the structures
					IntPtr p = ptr;
					IList<PORT_INFO_2> printerPorts = new List<PORT_INFO_2>();
					// Each PORT_INFO_2 sits back to back in the buffer; the strings they point to live
					// later in the same buffer, so the structures must be read before it is freed.
					for (int i = 0; i < count; i++)
					{
						var singlePort = (PORT_INFO_2)Marshal.PtrToStructure(p, typeof(PORT_INFO_2));
						if (!StdPorts.Any(x => singlePort.pPortName.ToLower().StartsWith(x.ToLower())))
						{
							printerPorts.Add(singlePort);
						}
						p = (IntPtr)((long)p + Marshal.SizeOf(typeof(PORT_INFO_2)));
					}

					return printerPorts;
				}
				finally
				{
					// Free the memory, also when the call or the marshalling throws
					Marshal.FreeHGlobal(ptr);
				}
			}
			catch (Exception ex)
			{
				Log.Debug("Uncaught exception in GetInstalledPorts():");
				Log.Debug(ex);
				if (Debugger.IsAttached) Debugger.Break();

				return null;
			}
		}
	}
}
