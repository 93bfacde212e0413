// Stand-in for TNet's TNManager: the local client's connection to the server stand-in, its channel and fellow players.
using System.IO;
using UnityEngine;

namespace TNet
{
	public class TNManager
	{
		static GameClient mClient;
		static bool mConnected;
		static bool mTrying;
		static int mChannelID;
		static List<Player> mPlayers = new List<Player>();
		static string mName = "Guest";

		/// <summary>Sent to the server when connecting, and again whenever it changes while connected.</summary>
		public static string playerName
		{
			get { return mName; }
			set { mName = value; if (mConnected) mClient.SetName(value); }
		}
		public static bool isConnected { get { return mConnected; } }
		public static bool isTryingToConnect { get { return mTrying; } }
		/// <summary>The channel the client is in, 0 when in none.</summary>
		public static int channelID { get { return mChannelID; } }
		/// <summary>The other players in the same channel (the local player is not among them).</summary>
		public static List<Player> players { get { return mPlayers; } }

		/// <summary>The answer comes as OnNetworkConnect on a later frame.</summary>
		public static void Connect (string address, int port)
		{
			if (mConnected || mTrying) return;
			mTrying = true;
			GameClient c = mClient = new GameClient();
			c.onConnect = OnConnect;
			c.onDisconnect = delegate { Disconnect(); };
			c.onJoinChannel = delegate (string channel, List<Player> others)
			{
				mChannelID = int.Parse(channel);
				mPlayers = others;
				StandInPlayer.Broadcast("OnNetworkJoinChannel", true, null);
			};
			c.onLeaveChannel = delegate { mChannelID = 0; mPlayers = new List<Player>(); StandInPlayer.Broadcast("OnNetworkLeaveChannel"); };
			c.onPlayerJoin = delegate (Player p) { mPlayers.Add(p); StandInPlayer.Broadcast("OnNetworkPlayerJoin", p); };
			c.onPlayerLeave = delegate (int id)
			{
				Player p = mPlayers.Find(x => x.id == id);
				if (p == null) return;
				mPlayers.Remove(p);
				StandInPlayer.Broadcast("OnNetworkPlayerLeave", p);
			};
			c.onPlayerRename = delegate (int id, string name) { Player p = mPlayers.Find(x => x.id == id); if (p != null) p.name = name; };
			c.onCall = delegate (int sender, string obj, string func, byte[] args)
			{
				BinaryReader reader = new BinaryReader(new MemoryStream(args));
				object[] objs = new object[reader.ReadInt()];
				for (int i = 0; i < objs.Length; ++i) objs[i] = reader.ReadObject();
				if (func == CreateCall && obj.StartsWith("#")) Created(obj, (int)objs[0], (Vector3)objs[1], (Quaternion)objs[2]);
				else TNObject.Receive(obj, func, objs);
			};
			c.onDestroy = delegate (string obj) { TNObject tno = TNObject.Find(obj); if (tno != null) Object.Destroy(tno.gameObject); };
			c.Connect(address, port, "TNet", mName);
		}

		static void OnConnect (bool result, string message)
		{
			if (!mTrying) return;
			mTrying = false;
			mConnected = result;
			if (!result) mClient.Close();
			StandInPlayer.Broadcast("OnNetworkConnect", result, message);
		}

		/// <summary>The server answers with OnNetworkJoinChannel; joining another channel leaves the current one.
		/// Without a connection there is no one to ask.</summary>
		public static void JoinChannel (int channelID, string levelName, bool persistent, int playerLimit, string password)
		{
			if (mConnected) mClient.JoinChannel(channelID.ToString());
		}

		public static void Disconnect ()
		{
			bool wasConnected = mConnected, wasInChannel = mChannelID != 0;
			if (mClient != null) mClient.Close();
			mConnected = mTrying = false;
			mChannelID = 0;
			mPlayers = new List<Player>();
			if (wasInChannel) StandInPlayer.Post(delegate { StandInPlayer.Broadcast("OnNetworkLeaveChannel"); });
			if (wasConnected) StandInPlayer.Post(delegate { StandInPlayer.Broadcast("OnNetworkDisconnect"); });
		}

		/// <summary>A call for the others in the channel (TcpProtocol.Others) or for one player, through the server.</summary>
		internal static void Forward (int target, bool saved, string obj, string func, object[] objs)
		{
			if (mChannelID == 0) return;
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.WriteInt(objs.Length);
			foreach (object o in objs) bw.WriteObject(o);
			bw.Flush();
			mClient.Forward(target, saved, obj, func, ms.ToArray());
		}

		/// <summary>The prefabs that Create makes, alike in every program: a created object is sent as its index here.</summary>
		public static GameObject[] objects = new GameObject[0];
		const string CreateCall = "Create";
		static int mLastUid;

		/// <summary>Offline TNet makes the object here only; in a channel the server makes it on every client (persistent:
		/// for later joiners too), known everywhere by an id of its own.</summary>
		public static void Create (GameObject go, Vector3 pos, Quaternion rot, bool persistent)
		{
			if (!mConnected) { Object.Instantiate(go, pos, rot); return; }
			int index = System.Array.IndexOf(objects, go);
			if (index < 0) { Debug.LogError("[TNet] The game object was not found in the TNManager's list of objects. Did you forget to add it?"); return; }
			Forward(TcpProtocol.All, persistent, "#" + mClient.playerID + "." + ++mLastUid, CreateCall, new object[] { index, pos, rot });
		}

		static void Created (string id, int index, Vector3 pos, Quaternion rot)
		{
			GameObject go = (GameObject)Object.Instantiate(objects[index], pos, rot);
			TNObject tno = go.GetComponent<TNObject>();
			if (tno != null) tno.id = id;
		}

		/// <summary>In a channel the server removes the object, and its saved calls, on every client.</summary>
		internal static void Destroy (TNObject tno)
		{
			if (mChannelID != 0) mClient.Destroy(tno.id ?? tno.name);
		}
	}
}

// The scripts that do not import TNet name the same manager globally: one state.
public class TNManager : TNet.TNManager { }
