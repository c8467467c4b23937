/*
 * Turns a GUID into a 64-character lowercase hex HMAC-SHA256 digest under a fixed key. The string
 * overload parses first, so differently cased or braced forms of one GUID give the same Biid.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.PdsmqManaged.Core.Anonymization
{
	public static class Biid
	{
		public static string ToBiid(Guid guid)
		{
			using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("BIID_HMAC_KEY_PLACEHOLDER")))
			{
				var hashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(guid.ToString()));
				return BitConverter.ToString(hashBytes)
					.Replace("-", string.Empty)
					.ToLowerInvariant();
			}
		}

		public static string ToBiid(string guid)
		{
			// Guid.Parse throws FormatException on malformed text, so callers such as
			// DeviceManager check with TryParse first.
			return ToBiid(Guid.Parse(guid));
		}
	}
}
