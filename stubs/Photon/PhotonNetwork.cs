// Stand-in for PUN's PhotonNetwork: the local client's connection state, room and players (not connected in this phase).
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
	/// <summary>Each player owns a block of this many view IDs; block 0 belongs to the scene.</summary>
	public const int MAX_VIEW_IDS = 1000;

	/// <summary>Where ConnectUsingSettings connects: the server stand-in on this machine unless the start says otherwise.</summary>
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static ClientState connectionStateDetailed { get; private set; } = ClientState.PeerCreated;
	/// <summary>The local player; its ID stays -1 until a room gives it one.</summary>
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, "");
	/// <summary>The room the client is in, null when in none.</summary>
	public static Room room { get; private set; }
	/// <summary>Every player in the room, the local one too; empty outside a room.</summary>
	public static PhotonPlayer[] playerList { get; private set; } = new PhotonPlayer[0];

	static int mMasterClientId;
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

	public static bool isMasterClient { get { return room != null && mMasterClientId == player.ID; } }

	public static bool ConnectUsingSettings (string gameVersion)
	{
		if (connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected. Current state: " + connectionStateDetailed);
			return false;
		}
		connectionStateDetailed = ClientState.ConnectingToMasterserver;
		string server = PhotonServerSettings.ServerAddress + ":" + PhotonServerSettings.ServerPort;
		// No client under the library yet: the attempt fails on the next frame, as with a server that cannot be reached.
		StandInPlayer.Post(delegate
		{
			if (connectionStateDetailed != ClientState.ConnectingToMasterserver) return;
			connectionStateDetailed = ClientState.Disconnected;
			Debug.LogWarning("Connect() to '" + server + "' failed: " + DisconnectCause.ExceptionOnConnect);
			StandInPlayer.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
		});
		return true;
	}

	public static void Disconnect ()
	{
		if (connectionStateDetailed == ClientState.PeerCreated || connectionStateDetailed == ClientState.Disconnected) return;
		connectionStateDetailed = ClientState.Disconnected;
		room = null;
		playerList = new PhotonPlayer[0];
		StandInPlayer.Post(delegate { StandInPlayer.Broadcast("OnDisconnectedFromPhoton"); });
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
public enum ClientState { PeerCreated, ConnectingToMasterserver, Disconnected }

public enum DisconnectCause { ExceptionOnConnect }

public class ServerSettings
{
	public string ServerAddress = "127.0.0.1";
	public int ServerPort = 5055;
}

public class Room
{
	public string name;
}

public class NetworkingPeer
{
	bool mTimeKnown;
	int mTimeOffset;

	/// <summary>The server's clock in milliseconds, 0 until the server has told it.</summary>
	public int ServerTimeInMilliSeconds { get { return mTimeKnown ? System.Environment.TickCount + mTimeOffset : 0; } }
}
