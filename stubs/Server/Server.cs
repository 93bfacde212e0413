// The game-server stand-in: one program on 127.0.0.1 (or --address) in place of the game's servers, which are never
// contacted. It listens on the TNet ports (5227 main and lobby, 5127 automatch, 5327 to 5727 games) and Photon's
// 5055 (PhotonRooms.cs, --photon-only), keeps players in channels per port, tells members of joins, leaves and
// renames, relays calls to one player, to the others or to all, keeps saved calls for late joiners, and plays the
// player "SERVER" (ServerPlayer.cs). The wire is TNet.TcpProtocol (stubs/TNet/TcpProtocol.cs). No accounts, no
// storage: everything lives while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TNet;

// src/RegisterData.cs imports Unity's namespace but uses nothing from it.
namespace UnityEngine { }

public static class Server
{
	public static readonly int[] TNetPorts = { 5227, 5127, 5327, 5427, 5527, 5627, 5727 };
	public static string address = "127.0.0.1";

	/// <summary>A connected client: its id, name, port and channel.</summary>
	public class Conn
	{
		public int id, port;
		public string name = string.Empty, app = string.Empty;
		public Channel channel;
		public TcpClient tcp;
		public Stream stream;
	}

	/// <summary>A channel of one port (a TNet channel number, or later a Photon room); its key is "port/name".</summary>
	public class Channel
	{
		public string key, name;
		public List<Conn> members = new List<Conn>();
		public Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();
	}

	public static readonly object gate = new object();	// held while a packet is handled (and by the engine's answers)
	static readonly List<TcpListener> listeners = new List<TcpListener>();
	static readonly List<Conn> conns = new List<Conn>();
	static readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>();
	static int lastId = ServerPlayer.ID;

	public static int Main (string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--address") address = args[++i];
		if (!Start(address, PhotonRooms.Ports(args))) return 1;
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	/// <summary>Opens the ports (all the TNet ports when none are given) and accepts on threads of its own; false (and
	/// nothing open) when a port is taken.</summary>
	public static bool Start (string listenAddress, int[] ports = null)
	{
		address = listenAddress;
		try
		{
			foreach (int port in ports ?? TNetPorts)
			{
				TcpListener l = new TcpListener(IPAddress.Parse(address), port);
				l.Start();
				listeners.Add(l);
			}
		}
		catch (SocketException e)
		{
			Console.Error.WriteLine("game server stand-in: cannot listen on " + address + ": " + e.Message);
			Stop();
			return false;
		}
		foreach (TcpListener l in listeners) Spawn(delegate { Accept(l); });
		Log("listening on " + address + ", ports " + string.Join(" ", ports ?? TNetPorts));
		return true;
	}

	public static void Stop ()
	{
		lock (gate)
		{
			foreach (TcpListener l in listeners) l.Stop();
			listeners.Clear();
			foreach (Conn c in conns.ToArray()) c.tcp.Close();
		}
	}

	static void Spawn (ThreadStart work)
	{
		Thread t = new Thread(work);
		t.IsBackground = true;
		t.Start();
	}

	static void Accept (TcpListener l)
	{
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		try
		{
			while (true)
			{
				TcpClient tcp = l.AcceptTcpClient();
				tcp.NoDelay = true;
				Conn c = new Conn { port = port, tcp = tcp, stream = tcp.GetStream() };
				Spawn(delegate { Serve(c); });
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	/// <summary>Reads the client's packets until its link closes; each is handled under one lock.</summary>
	static void Serve (Conn c)
	{
		try
		{
			Packet p;
			BinaryReader r;
			while ((r = TcpProtocol.Read(c.stream, out p)) != null)
				lock (gate) Handle(c, p, r);
		}
		catch (IOException) { }
		catch (ObjectDisposedException) { }
		lock (gate)
		{
			conns.Remove(c);
			Leave(c);
			if (c.id > 0) Log("- " + c.id + " closed");
		}
		c.tcp.Close();
	}

	static void Handle (Conn c, Packet p, BinaryReader r)
	{
		if (c.id == 0 && p != Packet.Hello) return;	// nothing before the hello
		switch (p)
		{
			case Packet.Hello:
				if (c.id > 0) break;
				c.app = r.ReadString();
				c.name = r.ReadString();
				c.id = ++lastId;
				conns.Add(c);
				Send(c, TcpProtocol.Frame(Packet.Hello, c.id));
				Log("+ " + c.id + " " + Short(c.name) + " on " + c.app + " " + c.port);
				break;
			case Packet.JoinChannel: Join(c, r.ReadString()); break;
			case Packet.LeaveChannel: Leave(c); Send(c, TcpProtocol.Frame(Packet.LeftChannel)); break;
			case Packet.SetName:
				c.name = r.ReadString();
				if (c.channel != null) SendOthers(c.channel, c, TcpProtocol.Frame(Packet.PlayerRenamed, c.id, c.name));
				break;
			case Packet.Forward:
			{
				int target = r.ReadInt32();
				bool saved = r.ReadBoolean();
				string obj = r.ReadString(), func = r.ReadString();
				byte[] args = TcpProtocol.ReadBytes(r);
				Forward(c, target, saved, obj, func, args);
				break;
			}
			case Packet.Destroy: Destroy(c, r.ReadString()); break;
			case Packet.Time: Send(c, TcpProtocol.Frame(Packet.Time, Environment.TickCount)); break;
		}
	}

	/// <summary>Joining leaves the current channel first. The answer lists the others (the SERVER player too where it
	/// is present), then the saved calls follow.</summary>
	static void Join (Conn c, string name)
	{
		Leave(c);
		string key = c.port + "/" + name;
		Channel ch;
		if (!channels.TryGetValue(key, out ch)) channels[key] = ch = new Channel { key = key, name = name };
		List<object> fields = new List<object> { name, ch.members.Count + (ServerPlayer.IsIn(key) ? 1 : 0) };
		if (ServerPlayer.IsIn(key)) { fields.Add(ServerPlayer.ID); fields.Add(ServerPlayer.Name); }
		foreach (Conn m in ch.members) { fields.Add(m.id); fields.Add(m.name); }
		Send(c, TcpProtocol.Frame(Packet.JoinedChannel, fields.ToArray()));
		SendOthers(ch, c, TcpProtocol.Frame(Packet.PlayerJoined, c.id, c.name));
		ch.members.Add(c);
		c.channel = ch;
		foreach (byte[] call in ch.saved.Values) Send(c, call);
		Log(c.id + " joins " + key + " (" + ch.members.Count + " in it)");
	}

	/// <summary>The others are told; an empty channel goes with its saved calls.</summary>
	static void Leave (Conn c)
	{
		Channel ch = c.channel;
		if (ch == null) return;
		c.channel = null;
		ch.members.Remove(c);
		Automatch.Left(c);
		PhotonRooms.Left(c, ch);
		SendOthers(ch, c, TcpProtocol.Frame(Packet.PlayerLeft, c.id));
		if (ch.members.Count == 0) channels.Remove(ch.key);
	}

	/// <summary>target: a player id (the SERVER player's calls go to ServerPlayer), TcpProtocol.Others or TcpProtocol.All.
	/// Calls to the channel are shown to ServerPlayer too (server-side chat).</summary>
	static void Forward (Conn c, int target, bool saved, string obj, string func, byte[] args)
	{
		if (c.channel == null) return;
		byte[] call = TcpProtocol.Frame(Packet.Call, c.id, obj, func, args);
		if (target == ServerPlayer.ID) { ServerPlayer.OnCall(c, obj, func, args); return; }
		if (target > 0)
		{
			Conn to = conns.Find(x => x.id == target && x.port == c.port);
			if (to != null) Send(to, call);
			return;
		}
		foreach (Conn m in c.channel.members.ToArray())
			if (m != c || target == TcpProtocol.All) Send(m, call);
		if (saved) c.channel.saved[PhotonRooms.SaveKey(c, obj, func)] = call;
		ServerPlayer.OnChannelCall(c, obj, func, args);
	}

	/// <summary>An object's removal (TNet's DestroySelf): its saved calls go, and everyone in the channel removes it.</summary>
	static void Destroy (Conn c, string obj)
	{
		if (c.channel == null) return;
		Unsave(c.channel, (key, call) => key.StartsWith(obj + "/"));
		foreach (Conn m in c.channel.members.ToArray()) Send(m, TcpProtocol.Frame(Packet.Destroy, obj));
	}

	/// <summary>Drops the saved calls that match (by "object/function" and frame); the others keep their order.</summary>
	public static void Unsave (Channel ch, Func<string, byte[], bool> which)
	{
		Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
		foreach (KeyValuePair<string, byte[]> kv in ch.saved) if (!which(kv.Key, kv.Value)) kept[kv.Key] = kv.Value;
		ch.saved = kept;
	}

	/// <summary>A call from the SERVER player to one client.</summary>
	public static void Call (Conn to, string obj, string func, params object[] args)
	{
		Send(to, TcpProtocol.Frame(Packet.Call, ServerPlayer.ID, obj, func, Args.Write(args)));
	}

	/// <summary>A call from the SERVER player to everyone in a channel.</summary>
	public static void CallChannel (Channel ch, string obj, string func, params object[] args)
	{
		byte[] call = TcpProtocol.Frame(Packet.Call, ServerPlayer.ID, obj, func, Args.Write(args));
		foreach (Conn m in ch.members.ToArray()) Send(m, call);
	}

	static void SendOthers (Channel ch, Conn c, byte[] frame)
	{
		foreach (Conn m in ch.members.ToArray()) if (m != c) Send(m, frame);
	}

	/// <summary>A client that cannot take a frame is dropped; its reader thread then tells the channel.</summary>
	static void Send (Conn c, byte[] frame)
	{
		try { c.stream.Write(frame, 0, frame.Length); }
		catch (Exception) { c.tcp.Close(); }
	}

	public static void Log (string line)
	{
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
	}

	/// <summary>A raw player name's first eight characters (its id), for the log.</summary>
	public static string Short (string name)
	{
		return name.Length > 8 ? name.Substring(0, 8) : name;
	}
}

/// <summary>Call arguments in TNet.Serialization's form: a compact count, then each value as its type code and data.
/// The server reads and writes the plain types only (the codes are Serialization's); other calls it just relays.</summary>
public static class Args
{
	static readonly Type[] types = { null, typeof(object), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(uint),
		typeof(long), typeof(float), typeof(double), typeof(char), typeof(string) };

	/// <summary>null when a value is not of a plain type, or the data is cut short.</summary>
	public static object[] Read (byte[] data)
	{
		try { return Read(new BinaryReader(new MemoryStream(data))); }
		catch (EndOfStreamException) { return null; }
	}

	static object[] Read (BinaryReader r)
	{
		object[] objs = new object[ReadInt(r)];
		for (int i = 0; i < objs.Length; i++)
		{
			byte code = r.ReadByte();
			if (code == 0 || code >= types.Length) { if (code != 0) return null; continue; }
			Type t = types[code];
			if (t == typeof(bool)) objs[i] = r.ReadBoolean();
			else if (t == typeof(byte)) objs[i] = r.ReadByte();
			else if (t == typeof(short)) objs[i] = r.ReadInt16();
			else if (t == typeof(int)) objs[i] = r.ReadInt32();
			else if (t == typeof(uint)) objs[i] = r.ReadUInt32();
			else if (t == typeof(long)) objs[i] = r.ReadInt64();
			else if (t == typeof(float)) objs[i] = r.ReadSingle();
			else if (t == typeof(double)) objs[i] = r.ReadDouble();
			else if (t == typeof(char)) objs[i] = r.ReadChar();
			else if (t == typeof(string)) objs[i] = r.ReadString();
			else return null;
		}
		return objs;
	}

	public static byte[] Write (object[] objs)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		WriteInt(w, objs.Length);
		foreach (object o in objs)
		{
			if (o == null) { w.Write((byte)0); continue; }
			w.Write((byte)Array.IndexOf(types, o.GetType()));
			if (o is bool) w.Write((bool)o);
			else if (o is int) w.Write((int)o);
			else if (o is float) w.Write((float)o);
			else if (o is string) w.Write((string)o);
			else throw new NotSupportedException("the server sends no " + o.GetType());
		}
		w.Flush();
		return ms.ToArray();
	}

	static int ReadInt (BinaryReader r)
	{
		byte b = r.ReadByte();
		return b < 255 ? b : r.ReadInt32();
	}

	static void WriteInt (BinaryWriter w, int val)
	{
		if (val >= 0 && val < 255) w.Write((byte)val);
		else { w.Write((byte)255); w.Write(val); }
	}
}
