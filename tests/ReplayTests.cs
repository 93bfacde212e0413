/*
 * Plays, saves and replays chess games end to end through HostProgram text commands on a fresh
 * temp data folder. Start accepts the privacy policy and picks language 0, so the tests begin at
 * an English main menu. Play enters a two-player game and taps squares in pairs, from-square then
 * to-square; SaveAndLeave stores the finished game in SavedReplays.xml and returns to the menu.
 * ReplayManager's XML list is also read and written directly to set up lists. Boards are checked
 * through the rank lines that show prints, and the PGN Next, Back and AutoPlay buttons step
 * through the moves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Program")]
public class ReplayTests
{
	/// <summary>
	/// Each pair of squares is one move, so "f2 f3" moves the pawn from f2 to f3; the fool's mate
	/// is four moves, eight taps.
	/// </summary>
	const string FoolsMate = "f2 f3 e7 e5 g2 g4 d8 h4", ScholarsMate = "e2 e4 e7 e5 f1 c4 b8 c6 d1 h5 g8 f6 h5 f7";

	static HostProgram Start(out string data)
	{
		data = Path.Combine(Path.GetTempPath(), "chess_replay_" + Guid.NewGuid().ToString("N"));
		HostProgram h = HostProgram.Start(data);
		// With no stored prefs the program opens at consent; six frames after accepting it reaches
		// the language list, where entry 0 gives English labels.
		h.Run("call ScreenPrivacyPolicy OnBtnAccept");
		h.Frames(6);
		h.Run("call MenuInitialSettings OnButtonLang 0");
		return h;
	}

	// A two-player game from the main menu, tapped square by square; returns its game-over screen.
	static string Play(HostProgram h, string taps)
	{
		// Main menu, 2P, then two Next presses enter a two-player game.
		foreach (string c in new[] { "call MenuManager OnButton_2P", "call MenuManager OnButton_Next", "call MenuManager OnButton_Next" }) h.Run(c);
		foreach (string sq in taps.Split(' ')) h.Run("tap " + sq);
		// Three frames let the last move finish and the game-over screen appear before the dump.
		h.Frames(3);
		return h.Run("show");
	}

	static void SaveAndLeave(HostProgram h)
	{
		h.Run("call ElementGameOver OnBtnSaveReplay");
		h.Run("call PlayMenuManager OnButtonExit");
	}

	static string Step(HostProgram h, string button)
	{
		// The button output and the following dump are joined, so callers see the board after the
		// step.
		return h.Run("call ChessManager OnButtonPgn" + button) + h.Run("show");
	}

	static void AutoPlay(HostProgram h)
	{
		h.Run("call ChessManager OnButtonPgnAutoPlay");
		ChessManager cm = (ChessManager)Commands.Find("ChessManager");
		// Advances 0.2 seconds at a time while redo moves remain or a scene change is busy, capped
		// at 200 rounds (40 seconds) so a stuck replay ends the loop.
		for (int i = 0; i < 200 && (cm.moverec_redo_available > 0 || Scenes.Busy()); i++) h.Frames(0.2);
	}

	[Fact]
	public void FinishedGameIsSavedFromTheGameOverScreen()
	{
		HostProgram h = Start(out string data);
		Assert.Contains("<checkmate>: Checkmate", Play(h, FoolsMate));
		h.Run("call ElementGameOver OnBtnSaveReplay");
		// Once saved, the save button shows as off, and the XML file exists in the data folder.
		Assert.Contains("[button off] UI Root/panel_gameOver/btn_saveReplay", h.Run("show"));
		Assert.True(File.Exists(Path.Combine(data, "SavedReplays.xml")));
		ReplayManager.PgnReplay r = ReplayManager.instance.DeserializeFromXML().Single();
		// The tapped squares are stored as algebraic moves, with the mate marked by '#'.
		Assert.Equal(new[] { "f3", "e5", "g4", "Qh4#" }, r.pgn_moves);
		// White lost the fool's mate, so game_outcome is -1, and the second player keeps its
		// default name.
		Assert.Equal(("W_CHECKMATE", SessionManager.GameMode.TwoP, -1f, "Player 2"), (r.gamecond, r.game_mode, r.game_outcome, r.p2_name));
		h.Quit();
	}

	[Fact]
	public void ReplaysMenuListsSavedGamesTenToAPageAfterARestart()
	{
		HostProgram h = Start(out string data);
		Play(h, FoolsMate);
		SaveAndLeave(h);
		Play(h, ScholarsMate);
		SaveAndLeave(h);
		h.Quit();
		h = HostProgram.Start(data);
		string s = h.Run("call MenuManager OnButton_Replays") + h.Run("show");
		// Newest first: white (player 1) won the scholar's mate and lost the fool's mate.
		Assert.Contains("root_table/0/p1/elo_delta: +0", s);
		Assert.Contains("root_table/1/p1/elo_delta: -0", s);
		Assert.Contains("root_table/1/p2/name: Player 2", s);
		Assert.Matches(@"root_table/1/p2/time: 00:00:\d\d", s);
		Assert.Contains("root_table/1/lbl_timestamp: " + DateTime.Now.ToString("MMMM dd, yyyy"), s);
		Assert.Contains("lbl_slots: 1/1", s);

		// Ten more saved games (copies of the two, written to the file) make two pages.
		List<ReplayManager.PgnReplay> list = ReplayManager.instance.DeserializeFromXML();
		// Ten more entries alternate between the two saved games, making twelve.
		for (int i = 0; i < 10; i++) list.Add(list[i % 2]);
		ReplayManager.instance.SerializeToXML(list);
		s = h.Run("call MenuManager OnButton_Back") + h.Run("call MenuManager OnButton_Replays") + h.Run("show");
		Assert.Contains("lbl_slots: 1/2", s);
		// Ten rows fit a page, so page 1 ends at #10; row indices carry on across pages, giving
		// index 11, #12, on page 2.
		Assert.Contains("root_table/9/item_num: #10", s);
		Assert.DoesNotContain("root_table/10/", s);
		s = h.Run("call MenuReplay OnBtnSlotNext") + h.Run("show");
		Assert.Contains("lbl_slots: 2/2", s);
		Assert.Contains("root_table/11/item_num: #12", s);
		// Next from the last page wraps to page 1, and previous from page 1 wraps to page 2.
		Assert.Contains("lbl_slots: 1/2", h.Run("call MenuReplay OnBtnSlotNext") + h.Run("show"));
		Assert.Contains("lbl_slots: 2/2", h.Run("call MenuReplay OnBtnSlotprew") + h.Run("show"));
		h.Quit();
	}

	[Fact]
	public void ReplayPickedFromTheListStepsBackAndPlaysToTheEnd()
	{
		HostProgram h = Start(out _);
		Play(h, ScholarsMate);
		SaveAndLeave(h);
		h.Run("call MenuManager OnButton_Replays");
		// Entry 0 opens the newest replay at the starting position.
		Assert.Contains("1 R N B Q K B N R", h.Run("call MenuReplay OnBtnEntry 0") + h.Run("show"));
		foreach (string rank in new[] { "4 . . . . P", "5 . . . . p", "4 . . B . P", "6 . . n . . .", "5 . . . . p . . Q", "6 . . n . . n", "7 p p p p . Q p p" })
			Assert.Contains(rank, Step(h, "Next"));
		// The first Back undoes Qxf7 and the second undoes Nf6, so the knight returns to g8.
		Assert.Contains("7 p p p p . p p p", Step(h, "Back"));
		Assert.Contains("8 r . b q k b n r", Step(h, "Back"));
		AutoPlay(h);
		Assert.Contains("7 p p p p . Q p p", h.Run("show"));
		Assert.Contains("<main_menu>: Main menu", h.Run("call PlayMenuManager OnButtonPause") + h.Run("show"));
		h.Quit();
	}

	[Fact]
	public void GameJustFinishedIsReplayedFromTheGameOverScreen()
	{
		HostProgram h = Start(out _);
		Play(h, FoolsMate);
		// Replay from the game-over screen starts at the initial position.
		Assert.Contains("2 P P P P P P P P", h.Run("call PlayMenuManager OnPGN_Replay") + h.Run("show"));
		foreach (string rank in new[] { "3 . . . . . P", "5 . . . . p", "4 . . . . . . P .", "4 . . . . . . P q" })
			Assert.Contains(rank, Step(h, "Next"));
		// Back after four moves undoes Qh4, and the queen returns to d8.
		Assert.Contains("8 r n b q k b n r", Step(h, "Back"));
		h.Quit();
	}

	[Fact]
	public void WithNoSavedGamesTheMenuOpensEmptyAndPagingDoesNothing()
	{
		HostProgram h = Start(out _);
		string s = h.Run("call MenuManager OnButton_Replays") + h.Run("call MenuReplay OnBtnSlotNext") + h.Run("call MenuReplay OnBtnSlotprew") + h.Run("show");
		// With no replay file the page label shows "---", no rows appear, no forward button is
		// shown, and paging changes nothing.
		Assert.Contains("MenuReplay/lbl_slots: ---", s);
		Assert.DoesNotContain("root_table/", s);
		Assert.DoesNotContain("MenuReplay/button_forward", s);
		Assert.Contains("<main_menu>: Main menu", h.Run("call MenuManager OnButton_Back") + h.Run("show"));

		// A list file with no games in it: one empty page, and paging back stays on it.
		ReplayManager.instance.SerializeToXML(new List<ReplayManager.PgnReplay>());
		s = h.Run("call MenuManager OnButton_Replays") + h.Run("call MenuReplay OnBtnSlotprew") + h.Run("show");
		// An empty list file gives one page with zero pages counted, and paging back stays on it.
		Assert.Contains("MenuReplay/lbl_slots: 1/0", s);
		h.Quit();
	}

	// The PGN viewer plays a game from the PGN source move by move up to the mate, its movetext
	// wrapped over lines ending either platform's way.
	[Fact]
	public void PgnViewerPlaysAWrappedGameToItsMate()
	{
		HostProgram h = Start(out _);
		foreach (string c in new[] { "call MenuManager OnButton_2P", "call MenuManager OnButton_Next", "call MenuManager OnButton_Next" }) h.Run(c);
		ChessUtils u = (ChessUtils)Commands.Find("ChessUtils");
		// The asset holds two games, the first with CRLF line ends and the second with LF, each
		// with movetext wrapped over two lines.
		u.pgn_data = new TextAsset("[Event \"a\"]\r\n[Result \"0-1\"]\r\n\r\n1.f3 e5 2.g4\r\nQh4# 0-1\r\n\r\n[Event \"b\"]\n\n1.e4 e5 2.Nf3\nNc6 1-0\n");
		// Awake runs again so the component works from the asset just set.
		u.gameObject.SendMessage("Awake");
		u.GetPgnGame(0);
		SessionManager.SetGameMode(SessionManager.GameMode.PGN_Viewer);
		u.GetNextMove(0);
		h.Frames(6);
		// The FEN after Qh4# has white to move.
		Assert.StartsWith("rnb1kbnr/pppp1ppp/8/4p3/6Pq/5P2/PPPPP2P/RNBQKBNR w ", ChessManager.fen);
		Assert.Contains("<checkmate>: Checkmate", h.Run("show"));
		h.Quit();
	}

	// Captures, en passant, promotion to a knight, check, both castlings (one giving check), and
	// disambiguation by file (Nge7) and by rank (N2f3): played back from the list (two moves taken
	// back and played again), each move is written again as the same text, and the board ends where
	// the game did.
	[Theory]
	[InlineData("e4 f5 exf5 g6 fxg6 Nf6 gxh7 Rg8 hxg8=N Nxg8 d4 Nc6 d5 e5 dxe6 Nge7 exd7+ Bxd7 Nf3 a6 Nd4 a5 Be3 b6 Nd2 Ra7 N2f3 Ra8 Qe2 Ra7 O-O-O Ra8",
		"r2qkb2/2pbn3/1pn5/p7/3N4/4BN2/PPP1QPPP/2KR1B1R")]
	[InlineData("f4 e5 fxe5 f6 Nh3 fxe5 e4 Kf7 Be2 a6 O-O+ Kg6", "rnbq1bnr/1ppp2pp/p5k1/4p3/4P3/7N/PPPPB1PP/RNBQ1RK1")]
	public void PgnRecordReadsBackIntoTheSameMoves(string moves, string placement)
	{
		HostProgram h = Start(out _);
		// A replay built directly with only these fields set, so the list reads the moves without
		// a played game.
		ReplayManager.instance.SerializeToXML(new List<ReplayManager.PgnReplay> { new ReplayManager.PgnReplay {
			p1_time = "0", p2_time = "0", p2_flag = "_u", player_side = 1, pgn_moves = moves.Split(' ').ToList() } });
		h.Run("call MenuManager OnButton_Replays");
		h.Run("call MenuReplay OnBtnEntry 0");
		AutoPlay(h);
		// Two steps back followed by a new AutoPlay makes the last two moves play twice.
		Step(h, "Back");
		Step(h, "Back");
		AutoPlay(h);
		Assert.Equal(moves, string.Join(" ", ((ChessManager)Commands.Find("ChessManager")).GetPGNRecord()));
		// The trailing space makes the piece placement match exactly up to the side-to-move field.
		Assert.StartsWith(placement + " ", ChessManager.fen);
		h.Quit();
	}

	[Fact]
	public void ReplayRoundTripsThroughTheXmlFile()
	{
		HostProgram h = HostProgram.Start(Path.Combine(Path.GetTempPath(), "chess_replay_" + Guid.NewGuid().ToString("N")));
		ReplayManager rm = ReplayManager.instance;
		// Before anything is saved there is no file, and the read gives null.
		Assert.Null(rm.DeserializeFromXML());
		rm.SavePgnReplay("raw1", "raw2", "8/8/8/8/8/8/8/K6k b - - 0 60", 63900000000, new[] { "e4", "O-O-O+", "exd8=N#" }, "B_TIMEOVER",
			"Bob", "de", "Berlin", "61", "3725", SessionManager.GameMode.Online, -1, 0.5f, 12);
		// The replay with no moves is not stored, so three saves leave two entries, newest first:
		// l[0] is the d4 game.
		rm.SavePgnReplay("raw1", "raw2", "fen", 1, new string[0], "OK", "x", "x", "x", "0", "0", SessionManager.GameMode.OneP, 1, 1f, 0);
		rm.SavePgnReplay("raw1", "raw2", "fen2", 2, new[] { "d4" }, "OK", "AI", "fr", "Paris", "0", "0", SessionManager.GameMode.OneP, 1, 1f, 0);
		List<ReplayManager.PgnReplay> l = rm.DeserializeFromXML();
		Assert.Equal(2, l.Count);
		ReplayManager.PgnReplay a = l[1], b = l[0];
		Assert.Equal(("raw1", "raw2", "8/8/8/8/8/8/8/K6k b - - 0 60", 63900000000L, "B_TIMEOVER", "Bob", "de", "Berlin", "61", "3725"),
			(a.p1_raw, a.p2_raw, a.fen_final, a.timestamp, a.gamecond, a.p2_name, a.p2_flag, a.p2_loc, a.p1_time, a.p2_time));
		Assert.Equal((SessionManager.GameMode.Online, -1, 0.5f, 12), (a.game_mode, a.player_side, a.game_outcome, a.elo_delta));
		Assert.Equal(new[] { "e4", "O-O-O+", "exd8=N#" }, a.pgn_moves);
		// Outside online games the opponent's raw name, flag and place are not kept.
		Assert.Equal(("", "_u", "", "AI", "d4"), (b.p2_raw, b.p2_flag, b.p2_loc, b.p2_name, string.Join(" ", b.pgn_moves)));
		h.Quit();
	}
}
