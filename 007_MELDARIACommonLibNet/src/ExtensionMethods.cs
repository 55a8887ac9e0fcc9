/*
 * Converts address strings and host descriptions into IPAddress and IPEndPoint, returning null
 * rather than throwing when the address does not parse.
 */
using System;
using System.Net;

using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
	public static class ExtensionMethods
	{
		public static IPAddress ToIPAddress(this String ipAddress)
		{
			IPAddress ipAddr = null;
			if (!IPAddress.TryParse(ipAddress, out ipAddr))
			{
				return null;
			}
			return ipAddr;
		}

		public static IPEndPoint ToIPEndPoint(this IHostInfo host)
		{
			if (host == null)
			{
				return null;
			}
			IPAddress ipAddress = (host.GetIPAddress()).ToIPAddress();
			// The port is not checked here; IPEndPoint throws ArgumentOutOfRangeException for an
			// out-of-range value such as -1.
			int port = host.GetPort();
			if (ipAddress == null)
			{
				return null;
			}
			return new IPEndPoint(ipAddress, port);
		}
	};
}
