// Stand-in for TNet's TcpProtocol and packet codes: the framing that the network stand-ins' client and the
// server stand-in (stubs/Server, which compiles this file too) speak over TCP. No Unity types here.
using System.IO;

namespace TNet
{
	/// <summary>Each frame is an int32 length, then the packet code and its fields (BinaryWriter's encoding).</summary>
	public enum Packet : byte
	{
		Hello = 1,			// client: string app (TNet or a Photon app id), string name; server: int playerID
		JoinChannel,		// client: string channel (a TNet channel number or a Photon room, per port and app)
		JoinedChannel,		// server: string channel, int count, then count times int id, string name (the others)
		LeaveChannel,		// client: no fields
		LeftChannel,		// server: no fields
		SetName,			// client: string name
		PlayerJoined,		// server: int id, string name
		PlayerLeft,			// server: int id
		PlayerRenamed,		// server: int id, string name
		Forward,			// client: int target (a player id, Others or All), bool saved, string object, string function, byte[] args
		Call,				// server: int sender id, string object, string function, byte[] args
		Destroy,			// client: string object; server: string object (removed on every client, its saved calls gone)
		Time,				// client: no fields; server: int its clock (Environment.TickCount)
	}

	public static class TcpProtocol
	{
		/// <summary>Forward targets besides a player id: everyone else in the channel, or everyone including the sender.</summary>
		public const int Others = -1;
		public const int All = -2;

		/// <summary>Arguments are TNet.Serialization's: an int count, then each value with its type code.</summary>
		public static byte[] Frame (Packet packet, params object[] fields)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(0);
			bw.Write((byte)packet);
			foreach (object f in fields)
			{
				if (f is string) bw.Write((string)f);
				else if (f is int) bw.Write((int)f);
				else if (f is bool) bw.Write((bool)f);
				else { byte[] b = (byte[])f; bw.Write(b.Length); bw.Write(b); }
			}
			bw.Flush();
			byte[] frame = ms.ToArray();
			System.BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
			return frame;
		}

		/// <summary>Reads one whole frame; null when the link is closed.</summary>
		public static BinaryReader Read (Stream stream, out Packet packet)
		{
			packet = 0;
			byte[] head = ReadExactly(stream, 4);
			if (head == null) return null;
			byte[] body = ReadExactly(stream, System.BitConverter.ToInt32(head, 0));
			if (body == null || body.Length == 0) return null;
			packet = (Packet)body[0];
			BinaryReader reader = new BinaryReader(new MemoryStream(body, 1, body.Length - 1));
			return reader;
		}

		public static byte[] ReadBytes (BinaryReader reader)
		{
			return reader.ReadBytes(reader.ReadInt32());
		}

		static byte[] ReadExactly (Stream stream, int count)
		{
			if (count < 0 || count > (1 << 24)) return null;
			byte[] buf = new byte[count];
			for (int got = 0; got < count; )
			{
				int n = stream.Read(buf, got, count - got);
				if (n <= 0) return null;
				got += n;
			}
			return buf;
		}
	}
}
