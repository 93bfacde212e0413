/*
 * Drives the two-player game through a hosted program by sending text commands, tapping squares
 * and letting time pass, then checks the printed screen and the game's static state. Each test
 * starts in its own temporary data folder. The shared Game helper walks through consent, language
 * and time control to the board. Tests then read ChessManager.fen, PlayerTimeManager.instance and
 * PlayMenuManager.instance directly, so they run in the Program collection, which keeps them from
 * running side by side. The last test builds a MenuTimeControl on its own, without the host.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Program")]
public class TwoPlayerTests
{
	static string NewData()
	{
		return Path.Combine(Path.GetTempPath(), "chess_2p_" + System.Guid.NewGuid().ToString("N"));
	}

	// A fresh program through the language screen to a two-player game; sliders are "field value" on the time-control screen.
	static HostProgram Game(string data, params string[] sliders)
	{
		HostProgram h = HostProgram.Start(data);
		h.Run("call ScreenPrivacyPolicy OnBtnAccept");
		// Polls the screen up to 20 times, half a second apart, so it waits at most 10 seconds for
		// the language screen to appear.
		for (int i = 0; i < 20 && !h.Run("show").Contains("lang_lable"); i++) h.Frames(0.5);
		h.Run("call MenuInitialSettings OnButtonLang 0");
		h.Run("call MenuManager OnButton_2P");
		h.Run("call MenuManager OnButton_Next");
		// Each slider string becomes a set command, so "opt_time_limit 0.1" sets that field to
		// position 0.1. The last test shows that this position means a one-minute limit.
		foreach (string s in sliders) h.Run("set MenuTimeControl." + s);
		h.Run("call MenuManager OnButton_Next");
		return h;
	}

	// Taps each move's two squares, letting the camera turn after it as a player waits for it; returns show.
	static string Moves(HostProgram h, string moves)
	{
		// Each move is four characters, such as "e2e4". The first two are the from-square and the
		// next two the to-square. Any further characters are ignored, so a promotion piece is
		// picked through the panel instead.
		foreach (string m in moves.Split(' '))
		{
			h.Run("tap " + m.Substring(0, 2));
			h.Run("tap " + m.Substring(2, 2));
			h.Frames(1);
		}
		return h.Run("show");
	}

	static string Do(HostProgram h, string method)
	{
		h.Run("call PlayMenuManager " + method);
		h.Frames(1);
		return h.Run("show");
	}

	static ChessManager Chess()
	{
		return PlayMenuManager.instance.chessManager;
	}

	[Fact]
	public void TwoPlayerGameHandsTheMoveAndTheCameraToEachSide()
	{
		HostProgram h = Game(NewData());
		string s = Moves(h, "e2e4");
		Assert.Contains("element_MoveMax_1/lbl_MoveMax_1", s);
		Assert.Contains("camera: cam_3D yaw 180", s);
		s = Moves(h, "e7e5");
		Assert.Contains("element_MoveMax_0/lbl_MoveMax_0", s);
		Assert.Contains("camera: cam_3D yaw 0", s);
		Assert.Contains("5 . . . . p . . .\n4 . . . . P . . .", s);
		h.Quit();
	}

	[Fact]
	public void WhiteLosesOnTimeWithAOneMinuteLimit()
	{
		HostProgram h = Game(NewData(), "opt_time_limit 0.1");
		Assert.Contains("info_timer_1: 01:00", h.Run("show"));
		// Runs the program for longer than the one-minute limit shown as 01:00, so white, who is
		// to move, runs out of time.
		h.Frames(63);
		string s = h.Run("show");
		Assert.Contains("info_timer_0: 00:00", s);
		Assert.Contains("info2_TimeOver_0/<time_over>", s);
		Assert.Contains("info_Wins_1/<you_win>", s);
		h.Quit();
	}

	[Fact]
	public void UndoAndRedoTakeBackAndReplayACaptureAndACastling()
	{
		HostProgram h = Game(NewData());
		// The last of these moves, e1g1, is white castling king-side. The captures that follow are
		// counted from this point.
		Moves(h, "e2e4 e7e5 g1f3 b8c6 f1c4 g8f6 e1g1");
		string castled = ChessManager.fen;
		// The knight on f6 takes the pawn on e4, so the captured P is shown beside the board.
		string s = Moves(h, "f6e4");
		Assert.Contains("beside the board: P", s);
		string end = ChessManager.fen;
		Do(h, "OnButtonMoveUndo");
		Assert.Equal(castled, ChessManager.fen);
		// The second undo goes back past the castling: the rook and king return home, and the FEN
		// again shows white to move with all castling rights.
		s = Do(h, "OnButtonMoveUndo");
		Assert.Contains("1 R N B Q K . . R", s);
		Assert.Contains(" w KQkq ", ChessManager.fen);
		Assert.Equal(0, Chess().pCaptured_Pawn[1]);
		Do(h, "OnButtonMoveRedo");
		Assert.Equal(castled, ChessManager.fen);
		s = Do(h, "OnButtonMoveRedo");
		Assert.Equal(end, ChessManager.fen);
		Assert.Contains("4 . . B . n . . .", s);
		// The capture counter at index 1 went back to 0 on undo and comes back to 1 on redo.
		Assert.Equal(1, Chess().pCaptured_Pawn[1]);
		h.Quit();
	}

	[Fact]
	public void PawnPromotesToAKnightThroughThePanel()
	{
		HostProgram h = Game(NewData());
		string s = Moves(h, "a2a4 b7b5 a4b5 a7a6 b5a6 c8b7 a6b7 b8c6 b7a8");
		Assert.Contains("panel_Promotion/btn_N/<knight>", s);
		s = Do(h, "OnButtonPromN");
		Assert.Contains("8 N . . q k b n r", s);
		Assert.DoesNotContain("panel_Promotion", s);
		// A promotion letter that comes with a move short of the last rank, as an online opponent may send it.
		Chess().MakeBoardMove(52, 36, "Q");
		// The piece must still be a pawn, so the promotion letter has no effect when the move does
		// not reach the last rank.
		Assert.Equal("P", Chess().board[36].type);
		h.Quit();
	}

	[Fact]
	public void ResignAndDrawEndTheGameWithTheirResults()
	{
		HostProgram h = Game(NewData());
		Moves(h, "e2e4");
		Assert.Contains("gamePause_set_offline/btn_resign", Do(h, "OnButtonPause"));
		h.Run("call PlayMenuManager OnButtonResign");
		h.Frames(3);
		string s = h.Run("show");
		Assert.Contains("info2_RESIGNED_1/<resigned>", s);
		Assert.Contains("info_Wins_0/<you_win>", s);
		Assert.Contains("info_Looses_1/<you_lose>", s);
		s = Do(h, "OnButtonRestart");
		Assert.Contains("camera: cam_3D yaw 0", s);
		Do(h, "OnButtonPause");
		h.Run("call PlayMenuManager OnButtonDraw");
		h.Frames(3);
		s = h.Run("show");
		Assert.Contains("info2_DrawByAgreement/<draw_agreement>", s);
		Assert.Contains("info_Draw_0/<draw>", s);
		Assert.DoesNotContain("<you_win>", s);
		h.Quit();
	}

	[Fact]
	public void SavedGameResumesAfterAFreshStartWithClocksCapturesAndSideToMove()
	{
		string data = NewData();
		HostProgram h = Game(data, "opt_time_limit 0.2", "opt_time_movemax 0.25");
		Moves(h, "e2e4 d7d5 e4d5 g8f6 g1f3 f6d5 f1e2 d8d6 e1g1");
		string fen = ChessManager.fen;
		float white = PlayerTimeManager.instance.GetPlayerTime(0);
		Do(h, "OnButtonPause");
		Do(h, "OnButtonSaveAndExit");
		h.Quit();

		h = HostProgram.Start(data);
		Assert.Contains("loadGameIcon_2p/<continue_game>", h.Run("show"));
		h.Run("call MenuManager OnButton_2P");
		h.Frames(1);
		string s = h.Run("show");
		Assert.Equal(fen, ChessManager.fen);
		// Black is to move, and only black keeps its castling rights, because white has already
		// castled.
		Assert.Contains(" b kq ", fen);
		Assert.Contains("element_MoveMax_1/lbl_MoveMax_1: -01:5", s);
		// The stored clock must survive the save and restart to within 0.01.
		Assert.InRange(PlayerTimeManager.instance.GetPlayerTime(0), white - 0.01f, white + 0.01f);
		Assert.Contains("camera: cam_3D yaw 180", s);
		Assert.Contains("beside the board: p P", s);
		// Each side took one pawn, e4xd5 and then f6xd5, and both counts are restored from the
		// save.
		Assert.Equal(new[] { 1, 1 }, Chess().pCaptured_Pawn);
		Assert.False(Chess().castling_white_kingside);
		Assert.True(Chess().castling_black_queenside);
		h.Quit();
	}

	[Fact]
	public void ClocksAddTheIncrementToTheMoverAndEndTheGameOnEitherLimit()
	{
		HostProgram h = Game(NewData(), "opt_time_limit 0.1", "opt_time_incr 0.5");
		Moves(h, "e2e4");
		PlayerTimeManager t = PlayerTimeManager.instance;
		Assert.InRange(t.GetPlayerTime(0), 62f, 65f);
		Assert.InRange(t.GetPlayerTime(1), 55f, 60f);
		// Moving the turn's start time back by 61 seconds makes black's one-minute clock run out
		// on the next frames.
		t.timeAbsolute_gameTurnTime -= 61 * System.TimeSpan.TicksPerSecond;
		h.Frames(0.5);
		Assert.Equal(ChessManager.GameCondition.B_TIMEOVER, ChessManager.GetGameConditions());

		// No game limit, one minute a move: the move's time counts down and black's running out loses.
		SessionManager.SetTimer(0, 1, 0);
		// Restarting is what applies the new timer to a fresh game.
		Do(h, "OnButtonRestart");
		Moves(h, "e2e4");
		t = PlayerTimeManager.instance;
		Assert.True(t.IsMovemaxActive());
		Assert.InRange(t.GetPlayerCurrentMoveTime(), 55f, 60f);
		t.timeAbsolute_gameTurnTime -= 61 * System.TimeSpan.TicksPerSecond;
		h.Frames(0.5);
		Assert.Equal(ChessManager.GameCondition.B_TIMEOVER, ChessManager.GetGameConditions());
		// A game_outcome of 1 is the value the code gives to black losing on time.
		Assert.Equal(1, Chess().game_outcome);
		h.Quit();
	}

	[Fact]
	public void TimeControlSlidersStopAtTheirOptions()
	{
		MenuTimeControl m = new GameObject("time").AddComponent<MenuTimeControl>();
		// Maps slider positions to minute options. For example, 0.1 gives 1 and 0.5 gives 15 for
		// the game limit, and 0.125 gives 1 for the move limit.
		Assert.Equal(new[] { 0, 1, 15, 90 }, new[] { 0f, 0.1f, 0.5f, 1f }.Select(m.GetTimeLimitOption));
		Assert.Equal(new[] { 0, 1, 2, 30 }, new[] { 0f, 0.125f, 0.3f, 1f }.Select(m.GetTimeMovemaxOption));
		// Each option converts to a position and back to the same value.
		foreach (int v in new[] { 0, 1, 3, 5, 10, 15, 20, 30, 45, 60, 90 }) Assert.Equal(v, m.GetTimeLimitOption(m.SetTimeLimitOption(v)));
		foreach (int v in new[] { 0, 1, 2, 3, 5, 10, 15, 20, 30 }) Assert.Equal(v, m.GetTimeMovemaxOption(m.SetTimeMovemaxOption(v)));
		// A value that is not one of the options, such as 7, still gets a position, 0.3 to three
		// decimal places.
		Assert.Equal(0.3f, m.SetTimeLimitOption(7), 3);
		// A negative value is held at position 0.
		Assert.Equal(0f, m.SetTimeMovemaxOption(-1));
	}
}
