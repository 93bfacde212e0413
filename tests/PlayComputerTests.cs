using System;
using System.IO;
using Xunit;

[Collection("Program")]
public class PlayComputerTests
{
	// A fresh program whose data folder has the language chosen and, given a FEN, a saved one-player game of it
	// (level 3), which the main menu's one-player button resumes.
	static HostProgram Start(string fen)
	{
		string data = Path.Combine(Path.GetTempPath(), "chess_play_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "s\tuser_consent_acceptance\t1\ni\tlang_selected\t0\ni\tloc_request_tried\t1\n" + (fen == null ? "" :
			"s\tsavegame_mode\tOneP\ns\tsavegame_fen\t" + fen + "\ni\tsavegame_side\t1\ns\tsavegame_pCap_w\t00000\ns\tsavegame_pCap_b\t00000\ni\tsavegame_defauilt_ai_level\t3\n"));
		HostProgram h = HostProgram.Start(data);
		h.Run("call MenuManager OnButton_1P");
		return h;
	}

	// The piece ChessManager holds on a square: white upper case, black lower case, '.' for none.
	static string At(string sq)
	{
		ChessManager.Piece p = ((ChessManager)Commands.Find("ChessManager")).board[sq[0] - 'a' + 8 * (sq[1] - '1')];
		return p == null ? "." : p.side == 1 ? p.type : p.type.ToLower();
	}

	[Theory]
	[InlineData("0", "AI level 0")]
	[InlineData("0.67", "AI level 6")]
	public void MenuToGameTheComputerAnswersEachMove(string slider, string level)
	{
		HostProgram h = Start(null);
		foreach (string c in new[] { "set MenuGame.opt_color[1] 1", "call MenuManager OnButton_Next", "set MenuAI.opt_ai_default " + slider, "call MenuManager OnButton_Next", "tap e2", "tap e4" })
			h.Run(c);
		string screen = h.Run("show"), fen = ChessManager.fen;
		Assert.Contains(level, screen);
		Assert.Contains("4 . . . . P . . .", screen);
		Assert.Contains("element_MoveMax_0/lbl_MoveMax_0", screen);
		Assert.Matches(" w KQkq \\S+ \\d+ 2$", fen);
		foreach (string c in new[] { "tap a8", "tap a6", "tap d2", "tap d5" })
			h.Run(c);
		Assert.Equal(fen, ChessManager.fen);
		h.Run("tap d2");
		h.Run("tap d4");
		Assert.Contains(" w ", ChessManager.fen);
		Assert.Equal("P", At("d4"));
		h.Quit();
	}

	// From a saved position: a pinned piece's move and the king's step into check refused, castling, en passant,
	// promotion through its panel, mate and stalemate found with the game-over screen's result, a mate taken back
	// during the game-over fade, and the fifty-move draw at the hundredth ply.
	[Theory]
	[InlineData("3rk3/4r3/8/8/8/8/4B3/4K3 w - - 0 1", "tap e2;tap d3;tap e1;tap d1", "e2B e1K d1.", "element_MoveMax_0")]
	[InlineData("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1", "tap e1;tap g1", "g1K f1R e1. h1.", "")]
	[InlineData("4k3/8/8/3pP3/8/8/8/4K3 w - d6 0 2", "tap e5;tap d6", "d6P d5. e5.", "")]
	[InlineData("4k3/1P6/8/8/8/8/8/4K3 w - - 0 1", "tap b7;tap b8;show;call PlayMenuManager OnButtonPromN", "b8N b7.", "panel_Promotion/btn_N")]
	[InlineData("6k1/5ppp/8/8/8/8/8/R5K1 w - - 0 1", "tap a1;tap a8;wait 3", "a8R", "info_Wins_0/<you_win>: You win!|info2_Checkmated_1/<checkmate>")]
	[InlineData("7k/8/8/6Q1/8/8/8/K7 w - - 0 1", "tap g5;tap g6;wait 3", "g6Q h8k", "info_Draw_0/<draw>: Draw|info2_DrawByStalemate_1/<stalemate>")]
	[InlineData("6k1/5ppp/8/8/8/8/8/R5K1 w - - 0 1", "tap a1;tap a8;call PlayMenuManager OnButtonMoveUndo;wait 3", "a1R a8.", "panel_game/btn_pause|camera: cam_3D")]
	[InlineData("4k3/8/8/8/8/8/8/R3K3 w - - 98 60", "tap a1;tap a2;wait 3", "a2R e8.", "info2_DrawBy50")]
	public void RulesOfChessManager(string fen, string commands, string squares, string shown)
	{
		HostProgram h = Start(fen);
		string screen = "";
		foreach (string c in commands.Split(';'))
			screen += h.Run(c);
		foreach (string s in squares.Split(' '))
			Assert.Equal(s.Substring(2), At(s.Substring(0, 2)));
		screen += h.Run("show");
		foreach (string s in shown.Split('|'))
			Assert.Contains(s, screen);
		h.Quit();
	}
}
