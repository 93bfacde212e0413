// The player "SERVER" of the game-server stand-in: it sits in channel 3 of the main port, where the clients register
// (and later ask the online engine), answers RegisterRequestUniversal with RegisterAnswerUniveral carrying the
// project's RegisterData as JSON, and passes server-side lobby chat (ChatMessagesToServer2) on to the channel as
// ChatMessageFromServer. In channel 1 of the automatch port it pairs players (Automatch.cs). It answers the online
// engine's MoveRequest2 with MoveAnswer, a move of the engine stand-in (stubs/Valil) for that position, on a thread of
// its own, and echoes the liveness request (engine 999, move number -999) at once. Calls it does not know are dropped.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using Valil.Chess.Engine;

public static class ServerPlayer
{
	public const int ID = 1;
	/// <summary>The raw player name that RFC_Manager.GetTargetPlayer looks for when a call is meant for "SERVER".</summary>
	public const string Name = "DWBUI144085800010000000020000RUS100ALIENFORCE          ";

	public static bool IsIn (string channelKey)
	{
		return channelKey == "5227/3" || channelKey == "5127/1";
	}

	/// <summary>A call sent to the SERVER player.</summary>
	public static void OnCall (Server.Conn from, string obj, string func, byte[] args)
	{
		object[] a = Args.Read(args);
		if (a == null) return;
		if (func == "RegisterRequestUniversal" && a.Length > 0 && a[0] is string) Register(from, obj, (string)a[0]);
		else if (func == "AutomachRegister") Automatch.Register(from, obj, a);
		else if (func == "AutomachFeedback") Automatch.Feedback(from, a);
		else if (func == "MoveRequest2" && a.Length > 4 && a[0] is int && a[1] is int && a[2] is int && a[3] is string && a[4] is string)
			MoveRequest(from, obj, (int)a[0], (int)a[1], (int)a[2], (string)a[3], (string)a[4]);
		else Server.Log(from.id + " sent SERVER an unknown call " + func);
	}

	/// <summary>A call sent to a whole channel.</summary>
	public static void OnChannelCall (Server.Conn from, string obj, string func, byte[] args)
	{
		if (PhotonRooms.ForServer(from) || Automatch.InPhotonRoom(from)) { OnCall(from, obj, func, args); return; }
		if (func != "ChatMessagesToServer2") return;
		object[] a = Args.Read(args);
		if (a == null || a.Length == 0 || !(a[0] is string)) return;
		Server.CallChannel(from.channel, obj, "ChatMessageFromServer", a[0]);
		Server.Log(from.id + " chats in " + from.channel.key + ": " + a[0]);
	}

	/// <summary>request is "key=value;" pairs (RFC_Manager.DoRegisterRequest); the answer goes to player_uniq.</summary>
	static void Register (Server.Conn from, string obj, string request)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string pair in request.Split(';'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0) values[pair.Substring(0, eq)] = pair.Substring(eq + 1);
		}
		string uniq;
		if (!values.TryGetValue("player_uniq", out uniq)) return;
		string json = JsonSerializer.Serialize(Answer(), new JsonSerializerOptions { IncludeFields = true });
		Server.Call(from, obj, "RegisterAnswerUniveral", uniq, json);
		Server.Log(from.id + " registered as " + uniq);
	}

	/// <summary>MoveRequest2(engine, elo, move_num, fen, player_uniq, fen_threefold), as RFC_Manager and PhotonNetworkManager
	/// send it, again every 5 s until answered. Engine 3 asks for a level of the AI menu (0..9), engine 2 for a
	/// rating (850..2400): either becomes a search depth of 1 to 7 plies (ValilManager's levels 3 to 6 search 1 to 4).</summary>
	static void MoveRequest (Server.Conn from, string obj, int engine, int elo, int num, string fen, string uniq)
	{
		if (engine == 999 || num == -999) { Server.Call(from, obj, "MoveAnswer", num, uniq, string.Empty); return; }
		int depth = engine == 3 ? Math.Max(1, elo - 2) : 1 + Math.Max(0, elo - 850) / 310;
		ThreadPool.QueueUserWorkItem(delegate
		{
			string move = new ChessEngine(true).GetNextMove(fen, null, depth);
			if (move == string.Empty) return;
			lock (Server.gate) Server.Call(from, obj, "MoveAnswer", num, uniq, move);
			Server.Log(from.id + " asked the engine for move " + num + ": " + move);
		});
	}

	/// <summary>What every client is told: this server's address, the timeouts, server-side chat on, and the client's
	/// own defaults for the rest (no location: nothing looks it up).</summary>
	static RegisterData Answer ()
	{
		RegisterData rd = new RegisterData();
		rd.server_main_ip = Server.address;
		rd.server_backup_ip = Server.address;
		rd.gameversion_production = true;
		rd.chat_useServerside = 1;
		rd.nettype_priority = 0;
		rd.tn_separate_online_channel = false;
		rd.disconnection_timeout = 20f;
		rd.disconnection_timeout_self = 20f;
		rd.disconnection_timeout_opponent = 20f;
		rd.disconnection_timeout_tn = 10f;
		rd.backup_timeout = 60f;
		rd.time_startup_delay = 15f;
		rd.lobby_list_timeout = 600f;
		rd.rate_notification_period = 3 * 24 * 3600f;
		rd.notificationRate_skipAds = true;
		rd.powersave_framerate = 20;
		rd.ads_banner_enabled = 1;
		rd.ads_fs1_enabled = 1;
		rd.ads_fs1_type = 1;
		rd.ads_fs1_interval = 2;
		rd.ads_fs1_cache_admob = rd.ads_fs1_cache_unityAds = true;
		rd.ads_fs2_enabled = 1;
		rd.ads_fs2_type = 1;
		rd.ads_fs2_interval = 2;
		rd.ads_fs2_cache_admob = rd.ads_fs2_cache_unityAds = true;
		rd.engine_shredder_ok = rd.engine_valil_ok = 1;
		rd.engine_default_overrideLevel = 7;	// the levels above the local engine's strongest (ValilManager stops at 6)
		rd.automach_available = true;
		rd.automach_tWait = 0f;	// pairs at once (a negative wait would keep Photon out of the lobby)
		rd.appVersion_latest = 9;
		rd.appVersion_latest_formated = "9.0";
		return rd;
	}
}
