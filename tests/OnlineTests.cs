using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("Program")]
public class OnlineTests
{
	internal static string NewDir() { return Path.Combine(Path.GetTempPath(), "online_" + Guid.NewGuid().ToString("N")); }

	// A loopback address of this test's own, so that no other program on the machine meets these two in the lobby.
	const string Address = "127.0.0.5";

	/// <summary>A program started as the user starts it, fed commands on standard input.</summary>
	internal sealed class Prog : IDisposable
	{
		readonly Process p;
		readonly StringBuilder output = new StringBuilder(), log = new StringBuilder();
		int seen, logSeen;

		public Prog(string data, string server = "127.0.0.1", params string[] more)
		{
			ProcessStartInfo si = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", data, "--server", server }) si.ArgumentList.Add(a);
			foreach (string a in more) si.ArgumentList.Add(a);
			si.RedirectStandardInput = si.RedirectStandardOutput = si.RedirectStandardError = true;
			p = Process.Start(si);
			p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			p.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
		}

		public void Send(params string[] commands) { foreach (string c in commands) p.StandardInput.WriteLine(c); }

		/// <summary>Shows the screen until it holds the text (at most a minute); returns what was shown since the last call.</summary>
		public string Until(string text)
		{
			for (DateTime end = DateTime.Now.AddSeconds(60); ; Thread.Sleep(500))
			{
				Send("show");
				lock (output)
				{
					string shown = output.ToString(seen, output.Length - seen);
					if (shown.Contains(text)) { seen = output.Length; return shown; }
					if (DateTime.Now > end || p.HasExited) throw new Exception("never shown: " + text + "\n" + shown.Substring(Math.Max(0, shown.Length - 3000)));
				}
			}
		}

		/// <summary>Waits (at most a minute) until the program's log (standard error) holds the text after the last one found;
		/// returns the log up to it.</summary>
		public string Logged(string text)
		{
			for (DateTime end = DateTime.Now.AddSeconds(60); ; Thread.Sleep(200))
				lock (log)
				{
					int at = log.ToString().IndexOf(text, logSeen);
					if (at >= 0) { string s = log.ToString(logSeen, at + text.Length - logSeen); logSeen = at + text.Length; return s; }
					if (DateTime.Now > end || p.HasExited) throw new Exception("never logged: " + text);
				}
		}

		public void Dispose() { if (!p.HasExited) p.Kill(true); p.WaitForExit(); }
	}

	/// <summary>Alice (a) and Bob (b) go from the language screen to the lobby, Alice challenges, Bob accepts, both boards show.</summary>
	internal static void MeetInTheLobbyAndStartAGame(Prog a, Prog b)
	{
		foreach (Prog p in new[] { a, b })
		{
			p.Send("call ScreenPrivacyPolicy OnBtnAccept");
			p.Until("root_LangSelect/0");
			p.Send("call MenuInitialSettings OnButtonLang 0", "call MenuManager TapToPlayPanel", "call MenuManager OnButton_Online",
				"set MenuGame.opt_color[1] true", "call MenuManager OnButton_Next", "call MenuManager OnButton_Next",
				"set MenuUserInfo.input_name " + (p == a ? "Alice" : "Bob"), "call MenuManager OnButton_Next");
		}
		a.Until("player_name: Bob");
		b.Until("player_name: Alice");
		a.Send("call MenuOnline RequetPlay_Tx btn");
		b.Until("requsetPlay_Rx/btn_accept");
		b.Send("call MenuOnline RequetPlay_Rx_accept");
		a.Until("1 R N B Q K B N R");
		b.Until("1 R N B Q K B N R");
	}

	internal static string LastBoard(string shown)
	{
		int end = shown.LastIndexOf("  a b c d e f g h"), start = shown.LastIndexOf("\n8 ", end);
		return shown.Substring(start, end - start);
	}

	[Fact]
	public void TwoProgramsMeetInTheLobbyAndPlayMovesThroughTheServer()
	{
		bool own = Server.Start(Address);	// false: a server stand-in already listens there
		try
		{
			using (Prog a = new Prog(NewDir(), Address))
			using (Prog b = new Prog(NewDir(), Address))
			{
				MeetInTheLobbyAndStartAGame(a, b);
				// Both chose white: Bob, asked, keeps his side, Alice takes the other. Each move shows on both boards.
				string[] moves = { "e2 e4", "e7 e5", "g1 f3", "b8 c6" };
				string[] rows = { "4 . . . . P . . .", "5 . . . . p . . .", "3 . . . . . N . .", "6 . . n . . . . ." };
				for (int i = 0; i < moves.Length; i++)
				{
					Prog mover = i % 2 == 0 ? b : a;
					mover.Send("tap " + moves[i].Substring(0, 2), "tap " + moves[i].Substring(3));
					Assert.Equal(LastBoard(a.Until(rows[i])), LastBoard(b.Until(rows[i])));
				}
			}
		}
		finally
		{
			if (own) Server.Stop();
		}
	}

	[Fact]
	public void AFailedLookupIsTriedAgain()
	{
		bool own = Server.Start(System.Net.Dns.GetHostEntry("localhost").AddressList[0].ToString());	// where the name below leads
		try
		{
			HostProgram h = HostProgram.Start(NewDir());	// no --server: the code's own host name, which does not resolve here
			h.Frames(2);
			NetworkManager.instance.hostname_to_resolve = "localhost";	// a name that resolves, as when the network is back
			for (DateTime end = DateTime.Now.AddSeconds(10); !TNManager.isConnected && DateTime.Now < end; ) h.Frame();
			Assert.True(TNManager.isConnected);
		}
		finally
		{
			if (own) Server.Stop();
		}
	}

	[Fact]
	public void PlayerNamePacksTheProfileAndParsesItBack()
	{
		HostProgram.Start(NewDir());
		string uniq = SessionManager.GetPlayerUniq();
		SessionManager.SetPlayerName("Alice Liddell of Wonderland");
		SessionManager.elo = 12345;
		SessionManager.wins_online = 7;
		SessionManager.looses_online = 3;
		SessionManager.SetSide(-1);
		SessionManager.SetTimer(10, 2, 5);
		SessionManager.SetPlayerGender(1);
		SessionManager.SetFlagCode("DE");
		NetConnector nc = NetConnector.instance;
		string raw = nc.RawPlayerName();
		NetConnector.PlayerData p = nc.NameToPlayerData(raw, NetConnector.NetType.Tnet);
		Assert.Equal(88, raw.Length);
		Assert.Equal(uniq, p.id_uniq);
		Assert.Equal(uniq, nc.NameToUniq(raw));
		Assert.Equal("Alice Liddell of Won", p.name);
		Assert.Equal(new[] { 9999, 7, 0, 3, -1, 10, 2, 5, 1, 9, 100 },
			new[] { p.elo, p.wins, p.draws, p.looses, p.side, p.time_limit, p.time_movemax, p.time_move_incr, p.gender, p.gameversion, p.forcequits });
		Assert.Equal(uniq[6] - '0', p.self_tnet_port_id);
		Assert.Equal(uniq[7] - '0', p.photon_multiplayer_id);
		Assert.Equal("ENG", p.lang);
		Assert.Equal("DE", p.flagCode);
		Assert.True(p.source_tnet && !p.source_photon);
		// A short profile keeps the location, flag, gender and move-limit defaults; shorter still is no profile.
		NetConnector.PlayerData s = nc.NameToPlayerData(raw.Substring(0, 60), NetConnector.NetType.Photon);
		Assert.True(s.elo == 9999 && s.source_photon && s.flagCode == null && s.gender == 0 && s.time_movemax == 0);
		// An older client's profile ends before the move limit: the rest is read, the limit stays 0.
		NetConnector.PlayerData o = nc.NameToPlayerData(raw.Substring(0, 86), NetConnector.NetType.Tnet);
		Assert.True(o.gender == 1 && o.flagCode == "DE" && o.time_movemax == 0);
		Assert.Null(nc.NameToPlayerData(raw.Substring(0, 54), NetConnector.NetType.Tnet));
		Assert.Null(nc.NameToPlayerData(string.Empty, NetConnector.NetType.Tnet));
		Assert.Null(nc.NameToUniq("1234567"));
		// The identity belongs to the data folder: another folder is another player.
		HostProgram.Start(NewDir());
		Assert.NotEqual(uniq.Substring(0, 4), SessionManager.id_uniq);
	}

	[Fact]
	public void AReusedPlayerSlotShowsTheNewPlayersRating()
	{
		HostProgram h = HostProgram.Start(NewDir());
		StandInPlayer.LoadSceneNow(1);
		h.Settle();
		mItem_PlayerEntry e = StandInPlayer.AllObjects().Select(g => g.GetComponent<ScrollManager>()).First(x => x != null).pfb_playerEntry_rx;
		foreach (int version in new[] { 0, 9 })
		{
			e.player_data = new NetConnector.PlayerData { gameversion = version, elo = 1500 };	// as MenuOnline shows each request
			e.Init(null, false, true);
			e.UpdateStats();
			Assert.Equal(version != 0, e.EloLabel.gameObject.activeSelf);	// version 0 sends no rating
		}
	}

	/// <summary>A fresh program in an online game (no server): the local player on side, the game timers prepared as the menu does.</summary>
	static HostProgram OnlineGame(int side)
	{
		HostProgram h = HostProgram.Start(NewDir());
		SessionManager.SetGameMode(SessionManager.GameMode.Online);
		SessionManager.SetSide(side);
		NetConnector.instance.PrepareTimers();
		StandInPlayer.LoadSceneNow(2);
		h.Settle();
		return h;
	}

	[Fact]
	public void OnlineAnswerTakesOnlyTheOpponentsNextLegalMove()
	{
		HostProgram h = OnlineGame(-1);
		ChessManager cm = NetConnector.instance.chessManager;
		Assert.False(cm.OnOnlineAnswer("e2e4", 2));		// numbered one past the local count only
		Assert.False(cm.OnOnlineAnswer("e2e5", 1));		// illegal
		Assert.True(cm.OnOnlineAnswer("e2e4", 1));
		h.Settle();
		Assert.Equal(1, cm.move_num);
		Assert.False(cm.OnOnlineAnswer("d2d4", 2));		// white again: not the opponent's turn
		h.Run("tap e7");
		h.Run("tap e5");
		Assert.True(cm.OnOnlineAnswer("g1f3", 3));
		h.Settle();
		Assert.Contains("5N2", ChessManager.fen);
		cm.OpponentDisconnected();
		Assert.False(cm.OnOnlineAnswer("f3g5", 5));		// nothing after game over

		h = OnlineGame(1);
		Assert.False(NetConnector.instance.chessManager.OnOnlineAnswer("e7e5", 1));	// white moves first, and that is us
	}

	[Fact]
	public void DisconnectionTimersEndTheGameForTheRightSide()
	{
		HostProgram h = OnlineGame(1);
		NetConnector nc = NetConnector.instance;
		long now = SessionManager.GetAbsoluteTime();
		float opp = SessionManager.GetDisconnectionTimeoutOpp(), grace = SessionManager.GetTimeStartupDelay();
		// Until the first heartbeat the startup delay is added; one transport still heard from is enough.
		NetConnector.t_respond_send_tnet = NetConnector.t_respond_send_photon = now;
		NetConnector.t_respond_recieved_tnet = NetConnector.t_respond_recieved_photon = now - (long)opp - 2;
		Assert.False(nc.GetTimeRespondRecievedFail(opp));
		Assert.True(nc.GetTimeRespondRecievedFail(opp - grace));
		nc.TimeRespondRecieve(NetConnector.NetType.Photon, 60f, -1f);
		Assert.False(nc.GetTimeRespondRecievedFail(opp));
		NetConnector.t_respond_recieved_photon = now - (long)opp - 2;
		Assert.True(nc.GetTimeRespondRecievedFail(opp));
		Assert.True(nc.GetDisconnectionIndicatorState(true));
		Assert.False(nc.GetDisconnectionIndicatorState(false));
		h.Frames(0.2);
		Assert.Equal(ChessManager.GameCondition.OPPONENT_DISCONNECTED, ChessManager.GetGameConditions());

		// Not able to send for the self timeout: this side is the one disconnected, whatever was heard.
		h = OnlineGame(1);
		nc = NetConnector.instance;
		nc.TimeRespondRecieve(NetConnector.NetType.Tnet, 60f, -1f);
		NetConnector.t_respond_recieved_tnet = NetConnector.t_respond_recieved_photon = 0;
		NetConnector.t_respond_send_tnet = NetConnector.t_respond_send_photon = SessionManager.GetAbsoluteTime() - (long)SessionManager.GetDisconnectionTimeoutSelf() - 2;
		Assert.True(nc.GetDisconnectionIndicatorState(false));
		h.Frames(0.2);
		Assert.Equal(ChessManager.GameCondition.PLAYER_DISCONNECTED, ChessManager.GetGameConditions());
	}
}
