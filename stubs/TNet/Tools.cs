// Stand-in for TNet's Tools: externalAddress is this machine's own address (there is no internet service to ask).
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TNet
{
	public static class Tools
	{
		static IPAddress mExternal;

		public static IPAddress externalAddress { get { if (mExternal == null) mExternal = FindAddress(); return mExternal; } }

		/// <summary>The first IPv4 address of a working interface other than loopback, else loopback.</summary>
		static IPAddress FindAddress ()
		{
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
					if (a.Address.AddressFamily == AddressFamily.InterNetwork) return a.Address;
			}
			return IPAddress.Loopback;
		}
	}
}
