// The game-server stand-in's Photon side: Photon's port 5055 beside the TNet ports, on the same wire (TNet.TcpProtocol:
// the hello names the Photon app, a channel is a room by its name, a call is an RPC addressed to a view ID). The SERVER
// player is in no room, but RPCs sent to the whole room "SERVER" (registration) are meant for it, as TNet clients send
// theirs to the SERVER player of channel 3.
using System;
using System.Linq;

public static class PhotonRooms
{
	public const int Port = 5055;

	/// <summary>The ports to open: the TNet ports and Photon's, or Photon's alone with --photon-only.</summary>
	public static int[] Ports (string[] args)
	{
		return Array.IndexOf(args, "--photon-only") >= 0 ? new[] { Port } : Server.TNetPorts.Append(Port).ToArray();
	}

	/// <summary>Whether a call to the sender's whole room is one for the SERVER player.</summary>
	public static bool ForServer (Server.Conn from)
	{
		return from.port == Port && from.channel.name == "SERVER";
	}
}
