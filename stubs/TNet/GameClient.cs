// Stand-in for TNet's GameClient: the one small client under the network stand-ins. A TCP link to the server
// stand-in (stubs/Server); a reader thread hands each packet to the main thread with StandInPlayer.Post, where
// the callbacks run, and none runs once the link is closed from this side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace TNet
{
	public class GameClient
	{
		public int playerID;
		public Action<bool, string> onConnect;
		public Action onDisconnect;
		public Action<string, List<Player>> onJoinChannel;
		public Action onLeaveChannel;
		public Action<Player> onPlayerJoin;
		public Action<int> onPlayerLeave;
		public Action<int, string> onPlayerRename;
		public Action<int, string, string, byte[]> onCall;
		public Action<string> onDestroy;
		public Action<int> onServerTime;

		TcpClient mTcp;
		NetworkStream mStream;
		volatile bool mClosed;
		int mTimeAsked;

		/// <summary>Connects on a thread of its own (at most 3 seconds), says hello with the app and name, then reads.</summary>
		public void Connect (string address, int port, string app, string name)
		{
			mTcp = new TcpClient();
			mTcp.NoDelay = true;
			Thread t = new Thread(delegate ()
			{
				bool connected = false;
				try
				{
					if (!mTcp.ConnectAsync(address, port).Wait(3000)) throw new TimeoutException("timed out");
					mStream = mTcp.GetStream();
					Write(TcpProtocol.Frame(Packet.Hello, app, name));
					Packet p;
					BinaryReader r = TcpProtocol.Read(mStream, out p);
					if (r == null || p != Packet.Hello) throw new IOException("no answer");
					playerID = r.ReadInt32();
					connected = true;
					Post(delegate { onConnect(true, null); });
					while ((r = TcpProtocol.Read(mStream, out p)) != null) Dispatch(p, r);
				}
				catch (Exception e)
				{
					if (!connected) { string msg = "Unable to connect to " + address + ":" + port + " (" + e.GetBaseException().Message + ")"; Post(delegate { onConnect(false, msg); }); return; }
				}
				Post(delegate { Close(); onDisconnect(); });
			});
			t.IsBackground = true;
			t.Start();
		}

		void Dispatch (Packet p, BinaryReader r)
		{
			switch (p)
			{
				case Packet.JoinedChannel:
				{
					string channel = r.ReadString();
					List<Player> players = new List<Player>();
					for (int i = r.ReadInt32(); i > 0; --i) players.Add(new Player { id = r.ReadInt32(), name = r.ReadString() });
					Post(delegate { onJoinChannel(channel, players); });
					break;
				}
				case Packet.LeftChannel: Post(delegate { onLeaveChannel(); }); break;
				case Packet.PlayerJoined: { Player pl = new Player { id = r.ReadInt32(), name = r.ReadString() }; Post(delegate { onPlayerJoin(pl); }); break; }
				case Packet.PlayerLeft: { int id = r.ReadInt32(); Post(delegate { onPlayerLeave(id); }); break; }
				case Packet.PlayerRenamed: { int id = r.ReadInt32(); string n = r.ReadString(); Post(delegate { onPlayerRename(id, n); }); break; }
				case Packet.Call:
				{
					int sender = r.ReadInt32();
					string obj = r.ReadString(), func = r.ReadString();
					byte[] args = TcpProtocol.ReadBytes(r);
					Post(delegate { onCall(sender, obj, func, args); });
					break;
				}
				case Packet.Destroy: { string obj = r.ReadString(); Post(delegate { onDestroy(obj); }); break; }
				case Packet.Time: { int now = Environment.TickCount, offset = r.ReadInt32() + (now - mTimeAsked) / 2 - now; Post(delegate { onServerTime(offset); }); break; }
			}
		}

		void Post (Action a)
		{
			StandInPlayer.Post(delegate { if (!mClosed) a(); });
		}

		public void JoinChannel (string channel) { Send(TcpProtocol.Frame(Packet.JoinChannel, channel)); }
		public void LeaveChannel () { Send(TcpProtocol.Frame(Packet.LeaveChannel)); }
		public void SetName (string name) { Send(TcpProtocol.Frame(Packet.SetName, name)); }

		/// <summary>target: a player id, TcpProtocol.Others or TcpProtocol.All; saved calls are kept for later joiners.</summary>
		public void Forward (int target, bool saved, string obj, string func, byte[] args)
		{
			Send(TcpProtocol.Frame(Packet.Forward, target, saved, obj, func, args));
		}

		/// <summary>Asks the server to remove the object on every client of the channel.</summary>
		public void Destroy (string obj) { Send(TcpProtocol.Frame(Packet.Destroy, obj)); }

		/// <summary>Asks the server for its clock; the answer is its offset from this machine's clock (half the round trip counted).</summary>
		public void FetchTime () { mTimeAsked = Environment.TickCount; Send(TcpProtocol.Frame(Packet.Time)); }

		/// <summary>A failed send is a lost link: the disconnect callback follows on the next frame.</summary>
		void Send (byte[] frame)
		{
			if (mClosed || mStream == null) return;
			try { Write(frame); }
			catch (Exception) { Post(delegate { Close(); onDisconnect(); }); }
		}

		void Write (byte[] frame)
		{
			lock (this) mStream.Write(frame, 0, frame.Length);
		}

		/// <summary>Closes the link from this side: nothing more is sent or called back.</summary>
		public void Close ()
		{
			mClosed = true;
			mTcp.Close();
		}
	}
}
