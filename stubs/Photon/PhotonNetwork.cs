// Stand-in for PUN's PhotonNetwork: the local client's connection, room and players, over the network stand-ins' one
// small client (TNet.GameClient) to the server stand-in, where Photon's port keeps rooms as channels. An RPC is a call
// forwarded to the room's others, addressed to the view ID (as text) with its arguments in TNet.Serialization's form;
// so are an instantiation (buffered, addressed to the new view), a view's OnPhotonSerializeView stream (from
// PhotonHandler) and a player's custom properties (buffered, addressed to "player"). Objects a player instantiated,
// and views of its block of IDs, go when it leaves; what the local player instantiated goes when it leaves the room.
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
	/// <summary>The local player, made on first use; its ID stays -1 until a room gives it one.</summary>
	public static PhotonPlayer player { get { if (mPlayer == null) mPlayer = new PhotonPlayer(true, -1, ""); return mPlayer; } }
	static PhotonPlayer mPlayer;
	/// <summary>The room the client is in, null when in none.</summary>
	public static Room room { get; private set; }
	/// <summary>Every player in the room, the local one too; empty outside a room.</summary>
	public static PhotonPlayer[] playerList { get; private set; } = new PhotonPlayer[0];

	/// <summary>The prefabs Instantiate makes, by name (PUN loads them from Resources into this cache).</summary>
	public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

	static GameClient mClient;
	static PhotonHandler mHandler;
	static int mLastViewSubId;
	static HashSet<int> mAllocatedViewIds = new HashSet<int>();
	const string InstantiateCall = "Instantiate", SceneInstantiateCall = "InstantiateSceneObject", SerializeCall = "OnSerialize", PropertiesCall = "SetProperties";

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
		if (mHandler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			Object.DontDestroyOnLoad(go);
			mHandler = go.AddComponent<PhotonHandler>();
		}
		GameClient c = mClient = new GameClient();
		c.onServerTime = delegate (int offset) { if (c == mClient) networkingPeer.ServerTimeOffset(offset); };
		c.onConnect = delegate (bool result, string message)
		{
			if (c != mClient) return;
			if (result) { connectionStateDetailed = ClientState.ConnectedToMaster; FetchServerTimestamp(); StandInPlayer.Broadcast("OnConnectedToMaster"); return; }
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
			if (player.customProperties.Count > 0) SendProperties(player, player.customProperties);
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
			foreach (PhotonView view in PhotonView.All()) if (view.viewID / MAX_VIEW_IDS == id) Object.Destroy(view.gameObject);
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
		if (room != null) foreach (PhotonView view in PhotonView.All()) if (view.instantiationId != 0) Object.Destroy(view.gameObject);
		connectionStateDetailed = state;
		room = null;
		playerList = new PhotonPlayer[0];
		player.ID = -1;
	}

	/// <summary>An RPC for the room's others (buffered: kept for later joiners too).</summary>
	internal static void SendRpc (int viewID, string methodName, bool buffered, object[] parameters)
	{
		Send(viewID.ToString(), methodName, buffered, parameters);
	}

	static void Send (string obj, string func, bool buffered, object[] parameters)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		bw.WriteInt(parameters.Length);
		foreach (object o in parameters) bw.WriteObject(o);
		bw.Flush();
		mClient.Forward(TcpProtocol.Others, buffered, obj, func, ms.ToArray());
	}

	/// <summary>A player's changed properties, for the room's others and later joiners (a null value removes its key).</summary>
	internal static void SendProperties (PhotonPlayer p, ExitGames.Client.Photon.Hashtable properties)
	{
		Send("player", PropertiesCall, true, new object[] { p.ID, properties.Keys.ToArray(), properties.Values.ToArray() });
	}

	/// <summary>Ten times a second (PhotonHandler): the state of each view the local player controls, for the room's others.</summary>
	internal static void SerializeViews ()
	{
		if (room == null || playerList.Length < 2) return;
		foreach (PhotonView view in PhotonView.All())
		{
			if (!view.isMine) continue;
			PhotonStream stream = new PhotonStream(true, null);
			view.Serialize(stream, new PhotonMessageInfo(player));
			if (stream.Count > 0) Send(view.viewID.ToString(), SerializeCall, false, stream.ToArray());
		}
	}

	/// <summary>A call from the server: an instantiation, a view's stream, a player's properties, or an RPC that runs on the
	/// view of that ID; the server's own player is in no room.</summary>
	static void Receive (int sender, string obj, string methodName, byte[] args)
	{
		BinaryReader reader = new BinaryReader(new MemoryStream(args));
		object[] parameters = new object[reader.ReadInt()];
		for (int i = 0; i < parameters.Length; i++) parameters[i] = reader.ReadObject();
		if (methodName == PropertiesCall)
		{
			PhotonPlayer p = PhotonPlayer.Find((int)parameters[0]);
			object[] keys = (object[])parameters[1], values = (object[])parameters[2];
			for (int i = 0; p != null && i < keys.Length; i++) p.Merge(keys[i], values[i]);
			return;
		}
		int viewID;
		int.TryParse(obj, out viewID);
		if (methodName == InstantiateCall || methodName == SceneInstantiateCall)
		{
			Instantiated((string)parameters[0], (Vector3)parameters[1], (Quaternion)parameters[2], viewID);
			return;
		}
		PhotonView view = PhotonView.Find(viewID);
		PhotonPlayer from = PhotonPlayer.Find(sender) ?? new PhotonPlayer(false, sender, "");
		if (view != null && methodName == SerializeCall) view.Serialize(new PhotonStream(false, parameters), new PhotonMessageInfo(from));
		else if (view != null) view.ExecuteRpc(methodName, parameters, from);
		else if (methodName == SerializeCall) Debug.LogWarning("Received OnSerialization for view ID " + obj + ". We have no such PhotonView! Ignored this if you're leaving a room. State: " + connectionStateDetailed);
		else Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + obj + " but this PhotonView does not exist!");
	}

	/// <summary>Asks the server for its clock (networkingPeer.ServerTimeInMilliSeconds); without a connection there is no one to ask.</summary>
	public static void FetchServerTimestamp ()
	{
		if (connected) mClient.FetchTime();
	}

	/// <summary>PUN makes networked objects only inside a room, where every client makes them (and later joiners too), owned by
	/// the local player.</summary>
	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (room == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
			return null;
		}
		return Instantiate(prefabName, position, rotation, InstantiateCall, AllocateViewID(player.ID));
	}

	/// <summary>Scene objects are made by the room's master client only; they belong to the room, with IDs of the scene's block.</summary>
	public static GameObject InstantiateSceneObject (string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient)
		{
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		return Instantiate(prefabName, position, rotation, SceneInstantiateCall, AllocateViewID(0));
	}

	static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, string call, int viewID)
	{
		if (!PrefabCache.ContainsKey(prefabName))
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		Send(viewID.ToString(), call, true, new object[] { prefabName, position, rotation });
		return Instantiated(prefabName, position, rotation, viewID);
	}

	/// <summary>The prefab's view carries the ID while it is copied, so that the copy's scripts know their view in Awake.</summary>
	static GameObject Instantiated (string prefabName, Vector3 position, Quaternion rotation, int viewID)
	{
		PhotonView view = PrefabCache[prefabName].GetComponent<PhotonView>();
		view.viewID = view.instantiationId = viewID;
		GameObject go = (GameObject)Object.Instantiate(view.gameObject, position, rotation);
		view.viewID = view.instantiationId = 0;
		return go;
	}

	/// <summary>The next free view ID in the local player's block.</summary>
	public static int AllocateViewID ()
	{
		return AllocateViewID(player.ID);
	}

	/// <summary>The next view ID in that player's block (0: the scene's) that no view here has.</summary>
	static int AllocateViewID (int ownerId)
	{
		int offset = ownerId * MAX_VIEW_IDS;
		for (int i = 1; i < MAX_VIEW_IDS; i++)
		{
			mLastViewSubId = mLastViewSubId % (MAX_VIEW_IDS - 1) + 1;
			if (PhotonView.Find(offset + mLastViewSubId) == null && mAllocatedViewIds.Add(offset + mLastViewSubId)) return offset + mLastViewSubId;
		}
		throw new System.Exception("AllocateViewID() failed. User " + ownerId + " is out of view IDs.");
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

	internal void ServerTimeOffset (int offset)
	{
		mTimeOffset = offset;
		mTimeKnown = true;
	}
}
