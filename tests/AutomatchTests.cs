using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using Prog = OnlineTests.Prog;

[Collection("Program")]
public class AutomatchTests
{
	// A loopback address of these tests' own (OnlineTests and PhotonTests have theirs).
	const string Address = "127.0.0.8";

	static void ToMenus(Prog p, string name)
	{
		p.Send("call ScreenPrivacyPolicy OnBtnAccept");
		p.Until("root_LangSelect/0");
		p.Send("call MenuInitialSettings OnButtonLang 0", "call MenuManager TapToPlayPanel", "call MenuManager OnButton_" + (name == null ? "1P" : "Online"),
			"set MenuGame.opt_color[1] true", "call MenuManager OnButton_Next");
		if (name != null) p.Send("call MenuManager OnButton_Next", "set MenuUserInfo.input_name " + name, "call MenuManager OnButton_Next");
	}

	/// <summary>Automatch with a total time of one slider stop, rating any.</summary>
	static void Search(Prog p, string total)
	{
		p.Send("set MenuAutomatch.time_slider_max[1] " + total, "set MenuAutomatch.time_slider_min[1] " + total, "set MenuAutomatch.elo_slider_max 1", "call MenuManager OnButton_Next");
	}

	[Fact]
	public void SearchersWithMatchingFiltersArePairedAndPlay()
	{
		Assert.True(Server.Start(Address));
		try
		{
			using (Prog a = new Prog(OnlineTests.NewDir(), Address))
			using (Prog b = new Prog(OnlineTests.NewDir(), Address))
			{
				ToMenus(a, "Alice");
				ToMenus(b, "Bob");
				a.Until("player_name: Bob");
				b.Until("player_name: Alice");
				a.Send("call MenuManager OnButtonAutomatch");
				Search(a, "0.3");	// 5 minutes
				b.Send("call MenuManager OnButtonAutomatch");
				Search(b, "0.8");	// 45 minutes: no match, both keep searching
				a.Until("lbPcount: 2");
				b.Until("lbPcount: 2");
				Thread.Sleep(3000);
				b.Send("call MenuManager OnButton_Back");	// stops the search (the filters screen opens again)
				Assert.DoesNotContain("game_request", b.Logged("AutomachFeedback: registered") + b.Logged("SetNetConnection Automach"));
				// 0 to 5 minutes meets Alice's 5
				b.Send("set MenuAutomatch.time_slider_min[1] 0", "set MenuAutomatch.time_slider_max[1] 0.3", "call MenuManager OnButton_Next");
				// Both chose white: Alice, searching first, keeps it; the game is 5 minutes.
				Assert.Contains("05:00", a.Until("1 R N B Q K B N R"));
				Assert.Contains("05:00", b.Until("1 R N B Q K B N R"));
				string[] moves = { "e2 e4", "e7 e5", "g1 f3" }, rows = { "4 . . . . P . . .", "5 . . . . p . . .", "3 . . . . . N . ." };
				for (int i = 0; i < moves.Length; i++)
				{
					Thread.Sleep(1000);	// the last move's piece and camera settle first
					(i % 2 == 0 ? a : b).Send("tap " + moves[i].Substring(0, 2), "tap " + moves[i].Substring(3));
					Assert.Equal(OnlineTests.LastBoard(a.Until(rows[i])), OnlineTests.LastBoard(b.Until(rows[i])));
				}
			}
		}
		finally
		{
			Server.Stop();
		}
	}

	[Fact]
	public void OnlineEngineAnswersUntilTheServerStopsThenTheLocalOne()
	{
		Assert.True(Server.Start(Address));
		try
		{
			using (Prog p = new Prog(OnlineTests.NewDir(), Address))
			{
				ToMenus(p, null);
				p.Send("set MenuAI.opt_ai_default 1");	// level 9: at or above the server's override level
				p.Logged("OnServerRegistered");
				p.Send("call MenuManager OnButton_Next", "tap e2", "tap e4");
				Assert.Contains("V ONLINE", p.Logged("OnEngineOnlineAnswer 1"));
				p.Logged(" w KQ");
				Server.Stop();
				p.Send("wait 1", "tap d2", "tap d4");
				// No answer for 10 s: OnEngineRequestFail lets the local engine move.
				Assert.DoesNotContain("OnEngineOnlineAnswer", p.Logged("V ONLINE") + p.Logged(" w KQ"));
			}
		}
		finally
		{
			Server.Stop();
		}
	}

	static HostProgram Start()
	{
		string data = OnlineTests.NewDir();
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "s\tuser_consent_acceptance\t1\ni\tlang_selected\t0\ni\tloc_request_tried\t1\n");
		return HostProgram.Start(data);
	}

	static int[] Values(MenuAutomatch m)
	{
		return new[] { m.tMovemax_min, m.tMovemax_max, m.tTotal_min, m.tTotal_max, m.tEloMin, m.tEloMax, m.tLan };
	}

	[Fact]
	public void FilterSlidersGiveTheSearchValuesAndComeBack()
	{
		Start();
		MenuAutomatch m = (MenuAutomatch)Commands.Find("MenuAutomatch");
		m.OnMenuOpened();	// nothing kept yet: no time limits, the rating 850 only, any connection
		Assert.Equal(new[] { 0, 0, 0, 0, 850, 850, 0 }, Values(m));
		m.time_slider_min[0].value = 0.5f;
		m.time_slider_min[1].value = 0.3f;
		m.elo_slider_min.value = 0.3f;
		m.OnValueChangeMin();	// a minimum pushes its maximum up
		Assert.Equal(new[] { 5, 5, 5, 5, 1430, 1430, 0 }, Values(m));
		m.elo_slider_max.value = 0.5f;
		m.time_slider_max[1].value = 1f;
		m.lanStability_slider.value = 0.5f;
		m.OnValueChangeMax();	// ratings in steps of 10, rounded down
		Assert.Equal(new[] { 5, 5, 5, 90, 1430, 1820, 1 }, Values(m));
		m.elo_slider_max.value = 0.2f;
		m.lanStability_slider.value = 1f;
		m.OnValueChangeMax();	// a maximum pulls its minimum down
		Assert.Equal(new[] { 5, 5, 5, 90, 1240, 1240, 2 }, Values(m));
		m.OnMenuClosed(true);
		m.OnMenuOpened();	// kept in PlayerPrefs and shown again
		Assert.Equal(new[] { 5, 5, 5, 90, 1240, 1240, 2 }, Values(m));
		m.elo_slider_max.value = 1f;
		m.elo_slider_min.value = 0f;
		m.OnValueChangeMax();
		Assert.Equal(new[] { 850, 2800 }, new[] { m.tEloMin, m.tEloMax });
	}

	[Fact]
	public void OnlineEngineAnswerCountsOnlyForThePendingMove()
	{
		HostProgram h = Start();
		SessionManager.SetGameMode(SessionManager.GameMode.OneP);
		SessionManager.SetSide(1);
		SessionManager.engine_valil_ok = 1;
		SessionManager.engine_default_overrideLevel = 0;	// every level asks the server (there is none)
		StandInPlayer.LoadSceneNow(2);
		h.Settle();
		ChessManager cm = NetConnector.instance.chessManager;
		h.Run("tap e2");
		h.Run("tap e4");
		string fen = ChessManager.fen;
		cm.OnEngineOnlineAnswer(0, "e7e5");	// stamped for another move
		SessionManager.engine_valil_ok = 0;
		cm.OnEngineOnlineAnswer(-999, "e7e5");	// the echo: the server is alive, no move
		h.Settle();
		Assert.Equal(fen, ChessManager.fen);
		Assert.Equal(1, SessionManager.engine_valil_ok);
		cm.OnEngineOnlineAnswer(1, "e7e5");
		h.Settle();
		fen = ChessManager.fen;
		Assert.Contains("/4p3/4P3/", fen);
		cm.OnEngineOnlineAnswer(1, "d7d5");	// white's turn now
		h.Settle();
		Assert.Equal(fen, ChessManager.fen);
		h.Run("tap d2");
		h.Run("tap d4");
		fen = ChessManager.fen;
		SessionManager.use_ai_online = true;	// the online option has no local fallback
		cm.OnEngineRequestFail();
		Assert.Equal(fen, ChessManager.fen);
		SessionManager.use_ai_online = false;
		cm.OnEngineRequestFail();	// the level's online request: the local engine moves, the online one counts as down
		h.Settle();
		Assert.Contains(" w ", ChessManager.fen);
		Assert.Equal(0, SessionManager.engine_valil_ok);
		h.Quit();
	}
}
