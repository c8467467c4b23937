using System;
using System.Runtime.InteropServices;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt
{
	/// <summary>
	/// Print spooler calls used by DeviceManagerHelper. Windows only: elsewhere the call throws
	/// and the helper returns null.
	/// </summary>
	static class NativeMethods
	{
		public const int ERROR_INSUFFICIENT_BUFFER = 122;

		/// <summary>
		/// With CharSet.Auto this binds to EnumPortsW on Windows, matching PORT_INFO_2's wide
		/// strings.
		/// </summary>
		[DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern bool EnumPorts(string pName, uint level, IntPtr lpbPorts, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);
	}
}
