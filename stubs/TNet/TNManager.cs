// Stand-in for TNet's TNManager: the local client's connection, channel and fellow players (not connected in this phase).
using UnityEngine;

namespace TNet
{
	public class TNManager
	{
		static bool mConnected;
		static bool mTrying;
		static int mChannelID;
		static List<Player> mPlayers = new List<Player>();

		public static string playerName = "Guest";
		public static bool isConnected { get { return mConnected; } }
		public static bool isTryingToConnect { get { return mTrying; } }
		/// <summary>The channel the client is in, 0 when in none.</summary>
		public static int channelID { get { return mChannelID; } }
		/// <summary>The other players in the same channel (the local player is not among them).</summary>
		public static List<Player> players { get { return mPlayers; } }

		public static void Connect (string address, int port)
		{
			if (mConnected || mTrying) return;
			mTrying = true;
			// No client under the library yet: the attempt fails on the next frame, as with a server that cannot be reached.
			StandInPlayer.Post(delegate { OnConnect(false, "Unable to connect to " + address + ":" + port); });
		}

		static void OnConnect (bool result, string message)
		{
			if (!mTrying) return;
			mTrying = false;
			mConnected = result;
			StandInPlayer.Broadcast("OnNetworkConnect", result, message);
		}

		/// <summary>The server answers with OnNetworkJoinChannel; without a connection there is no one to ask.</summary>
		public static void JoinChannel (int channelID, string levelName, bool persistent, int playerLimit, string password)
		{
			if (!mConnected) return;
		}

		public static void Disconnect ()
		{
			bool wasConnected = mConnected, wasInChannel = mChannelID != 0;
			mConnected = mTrying = false;
			mChannelID = 0;
			mPlayers.Clear();
			if (wasInChannel) StandInPlayer.Post(delegate { StandInPlayer.Broadcast("OnNetworkLeaveChannel"); });
			if (wasConnected) StandInPlayer.Post(delegate { StandInPlayer.Broadcast("OnNetworkDisconnect"); });
		}

		/// <summary>Offline TNet makes the object here only; in a channel the server makes it on every client.</summary>
		public static void Create (GameObject go, Vector3 pos, Quaternion rot, bool persistent)
		{
			if (!mConnected) Object.Instantiate(go, pos, rot);
		}
	}
}

// The scripts that do not import TNet name the same manager globally: one state.
public class TNManager : TNet.TNManager { }
