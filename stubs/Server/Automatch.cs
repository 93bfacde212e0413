// The automatch part of the game-server stand-in's SERVER player (TNet channel 1 of port 5127, Photon room "Automach"):
// it keeps the searching players with their filters (AutomachRegister, answered "registered"), tells them how many
// search (AutomachPcount), offers two whose filters match each other a game ("game_request"), and when both answer
// "game_ready" starts it on both (AutomachStartGame) with the agreed time control and opposite sides. "cancel", or
// leaving the channel on every link, ends a search. A client sends over TNet and Photon at once: a player is one
// searcher by its id, with a link per transport, and is answered on each.
using System;
using System.Collections.Generic;

public static class Automatch
{
	/// <summary>A searching player: its raw name (NetConnector.RawPlayerName), its filters, the side it plays, the
	/// links it registered on (each with the object its calls came from) and the player it was offered.</summary>
	class Seeker
	{
		public string uniq, raw;
		public int moveMin, moveMax, totalMin, totalMax, eloMin, eloMax, lan, side;
		public Dictionary<Server.Conn, string> links = new Dictionary<Server.Conn, string>();
		public Seeker partner;
		public bool ready;
		public int Digits(int at, int len) { int v; int.TryParse(raw.Substring(at, len), out v); return v; }
	}

	static readonly List<Seeker> seekers = new List<Seeker>();

	/// <summary>Whether a call to the sender's whole Photon room is one for the SERVER player's automatch.</summary>
	public static bool InPhotonRoom (Server.Conn from)
	{
		return from.port == PhotonRooms.Port && from.channel.name == "Automach";
	}

	/// <summary>AutomachRegister(sender_raw, tMovemax_min, tMovemax_max, tTotal_min, tTotal_max, tEloMin, tEloMax, tLan,
	/// side, premium), sent again every 2 s, over each transport, until "registered" comes back.</summary>
	public static void Register (Server.Conn from, string obj, object[] a)
	{
		if (a.Length < 9 || !(a[0] is string) || ((string)a[0]).Length < 55) return;
		for (int i = 1; i < 9; i++) if (!(a[i] is int)) return;
		string raw = (string)a[0];
		Seeker s = seekers.Find(x => x.uniq == raw.Substring(0, 8));
		if (s == null) seekers.Add(s = new Seeker { uniq = raw.Substring(0, 8) });
		s.raw = raw;
		s.moveMin = (int)a[1]; s.moveMax = (int)a[2]; s.totalMin = (int)a[3]; s.totalMax = (int)a[4];
		s.eloMin = (int)a[5]; s.eloMax = (int)a[6]; s.lan = (int)a[7]; s.side = (int)a[8];
		s.links[from] = obj;
		Send(s, "AutomachFeedback", "SERVER", s.uniq, "registered");
		Server.Log(from.id + " searches: move " + s.moveMin + "-" + s.moveMax + ", total " + s.totalMin + "-" + s.totalMax
			+ ", rating " + s.eloMin + "-" + s.eloMax + ", connection " + s.lan);
		Changed();
	}

	/// <summary>AutomachFeedback(sender_uniq, "SERVER", feedback): "game_ready" after a "game_request", or "cancel".</summary>
	public static void Feedback (Server.Conn from, object[] a)
	{
		if (a.Length < 3 || !(a[0] is string) || !(a[2] is string)) return;
		Seeker s = seekers.Find(x => x.uniq == (string)a[0]);
		if (s == null) return;
		if ((string)a[2] == "cancel") { Drop(s); Changed(); Server.Log(from.id + " stops searching"); }
		else if ((string)a[2] == "game_ready" && s.partner != null)
		{
			s.ready = true;
			if (s.partner.ready) Start(s.partner, s);
		}
	}

	/// <summary>A link that leaves the automatch channel (or closes) no longer searches; a player with no link left goes.</summary>
	public static void Left (Server.Conn c)
	{
		Seeker s = seekers.Find(x => x.links.Remove(c));
		if (s == null || s.links.Count > 0) return;
		Drop(s);
		Changed();
	}

	static void Drop (Seeker s)
	{
		seekers.Remove(s);
		if (s.partner != null) { s.partner.partner = null; s.partner.ready = false; }
	}

	/// <summary>Pairs the free searchers, in the order they came, then tells every searcher their number.</summary>
	static void Changed ()
	{
		foreach (Seeker s in seekers)
		{
			if (s.partner != null) continue;
			Seeker o = seekers.Find(x => x != s && x.partner == null && Matches(s, x) && Matches(x, s));
			if (o == null) continue;
			s.partner = o;
			o.partner = s;
			Send(s, "AutomachFeedback", "SERVER", s.uniq, "game_request");
			Send(o, "AutomachFeedback", "SERVER", o.uniq, "game_request");
		}
		foreach (Seeker s in seekers) Send(s, "AutomachPcount", s.uniq, seekers.Count);
	}

	/// <summary>Whether o passes s's filters: the time ranges overlap, o's rating is in s's range (an end of the slider
	/// leaves that side open) and o's connection stability (GetLanp) is what s asks: tLan 1 above 70%, 2 above 90%, the
	/// lobby's colour bands.</summary>
	static bool Matches (Seeker s, Seeker o)
	{
		int elo = o.Digits(8, 4), lanp = o.Digits(32, 3);
		return s.uniq != o.uniq && Math.Max(s.moveMin, o.moveMin) <= Math.Min(s.moveMax, o.moveMax)
			&& Math.Max(s.totalMin, o.totalMin) <= Math.Min(s.totalMax, o.totalMax)
			&& (elo >= s.eloMin || s.eloMin <= 850) && (elo <= s.eloMax || s.eloMax >= 2800)
			&& (s.lan == 0 || lanp > (s.lan == 1 ? 70 : 90));
	}

	/// <summary>The earlier searcher keeps its side, the other takes the opposite; the game is the least time both
	/// accept (the filters say nothing of an increment: none), on the game ports of the white player, who hosts it.</summary>
	static void Start (Seeker first, Seeker second)
	{
		int side = first.side == -1 ? -1 : 1;
		Seeker white = side == 1 ? first : second;
		int move = Math.Max(first.moveMin, second.moveMin), total = Math.Max(first.totalMin, second.totalMin);
		int tnet = white.Digits(6, 1), photon = white.Digits(7, 1);
		seekers.Remove(first);
		seekers.Remove(second);
		Send(first, "AutomachStartGame", first.uniq, second.raw, move, total, 0, tnet, photon, side, false);
		Send(second, "AutomachStartGame", second.uniq, first.raw, move, total, 0, tnet, photon, -side, false);
		Server.Log("automatch: " + first.uniq + " and " + second.uniq + ", " + total + " min, " + move + " min a move");
	}

	static void Send (Seeker s, string func, params object[] args)
	{
		foreach (KeyValuePair<Server.Conn, string> l in s.links) Server.Call(l.Key, l.Value, func, args);
	}
}
