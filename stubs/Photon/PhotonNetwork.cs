// Stand-in for PUN's PhotonNetwork: the local client's connection, room and players, over the network stand-ins' one
// small client (TNet.GameClient) to the server stand-in, where Photon's port keeps rooms as channels. An RPC is a call
// forwarded to the room's others, addressed to the view ID (as text) with its arguments in TNet.Serialization's form.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using TNet;

public static class PhotonNetwork
{
	/// <summary>Each player owns a block of this many view IDs; block 0 belongs to the scene.</summary>
	public const int MAX_VIEW_IDS = 1000;

	/// <summary>Where every connection goes: the Photon cloud is not reachable here, so its master server addresses all stand
	/// for the server stand-in at ServerAddress (the start's --server; none without it).</summary>
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static ClientState connectionStateDetailed { get; private set; } = ClientState.PeerCreated;
	/// <summary>The local player; its ID stays -1 until a room gives it one.</summary>
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, "");
	/// <summary>The room the client is in, null when in none.</summary>
	public static Room room { get; private set; }
	/// <summary>Every player in the room, the local one too; empty outside a room.</summary>
	public static PhotonPlayer[] playerList { get; private set; } = new PhotonPlayer[0];

	static GameClient mClient;
	static int mLastViewSubId;
	static HashSet<int> mAllocatedViewIds = new HashSet<int>();

	public static bool connected
	{
		get
		{
			ClientState s = connectionStateDetailed;
			return s != ClientState.PeerCreated && s != ClientState.ConnectingToMasterserver && s != ClientState.Disconnected;
		}
	}

	/// <summary>The room's player with the lowest ID is its master client.</summary>
	public static bool isMasterClient
	{
		get
		{
			if (room == null) return false;
			foreach (PhotonPlayer p in playerList) if (p.ID < player.ID) return false;
			return true;
		}
	}

	/// <summary>The local player's name; in a room the others are told of a change.</summary>
	public static string playerName
	{
		get { return player.name; }
		set { player.name = value; if (connected) mClient.SetName(value); }
	}

	public static bool ConnectUsingSettings (string gameVersion)
	{
		return ConnectToMaster(PhotonServerSettings.ServerAddress, PhotonServerSettings.ServerPort, PhotonServerSettings.AppID, gameVersion);
	}

	/// <summary>OnConnectedToMaster follows, or OnFailedToConnectToPhoton; rooms are kept per port of the server.</summary>
	public static bool ConnectToMaster (string masterServerAddress, int port, string appID, string gameVersion)
	{
		if (connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectToMaster() failed. Can only connect while disconnected. Current state: " + connectionStateDetailed);
			return false;
		}
		connectionStateDetailed = ClientState.ConnectingToMasterserver;
		GameClient c = mClient = new GameClient();
		c.onConnect = delegate (bool result, string message)
		{
			if (c != mClient) return;
			if (result) { connectionStateDetailed = ClientState.ConnectedToMaster; StandInPlayer.Broadcast("OnConnectedToMaster"); return; }
			c.Close();
			connectionStateDetailed = ClientState.Disconnected;
			Debug.LogWarning("Connect() failed: " + message);
			StandInPlayer.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
		};
		c.onDisconnect = delegate { if (c == mClient) Dropped(); };
		c.onJoinChannel = delegate (string name, TNet.List<Player> others)
		{
			if (c != mClient) return;
			player.ID = c.playerID;
			playerList = new[] { player }.Concat(others.Select(o => new PhotonPlayer(false, o.id, o.name))).ToArray();
			room = new Room { name = name };
			connectionStateDetailed = ClientState.Joined;
			StandInPlayer.Broadcast("OnJoinedRoom");
		};
		c.onLeaveChannel = delegate { if (c == mClient) { LeftRoom(ClientState.ConnectedToMaster); StandInPlayer.Broadcast("OnLeftRoom"); } };
		c.onPlayerJoin = delegate (Player o)
		{
			if (c != mClient || room == null) return;
			PhotonPlayer p = new PhotonPlayer(false, o.id, o.name);
			playerList = playerList.Append(p).ToArray();
			StandInPlayer.Broadcast("OnPhotonPlayerConnected", p);
		};
		c.onPlayerLeave = delegate (int id)
		{
			PhotonPlayer p = c == mClient && id != player.ID ? PhotonPlayer.Find(id) : null;
			if (p == null) return;
			playerList = playerList.Where(x => x != p).ToArray();
			StandInPlayer.Broadcast("OnPhotonPlayerDisconnected", p);
		};
		c.onPlayerRename = delegate (int id, string name) { PhotonPlayer p = c == mClient ? PhotonPlayer.Find(id) : null; if (p != null) p.name = name; };
		c.onCall = delegate (int sender, string obj, string func, byte[] args) { if (c == mClient) Receive(sender, obj, func, args); };
		c.Connect(PhotonServerSettings.ServerAddress, port, appID, playerName);
		return true;
	}

	/// <summary>Only on the master server, outside a room; OnJoinedRoom follows.</summary>
	public static bool JoinOrCreateRoom (string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (connectionStateDetailed != ClientState.ConnectedToMaster)
		{
			Debug.LogError("JoinOrCreateRoom failed. Client is not on the Master Server or not yet ready. Current state: " + connectionStateDetailed);
			return false;
		}
		connectionStateDetailed = ClientState.Joining;
		mClient.JoinChannel(roomName);
		return true;
	}

	/// <summary>Back to the master server; OnLeftRoom follows.</summary>
	public static bool LeaveRoom ()
	{
		if (connectionStateDetailed != ClientState.Joined)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() failed. Not in a room. Current state: " + connectionStateDetailed);
			return false;
		}
		connectionStateDetailed = ClientState.Leaving;
		mClient.LeaveChannel();
		return true;
	}

	public static void Disconnect ()
	{
		if (connectionStateDetailed == ClientState.PeerCreated || connectionStateDetailed == ClientState.Disconnected) return;
		mClient.Close();
		Dropped();
	}

	static void Dropped ()
	{
		LeftRoom(ClientState.Disconnected);
		StandInPlayer.Post(delegate { StandInPlayer.Broadcast("OnDisconnectedFromPhoton"); });
	}

	static void LeftRoom (ClientState state)
	{
		connectionStateDetailed = state;
		room = null;
		playerList = new PhotonPlayer[0];
		player.ID = -1;
	}

	/// <summary>An RPC for the room's others (buffered: kept for later joiners too).</summary>
	internal static void SendRpc (int viewID, string methodName, bool buffered, object[] parameters)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		bw.WriteInt(parameters.Length);
		foreach (object o in parameters) bw.WriteObject(o);
		bw.Flush();
		mClient.Forward(TcpProtocol.Others, buffered, viewID.ToString(), methodName, ms.ToArray());
	}

	/// <summary>An RPC from the server runs on the view of that ID; the server's own player is in no room.</summary>
	static void Receive (int sender, string obj, string methodName, byte[] args)
	{
		BinaryReader reader = new BinaryReader(new MemoryStream(args));
		object[] parameters = new object[reader.ReadInt()];
		for (int i = 0; i < parameters.Length; i++) parameters[i] = reader.ReadObject();
		foreach (GameObject go in StandInPlayer.AllObjects())
		{
			PhotonView view = go.GetComponent<PhotonView>();
			if (view == null || view.viewID.ToString() != obj) continue;
			view.ExecuteRpc(methodName, parameters, PhotonPlayer.Find(sender) ?? new PhotonPlayer(false, sender, ""));
			return;
		}
		Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + obj + " but this PhotonView does not exist!");
	}

	/// <summary>Asks the server for its clock (networkingPeer.ServerTimeInMilliSeconds); without a connection there is no one to ask.</summary>
	public static void FetchServerTimestamp () { }

	/// <summary>PUN makes networked objects only inside a room, where every client makes them.</summary>
	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (room == null) Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
		return null;
	}

	/// <summary>Scene objects are made by the room's master client only.</summary>
	public static GameObject InstantiateSceneObject (string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient) Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
		return null;
	}

	/// <summary>The next free view ID in the local player's block.</summary>
	public static int AllocateViewID ()
	{
		int offset = player.ID * MAX_VIEW_IDS;
		for (int i = 1; i < MAX_VIEW_IDS; i++)
		{
			mLastViewSubId = mLastViewSubId % (MAX_VIEW_IDS - 1) + 1;
			if (mAllocatedViewIds.Add(offset + mLastViewSubId)) return offset + mLastViewSubId;
		}
		throw new System.Exception("AllocateViewID() failed. User " + player.ID + " is out of view IDs.");
	}
}

/// <summary>PUN's connection states, as far as this client goes through them.</summary>
public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, Joining, Joined, Leaving, Disconnected }

public enum DisconnectCause { ExceptionOnConnect }

public class ServerSettings
{
	public string ServerAddress = "";
	public int ServerPort = 5055;
	public string AppID = "";
}

public class Room
{
	public string name;
}

/// <summary>How a room is made when JoinOrCreateRoom makes it (the defaults: nothing set).</summary>
public class RoomOptions { }

public class NetworkingPeer
{
	bool mTimeKnown;
	int mTimeOffset;

	/// <summary>The server's clock in milliseconds, 0 until the server has told it.</summary>
	public int ServerTimeInMilliSeconds { get { return mTimeKnown ? System.Environment.TickCount + mTimeOffset : 0; } }
}
