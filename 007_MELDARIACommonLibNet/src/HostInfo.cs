/*
 * Holds an address string and a port, each stored only when valid; invalid input is ignored and
 * the previous value stays.
 */
using System.Net;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
	public class HostInfo : IHostInfo
	{
		private string _ipAddress;
		private int _port;

		private int minPort = 0;
		private int maxPort = 65535;

		public HostInfo()
		{
			this._ipAddress = null;
			this._port = -1;
		}

		public HostInfo(string ipAddress, int port)
		{
			SetIPAddress(ipAddress);
			// With an invalid address the field stays null, and with an out-of-range port it stays
			// 0, the field default, whereas the parameterless constructor uses -1.
			SetPort(port);
		}

		public string GetIPAddress()
		{
			return this._ipAddress;
		}

		public int GetPort()
		{
			return this._port;
		}

		protected void SetIPAddress(string ipAddress)
		{
			if (ipAddress == null)
			{
				return;
			}

			IPAddress ipAddr = null;
			if (IPAddress.TryParse(ipAddress, out ipAddr))
			{
				// The caller's string is kept as given, not the parsed form.
				this._ipAddress = ipAddress;
			}
		}

		protected void SetPort(int port)
		{
			if (port < this.minPort || port > this.maxPort)
			{
				return;
			}
			this._port = port;
		}
	}
}
