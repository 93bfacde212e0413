// The game-server stand-in's Photon side: Photon's port 5055 beside the TNet ports, on the same wire (TNet.TcpProtocol:
// the hello names the Photon app, a channel is a room by its name, a call is an RPC addressed to a view ID). The SERVER
// player is in no room, but RPCs sent to the whole room "SERVER" (registration) are meant for it, as TNet clients send
// theirs to the SERVER player of channel 3. A room buffers every buffered call in order (TNet keeps the last per object
// and function); when a player leaves, the calls it buffered go with it, but for the scene objects it instantiated
// ("InstantiateSceneObject"), which stay with the room.
using System;
using System.Linq;

public static class PhotonRooms
{
	public const int Port = 5055;
	static int saves;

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

	/// <summary>The key a saved call is kept under: in a room each call its own, in a TNet channel the object and function.</summary>
	public static string SaveKey (Server.Conn from, string obj, string func)
	{
		return obj + "/" + func + (from.port == Port ? "/" + ++saves : string.Empty);
	}

	/// <summary>A player left a room: its buffered calls go (each frame's sender is after the length and packet code).</summary>
	public static void Left (Server.Conn c, Server.Channel room)
	{
		if (c.port == Port) Server.Unsave(room, (key, call) => BitConverter.ToInt32(call, 5) == c.id && key.Split('/')[1] != "InstantiateSceneObject");
	}
}
