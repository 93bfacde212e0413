/*
 * Runs a chess game on a 64-entry board where square 0 is a1, 7 is h1 and 56 is a8, and sends
 * every move through MakeBoardMove, whether it comes from the local player, the engine, an online
 * opponent or a PGN list. Each move writes a record of the position before it into moverec,
 * updates the board and FEN, recomputes every piece's move codes and starts the board animation.
 * OnVisualCompleted then checks for mate, draws and repetition and hands the turn on. Move codes
 * are 0 for none, 1 for a quiet move, 2 for a capture, 3 for a move that leaves the own king
 * attacked and 4 for castling; only 1, 2 and 4 are playable. Undo and redo walk the same record
 * array one entry at a time, and saving or loading keeps the FEN, timers and captured counts in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChessManager : MonoBehaviour
{
	public PlayerTimeManager playerTimeManager;
	public PlayMenuManager playMenuManager;
	public DragMouseOrbit dragMouseOrbit;
	public c0_converted engineCore;
	public int pgn_game;
	public ChessUtils chessUtils;
	public ValilManager vaililManager;
	public BoardVisual boardVisual;
	/// <summary>
	/// Current position in FEN, rebuilt by Board_to_Fen after every applied move and replaced from
	/// a record on undo; being static, it is shared across instances.
	/// </summary>
	public static string fen;
	/// <summary>
	/// Indexed by square number, rank by rank from a1; null entries are empty squares. Fen_to_Board
	/// allocates a new array each time rather than clearing the old one.
	/// </summary>
	public Piece [] board;

	/// <summary>
	/// OK means the game is still running. The W_ and B_ prefixes name the side that is checkmated,
	/// stalemated or out of time, which GameOutcome turns into a loss for that side or a draw.
	/// </summary>
	public enum GameCondition
	{
		OK,
		FIFTYMOVES, 
		THREEFOLD,
		PLAYER_RESIGNED,
		PLAYER_DISCONNECTED,
		OPPONENT_RESIGNED,
		OPPONENT_DISCONNECTED,
		DRAW_AGREEMENT,
		STALEMATE_W,
		STALEMATE_B,
		W_CHECKMATE,
		B_CHECKMATE,
		W_TIMEOVER,
		B_TIMEOVER,
		INSUFFICIENT
	}

	public bool terminate_user_interaction;
	public bool game_paused;
	/// <summary>
	/// Set by MoveUndo in one-player mode so that, when the undo animation finishes,
	/// OnVisualCompleted takes back a second ply as well.
	/// </summary>
	bool undo_move_pending;
	/// <summary>
	/// Set by MoveRedo in one-player mode so that OnVisualCompleted replays a second ply after the
	/// first animation.
	/// </summary>
	bool redo_move_pending;
	/// <summary>
	/// True only between MoveRedo and the MakeBoardMove it triggers, telling MakeBoardMove to reuse
	/// the existing record instead of discarding the redo list.
	/// </summary>
	bool moverec_redo_move;
	/// <summary>
	/// How many records beyond moverec_index can still be replayed: undo adds one, a redone move
	/// takes one away, and a fresh move sets it to 0.
	/// </summary>
	public int moverec_redo_available;
	/// <summary>
	/// Next free slot in moverec and also the count of applied moves; record moverec_index-1 holds
	/// the position before the latest move.
	/// </summary>
	public int moverec_index;
	/// <summary>
	/// Latest move in coordinate form, such as e7e8Q, which Turn sends to an online opponent.
	/// </summary>
	string last_move;
	/// <summary>
	/// Ply counter raised in BoardConditionsUpdate; engine requests and online moves carry it so
	/// that replies can be matched to the position they were made for.
	/// </summary>
	public int move_num;
	public bool castling_white_kingside;
	public bool castling_white_queenside;
	public bool castling_black_kingside;
	public bool castling_black_queenside;
	/// <summary>
	/// Plies since the last pawn move or capture, as in the FEN halfmove field; 100 ends the game
	/// as a fifty-move draw.
	/// </summary>
	public int halfmove;
	public int fullmove;
	bool threefold;
	/// <summary>
	/// FEN of a position seen for the second time, set by ThreefoldCheck and sent along with engine
	/// and online requests.
	/// </summary>
	public string threefold_candidate;
	bool visual_move_pending;
	int castling_move2_sqFrom;
	int castling_move2_sqTo;
	/// <summary>
	/// Set by KingsCondition when any piece holds capture code 2 on that king's square.
	/// </summary>
	public bool wKing_check;
	public bool bKing_check;
	/// <summary>
	/// True when at least one piece of that side has a move coded 1, 2 or 4; after the king-safety
	/// pass these become the mate and stalemate tests.
	/// </summary>
	public bool w_has_moves;
	public bool b_has_moves;

	/// <summary>
	/// Captured-piece counters with slot 0 for pieces of side -1 and slot 1 for pieces of side 1,
	/// because CapturedPiecesUpdate maps side -1 to index 0.
	/// </summary>
	public int[] pCaptured_Pawn;
	public int[] pCaptured_Knight;
	public int[] pCaptured_Bishop;
	public int[] pCaptured_Rook;
	public int[] pCaptured_Queen;

	public UILabel b_level;
	public UILabel w_level;
	public UILabel b_wins;
	public UILabel w_wins;
	public UILabel draws;
	int b_wins_value;
	int w_wins_value;
	int draws_value;

	bool pgn_autoplay;

	public bool skip_test;

	public GameObject pgn_undo_btn;

	/// <summary>
	/// Move history with 500 entries, which Start fills with empty records; PgnReplayInit replaces
	/// it with an array sized to the loaded move list.
	/// </summary>
	BoardMove [] moverec = new BoardMove[500];
	/// <summary>
	/// Ply number of the outstanding engine request; OnEngineOnlineAnswer drops replies carrying
	/// any other number, and MakeBoardMove sets it back to -1.
	/// </summary>
	int move_num_awaiting = -1;

	/// <summary>
	/// A board piece: type is an uppercase letter P, N, B, R, Q or K, side is 1 or -1, and moves
	/// holds one code per target square, refreshed by GetPieceMoves.
	/// </summary>
	public class Piece {
		public string type = string.Empty;
		public int side = 1;
		public int[] moves;
		public bool rotation_flip;
		public bool rotation_random;
	}

	/// <summary>
	/// Snapshot taken by RecordPGN just before a move is applied: the FEN, castling rights, clocks,
	/// en passant square and side to move of the old position, plus the squares, capture and
	/// promotion needed to reverse the move. MoveUndo restores the position from it and MoveRedo
	/// replays its pgn_record.
	/// </summary>
	class BoardMove
	{
		public int active_side;
		/// <summary>
		/// 1 for a king-side castle, -1 for queen-side, 0 for any other move.
		/// </summary>
		public int castling_type;
		public int enpassant_square;
		public string pgn_record;
		public string fen_record;
		public string piece_captured_type;
		/// <summary>
		/// Square of the pawn removed by an en passant capture, or -1.
		/// </summary>
		public int enpassant_capture_host;
		public string pawn_promotion;
		public bool castling_white_queenside;
		public bool castling_white_kingside;
		public bool castling_black_queenside;
		public bool castling_black_kingside;
		/// <summary>
		/// The second piece's squares, used only for the rook when castling; -1 otherwise.
		/// </summary>
		public int sq_from1 = -1;
		public int sq_to1 = -1;
		public int sq_from2 = -1;
		public int sq_to2 = -1;
		public int fullmove;
		public int halfmove;
		/// <summary>
		/// The local player's side when the move was made, restored on undo and compared by the
		/// repetition checks.
		/// </summary>
		public int playerSide;
		public float player1_time;
		public float player2_time;
		/// <summary>
		/// Placement field of fen_record, the text before its first space, used for repetition
		/// matching.
		/// </summary>
		public string fen_pieces;
	}

	bool redo_other_side;

	/// <summary>
	/// Side to move: 1 for white, -1 for black.
	/// </summary>
	public int active_side = 1;
	/// <summary>
	/// Square a pawn skipped with its double step, or -1; a pawn may capture onto it only on the
	/// next ply.
	/// </summary>
	public int enpassant_square = -1;
	/// <summary>
	/// Found by KingsCondition; -1 until the first scan.
	/// </summary>
	public int wKing_sq = -1;
	public int bKing_sq = -1;

	int shredder_level = 1400;
	int valil_level = 5;
	bool turn_pending;

	/// <summary>
	/// Static, so the value outlives any single instance; Start and NewGame set it back to OK.
	/// </summary>
	static GameCondition game_condition;
	bool gameover;
	/// <summary>
	/// 1 when the local player won, -1 when they lost, 0 for a draw, as set by GameOutcome.
	/// </summary>
	public int game_outcome;

	const string fen_initial = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";

	/// <summary>
	/// True when Start resumed a saved game.
	/// </summary>
	public static bool isGameContinued;
	
	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		game_condition = GameCondition.OK;

		// In online play the network layer receives this manager before the game begins.
		if (NetConnector.instance != null)
		{
			NetConnector.instance.InitGameStart(this);
		}

		// A resumed game takes its time limit, increment and move cap from the save, falling back
		// to the current move cap if none was stored.
		if (SessionManager.GetGameMode() == SessionManager.GameMode.Loaded)
		{
			isGameContinued = true;
			SessionManager.opt_time_limit = PlayerPrefs.GetInt("savegame_opt_time_limit");
			SessionManager.opt_time_move_incr = PlayerPrefs.GetInt("savegame_opt_time_move_incr");
			SessionManager.SetTimer(SessionManager.opt_time_limit, PlayerPrefs.GetInt("savegame_opt_time_movemax", SessionManager.GetTimeMoveMax()), SessionManager.opt_time_move_incr);
		} else
		{
			isGameContinued = false;
		}

		SessionManager.instance.OnGameStart();

		playerTimeManager.OnGameStart();

		// Fresh counters on every start; LoadGame fills them again for a resumed game.
		pCaptured_Pawn = new int[2];
		pCaptured_Knight = new int[2];
		pCaptured_Bishop = new int[2];
		pCaptured_Rook = new int[2];
		pCaptured_Queen = new int[2];

		// Every record is created up front because RecordPGN and MoveUndo write into and read
		// existing entries rather than creating them.
		for (int i = 0; i < moverec.Length; i++) {
			moverec[i] = new BoardMove();
		}

		// Three ways in: a PGN replay, a new game from the start position, or a saved game.
		if (SessionManager.GetGameMode() == SessionManager.GameMode.PGNPLAYER)
		{
			PgnReplayInit();
		}else
			if (SessionManager.GetGameMode() != SessionManager.GameMode.Loaded)
			{
				vaililManager.InitEngineDifficulty(SessionManager.defauilt_ai_level);
				fen = fen_initial;
				threefold_candidate = string.Empty;
				// Move codes are computed twice; the second pass, with king safety, overwrites the
				// first and also sets the check flags.
				Fen_to_Board(fen);
				GetPieceMoves(false);
				GetPieceMoves(true);
				boardVisual.Init();
				playMenuManager.InfoPlayerStatsSet();
				dragMouseOrbit.SwitchCamSide(SessionManager.GetSide(), false, true);
				dragMouseOrbit.CameraIntro();
				// When the human plays black against the engine, the engine's first move waits in
				// turn_pending until the camera intro ends, because Update returns early during
				// the intro.
				if (SessionManager.GetGameMode() == SessionManager.GameMode.OneP && SessionManager.GetSide() == -1) {
					turn_pending = true;
				}
			}else{
				LoadGame();
			}

		playMenuManager.Init();
		playMenuManager.UpdateUI();
		playMenuManager.UpdateTurnInfo();
	}

	public bool GetGameOver(){
		return gameover;
	}

	public void SetGameOver(bool val){
		Debug.LogError("SetGameOver: " + val);
		gameover = val;
	}

	/// <summary>
	/// Builds a replay by showing the start position, filling a history array sized to the loaded
	/// list with move text only, and handing off to PGN_Replay_Start. moverec_index is set to the
	/// list length first so that PGN_Replay_Start makes every move redoable, then set back to 0 so
	/// replay starts before the first move.
	/// </summary>
	void PgnReplayInit()
	{
		pgn_undo_btn.SetActive(false);
		SessionManager.p2_player_name = ReplayManager.pgnReplay_loaded.p2_name;
		SessionManager.opponent_loc = ReplayManager.pgnReplay_loaded.p2_loc;
		SessionManager.SetSide(ReplayManager.pgnReplay_loaded.player_side);
		fen = fen_initial;
		threefold_candidate = string.Empty;
		Fen_to_Board(fen);
		GetPieceMoves(false);
		GetPieceMoves(true);
		boardVisual.Init();
		playMenuManager.InfoPlayerStatsSet();
		dragMouseOrbit.SwitchCamSide(SessionManager.GetSide(), false, true);
		dragMouseOrbit.CameraIntro();
		playMenuManager.PgnUIMode();

		// These records have no fen_record, which MakeBoardMove detects so that it records each
		// one in full when it is replayed.
		moverec = new BoardMove[ReplayManager.pgnReplay_loaded.pgn_moves.Count];

		int index = 0;

		foreach (string s in ReplayManager.pgnReplay_loaded.pgn_moves)
		{
			Debug.Log(s);
			moverec[index] = new BoardMove();
			moverec[index].pgn_record = s;
			index += 1;
		}

		moverec_index = index;
		PGN_Replay_Start();
		moverec_index = 0;
	}

	/// <summary>
	/// Collects move texts up to the current index and stops at the first empty one, so moves
	/// undone beyond the index are left out.
	/// </summary>
	public string[] GetPGNRecord()
	{
		List<string> pgn_record = new List<string>();
		
		for (int i = 0; i < moverec_index; i++)
		{
			if (string.IsNullOrEmpty(moverec[i].pgn_record)) {
				break;
			} else {
				pgn_record.Add(moverec[i].pgn_record);
			}
		}

		return pgn_record.ToArray();
	}

	/// <summary>
	/// True when no camera or piece animation and no promotion choice is in progress; Update uses
	/// it to pace autoplay.
	/// </summary>
	public bool GetVisualsState()
	{
		return !dragMouseOrbit.animation_active && !boardVisual.piece_movement && !boardVisual.piece_animation_pending && !boardVisual.pending_promotion;
	}

	public static GameCondition GetGameConditions()
	{
		return game_condition;
	}
	
	/// <summary>
	/// Once gameover is set the first condition sticks; only paths that clear gameover first, such
	/// as NewGame and MoveUndo, can set it back to OK.
	/// </summary>
	public void SetGameConditions(GameCondition cond)
	{
		if (gameover) return;

		game_condition = cond;
	}

	float activity_touch_passed;

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.F1))
		{
			Debug.Log(fen);
		}

		// Nothing below runs during the camera intro, which also holds back a pending engine turn.
		if (dragMouseOrbit.camera_intro)
		{
			return;
		}

		if (turn_pending)
		{
			turn_pending	= false;
			Turn();
		}

		// Counts seconds without touch or mouse button; any input sets it back to zero.
		if (Input.touchCount == 0 && !Input.GetMouseButton(0))
		{
			activity_touch_passed += Time.deltaTime;
		}else
		{
			activity_touch_passed = 0.0f;
		}

		// Power saving turns on after more than 2 seconds idle while nothing animates, the game is
		// not paused and it is not over.
		if ( !dragMouseOrbit.animation_active &&
			 !boardVisual.piece_movement &&
			 !boardVisual.piece_animation_pending &&
			 !game_paused && activity_touch_passed > 2.0f &&
			 !gameover)
		{
			SessionManager.SetGamePowersaving(true);
		} else
		{
			SessionManager.SetGamePowersaving(false);
		}

		// Autoplay redoes at most one move per frame and only while visuals are idle, so each
		// replayed move waits for the previous animation to finish.
		if (GetVisualsState()								&&
			SessionManager.GetGameMode() == SessionManager.GameMode.PGN_replay	&&
			pgn_autoplay						&&
			moverec_redo_available > 0)
		{
			MoveRedo();
		}
	}

	/// <summary>
	/// Restores a game written by SaveGame: mode and side, opponent name, FEN, engine settings,
	/// both clocks and captured counts, then rebuilds the board and visuals. Start calls it once
	/// the mode has been found to be Loaded.
	/// </summary>
	void LoadGame()
	{
		if (PlayerPrefs.GetString("savegame_mode") == "OneP") {
			SessionManager.SetSide(PlayerPrefs.GetInt("savegame_side"));
			SessionManager.SetGameMode(SessionManager.GameMode.OneP);
		} else{
			// Two players' saved side is the side to move: the camera looks from it and no turn is handed on.
			SessionManager.SetSide(PlayerPrefs.GetInt("savegame_side", 1));
			SessionManager.SetGameMode(SessionManager.GameMode.TwoP);
		}

		SessionManager.p2_player_name = PlayerPrefs.GetString("savegame_p2name");

		// The mode marker is cleared once read, so the save is not resumed again until SaveGame
		// writes it.
		PlayerPrefs.SetString("savegame_mode", string.Empty);

		// Kept in fen_loaded so that a later PGN replay starts from this position instead of the
		// initial one.
		fen_loaded = PlayerPrefs.GetString("savegame_fen");
		fen = fen_loaded;

		SessionManager.defauilt_ai_level = PlayerPrefs.GetInt("savegame_defauilt_ai_level");
		SessionManager.ai_elo = PlayerPrefs.GetInt("savegame_ai_elo");
		SessionManager.use_ai_online = PlayerPrefs.GetString("savegame_use_ai_online") == "True";

		playerTimeManager.OverridePlayersTime(PlayerPrefs.GetFloat("savegame_timer_player_0"), PlayerPrefs.GetFloat("savegame_timer_player_1"), false, true);

		Fen_to_Board(fen);
		GetPieceMoves(false);
		GetPieceMoves(true);

		boardVisual.Init();

		vaililManager.InitEngineDifficulty(SessionManager.defauilt_ai_level);

		// Five digits in the order pawn, bishop, knight, queen, rook, matching SaveGame; for
		// example 21000 gives 2 pawns and 1 bishop. A digit that does not parse yields 0.
		string pCap_text = PlayerPrefs.GetString("savegame_pCap_w");

		int outint = 0;
		int.TryParse(pCap_text.Substring(0,1), out outint);
		pCaptured_Pawn[0] = outint;
		int.TryParse(pCap_text.Substring(1,1), out outint);
		pCaptured_Bishop[0] = outint;
		int.TryParse(pCap_text.Substring(2,1), out outint);
		pCaptured_Knight[0] = outint;
		int.TryParse(pCap_text.Substring(3,1), out outint);
		pCaptured_Queen[0] = outint;
		int.TryParse(pCap_text.Substring(4,1), out outint);
		pCaptured_Rook[0] = outint;

		pCap_text = PlayerPrefs.GetString("savegame_pCap_b");
		int.TryParse(pCap_text.Substring(0,1), out outint);
		pCaptured_Pawn[1] = outint;
		int.TryParse(pCap_text.Substring(1,1), out outint);
		pCaptured_Bishop[1] = outint;
		int.TryParse(pCap_text.Substring(2,1), out outint);
		pCaptured_Knight[1] = outint;
		int.TryParse(pCap_text.Substring(3,1), out outint);
		pCaptured_Queen[1] = outint;
		int.TryParse(pCap_text.Substring(4,1), out outint);
		pCaptured_Rook[1] = outint;

		boardVisual.SetCapturedPieces(PlayerPrefs.GetString("savegame_pCap_board"));

		playMenuManager.InfoPlayerStatsSet();
		dragMouseOrbit.SwitchCamSide(SessionManager.GetSide(), false, true);
		dragMouseOrbit.CameraIntro();

		// In one-player mode this hands the move to the engine when the engine's side is to move.
		if (SessionManager.GetSide() != active_side) {
			Turn();
		}

		playMenuManager.UpdateTurnInfo();
	}

	/// <summary>
	/// Writes everything LoadGame reads back, including the mode marker that makes the next Start
	/// resume the game, then flushes PlayerPrefs.
	/// </summary>
	public void SaveGame()
	{
		PlayerPrefs.SetString("savegame_fen", fen);
		PlayerPrefs.SetInt("savegame_side", SessionManager.GetSide());
		PlayerPrefs.SetString("savegame_p2name", SessionManager.p2_player_name);

		PlayerPrefs.SetInt("savegame_defauilt_ai_level", SessionManager.defauilt_ai_level);
		PlayerPrefs.SetInt("savegame_ai_elo", SessionManager.ai_elo);
		
		PlayerPrefs.SetFloat("savegame_timer_player_0", playerTimeManager.GetPlayerTime(0));
		PlayerPrefs.SetFloat("savegame_timer_player_1", playerTimeManager.GetPlayerTime(1));
		
		PlayerPrefs.SetInt("savegame_opt_time_limit", SessionManager.opt_time_limit);
		PlayerPrefs.SetInt("savegame_opt_time_move_incr", SessionManager.opt_time_move_incr);
		PlayerPrefs.SetInt("savegame_opt_time_movemax", SessionManager.GetTimeMoveMax());

		PlayerPrefs.SetString("savegame_use_ai_online", SessionManager.use_ai_online.ToString());

		// One digit per count in the pawn, bishop, knight, queen, rook order that LoadGame
		// expects.
		string pCap_w = pCaptured_Pawn[0].ToString() + pCaptured_Bishop[0].ToString() + pCaptured_Knight[0].ToString() + pCaptured_Queen[0].ToString() + pCaptured_Rook[0].ToString();
		string pCap_b = pCaptured_Pawn[1].ToString() + pCaptured_Bishop[1].ToString() + pCaptured_Knight[1].ToString() + pCaptured_Queen[1].ToString() + pCaptured_Rook[1].ToString();

		PlayerPrefs.SetString("savegame_pCap_w", pCap_w);
		PlayerPrefs.SetString("savegame_pCap_b", pCap_b);

		string pCap_board = boardVisual.GetCapturedPieces();

		PlayerPrefs.SetString("savegame_pCap_board", pCap_board);

		if (SessionManager.GetGameMode() == SessionManager.GameMode.TwoP) {
			PlayerPrefs.SetString("savegame_mode", "TwoP");
		} else {
			PlayerPrefs.SetString("savegame_mode", "OneP");
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Resets the board to _fen and the history index to 0 without clearing the records themselves;
	/// PGN_Replay_Start and the viewer's end of list both use it. For any position other than the
	/// initial one, captured counts come from the saved game.
	/// </summary>
	void NewGame(string _fen)
	{
			Debug.Log("NewGame");

		game_condition = GameCondition.OK;
		SessionManager.instance.OnGameStart();
		
		pCaptured_Pawn = new int[2];
		pCaptured_Knight = new int[2];
		pCaptured_Bishop = new int[2];
		pCaptured_Rook = new int[2];
		pCaptured_Queen = new int[2];
		
		active_side = 1;
		enpassant_square = -1;

		// Cleared here, so a later PGN_Replay_Start starts from the initial position.
		fen_loaded = string.Empty;

		fen = _fen;
		Fen_to_Board(fen);
		GetPieceMoves(false);
		GetPieceMoves(true);
		
		boardVisual.ClearVisualSelectors();
		boardVisual.PiecesFromBoard();

		if (_fen == fen_initial)
		{
			boardVisual.SetCapturedPieces(string.Empty);
		}else
		{
			string pCap_text = PlayerPrefs.GetString("savegame_pCap_w");

			int outint = 0;
			int.TryParse(pCap_text.Substring(0,1), out outint);
			pCaptured_Pawn[0] = outint;
			int.TryParse(pCap_text.Substring(1,1), out outint);
			pCaptured_Bishop[0] = outint;
			int.TryParse(pCap_text.Substring(2,1), out outint);
			pCaptured_Knight[0] = outint;
			int.TryParse(pCap_text.Substring(3,1), out outint);
			pCaptured_Queen[0] = outint;
			int.TryParse(pCap_text.Substring(4,1), out outint);
			pCaptured_Rook[0] = outint;
			
			pCap_text = PlayerPrefs.GetString("savegame_pCap_b");
			int.TryParse(pCap_text.Substring(0,1), out outint);
			pCaptured_Pawn[1] = outint;
			int.TryParse(pCap_text.Substring(1,1), out outint);
			pCaptured_Bishop[1] = outint;
			int.TryParse(pCap_text.Substring(2,1), out outint);
			pCaptured_Knight[1] = outint;
			int.TryParse(pCap_text.Substring(3,1), out outint);
			pCaptured_Queen[1] = outint;
			int.TryParse(pCap_text.Substring(4,1), out outint);
			pCaptured_Rook[1] = outint;
			
			boardVisual.SetCapturedPieces(PlayerPrefs.GetString("savegame_pCap_board"));
		}

		// The index returns to 0 but moverec_redo_available is left alone, so the redo count set
		// by PGN_Replay_Start survives.
		moverec_index = 0;
		pgn_game += 1;
		move_num = 0;
		gameover = false;
		
		SetGameConditions(GameCondition.OK);
		playMenuManager.InfoPlayerStatsSet();
		dragMouseOrbit.SwitchCamSide(SessionManager.GetSide(), false, true);
		boardVisual.MoveMarker(0);
		
		// As in LoadGame, the engine moves first when the player's side is not to move.
		if (SessionManager.GetSide() != active_side) {
			Turn();
		}

		playMenuManager.UpdateTurnInfo();
	}

	/// <summary>
	/// Applies one move from square to square, whatever its source, after the caller has checked it
	/// with CheckLegalMove: it records the move, updates clocks, castling rights, board and
	/// captured counts, then starts the animation. RecordPGN runs first so that the record keeps
	/// the position before the move. BoardPiecesUpdate flips active_side before
	/// CapturedPiecesUpdate, so the counter charged is the one of the side that lost the piece.
	/// </summary>
	public void MakeBoardMove(int _square_piece, int _square_target, string promoted)
	{
		if (board[_square_piece].type == "P")
		{
			// A pawn reaching rank 8 (56..63) or rank 1 (0..7) promotes to a queen unless Q, R, N
			// or B is given; any other move promotes nothing, whatever letter comes with it.
			if ((active_side == 1 && _square_target > 55) ||
				(active_side == -1 && _square_target < 8))
			{
				if (promoted != "Q" && promoted != "R" && promoted != "N" && promoted != "B")
				{
					promoted = "Q";
				}
			}
			else promoted = string.Empty;
		}
		else promoted = string.Empty;


		// Any engine reply still awaited now refers to an old position.
		move_num_awaiting = -1;

		// Coordinate notation; for example 6 to 21 gives g1f3.
		last_move = Num_to_Index(_square_piece) + Num_to_Index(_square_target) + promoted;

		// Code 2 for any capture including en passant, 4 for castling; it decides the halfmove
		// reset and the rook move below.
		int move_type = board[_square_piece].moves[_square_target];
		string piece_captured = string.Empty;
		if (board[_square_target] != null)
		{
			piece_captured = board[_square_target].type;
		}
		int enpassant_capture_host = -1;

		// En passant lands on an empty square, so the captured pawn stands on the host square
		// behind it; after e2-e4 the square is 20 (e3) and the host is 28 (e4).
		if (_square_target == enpassant_square && board[_square_piece].type == "P")
		{
			enpassant_capture_host = EnpassantGetHost(enpassant_square);
			piece_captured = "P";
		}

		// During redo the record already exists, so the code only advances the index instead of
		// rewriting it; a replay from the saved list holds only the move text, so its record is
		// written then. A fresh move discards every redoable move after it.
		if (!moverec_redo_move)
		{
			RecordPGN(_square_piece, _square_target, move_type, board[_square_piece].type, piece_captured, enpassant_capture_host, promoted);
			moverec_redo_available = 0;
		}else
		{
			if (moverec[moverec_index].fen_record == null)
				RecordPGN(_square_piece, _square_target, move_type, board[_square_piece].type, piece_captured, enpassant_capture_host, promoted);
			else
				moverec_index += 1;
			moverec_redo_available -= 1;
		}

		BoardConditionsUpdate(_square_piece, _square_target, move_type, board[_square_piece].type);
		BoardPiecesUpdate(_square_piece, _square_target, move_type, enpassant_capture_host, promoted);
		CapturedPiecesUpdate(piece_captured, active_side, false);

		int _rook_sq_from = -1;
		int _rook_sq_to = -1;
		// Rook squares for the animation, matching what BoardPiecesUpdate does on the board:
		// target 6 moves 7 to 5, 2 moves 0 to 3, 62 moves 63 to 61, 58 moves 56 to 59.
		if (move_type == 4)
		{
			if (_square_target == 6)
			{
				_rook_sq_from = 7;
				_rook_sq_to = 5;
			}
			if (_square_target == 2)
			{
				_rook_sq_from = 0;
				_rook_sq_to = 3;
			}
			if (_square_target == 62)
			{
				_rook_sq_from = 63;
				_rook_sq_to = 61;
			}
			if (_square_target == 58)
			{
				_rook_sq_from = 56;
				_rook_sq_to = 59;
			}
		}
	
		// Game-over checks and the hand-over of the turn are left to OnVisualCompleted, not done
		// here.
		boardVisual.PieceMovementInit(false, _square_piece, _square_target, _rook_sq_from, _rook_sq_to, string.Empty, enpassant_capture_host, promoted, active_side);

		// Cleared so the next move counts as fresh unless MoveRedo sets it again.
		moverec_redo_move = false;

	}

	/// <summary>
	/// Adds one to the counter for the captured type, or removes one with uncapture; side -1 maps
	/// to slot 0 and side 1 to slot 1. An empty or king type changes nothing.
	/// </summary>
	void CapturedPiecesUpdate(string _capturedPieceType, int _side, bool uncapture)
	{
		if (_side < 0) _side = 0;

		int delta = 1;
		if (uncapture) delta = -1;

		if (_capturedPieceType != null)
		{
			switch (_capturedPieceType)
			{
			case "P":
				pCaptured_Pawn[_side] += delta;
				break;
			case "N":
				pCaptured_Knight[_side] += delta;
				break;
			case "B":
				pCaptured_Bishop[_side] += delta;
				break;
			case "R":
				pCaptured_Rook[_side] += delta;
				break;
			case "Q":
				pCaptured_Queen[_side] += delta;
				break;
			}
		}
	}

	/// <summary>
	/// Runs after each move animation outside replay: decides mate, stalemate, fifty moves,
	/// repetition or bare kings from the flags GetPieceMoves left, then ends the game or passes the
	/// turn. When a condition is already set it returns at once, so a finished game is not checked
	/// again.
	/// </summary>
	void GameConditionsUpdate()
	{
		Debug.Log("GameConditionsUpdate " + game_condition);
		if (game_condition != GameCondition.OK)
		{
			return;
		}
		

		bool threefold;
		// Online opponents that report a version below 5 get the old repetition count, and below 3
		// neither repetition nor bare-kings draws apply.
		if (SessionManager.GetGameMode() == SessionManager.GameMode.Online && SessionManager.opponent_gamever < 5)
		{
			threefold = ThreefoldCheck_old(fen);
		}else
		{
			threefold = ThreefoldCheck(fen);
		}

		bool insufficient = InsufficientCheck(fen);

		if (SessionManager.GetGameMode() == SessionManager.GameMode.Online && SessionManager.opponent_gamever < 3)
		{
			threefold = false;
			insufficient = false;
		}

		// Checks are applied in sequence and each later match overwrites the earlier one. If
		// several hold, insufficient material wins, then threefold, then fifty moves (100 plies).
		if (!w_has_moves || !b_has_moves || halfmove >= 100 || threefold || insufficient)
		{
			// Only the side to move can be mated or stalemated; for example black to move with no
			// playable move and bKing_check set gives B_CHECKMATE.
			bool _active_side_white = (active_side == 1);
			
			if (!w_has_moves && _active_side_white) {
				if (wKing_check) {
					SetGameConditions(GameCondition.W_CHECKMATE);
				} else {
					SetGameConditions(GameCondition.STALEMATE_W);
				}
			}
			
			if (!b_has_moves && !_active_side_white) {
				if (bKing_check) {
					SetGameConditions(GameCondition.B_CHECKMATE);
				} else {
					SetGameConditions(GameCondition.STALEMATE_B);
				}
			}

			if (halfmove >= 100) {
				SetGameConditions(GameCondition.FIFTYMOVES);
			}

			if (threefold) {
				SetGameConditions(GameCondition.THREEFOLD);
			}

			if (insufficient) {
				SetGameConditions(GameCondition.INSUFFICIENT);
			}
		}

		boardVisual.KingCheckFx();

		if (game_condition != GameCondition.OK)
		{
			Debug.Log(game_condition + "!!!!");
			gameover = true;
			
			// In two-player mode the local side goes back to white when the game ends.
			if (SessionManager.GetGameMode() == SessionManager.GameMode.TwoP) {
				SessionManager.SetSide(1);
			}

			// Online, the final move still goes to the opponent through Turn.
			if (SessionManager.GetGameMode() == SessionManager.GameMode.Online) {
				Turn();
			}

			playMenuManager.OnGameOver(false);
		} else
		{
			Turn ();
		}

		Debug.Log(fen);
	
	}

	/// <summary>
	/// Scores the result from white's view, 1 for a white win, -1 for a black win and 0 for a draw,
	/// resolving resignations and disconnects by the local side. The final negation turns that into
	/// the local player's view; for example the local player on black resigning gives 1 for white,
	/// negated to -1.
	/// </summary>
	public void GameOutcome()
	{
		game_outcome = 0;
		switch (game_condition)
		{
		case GameCondition.FIFTYMOVES:
			game_outcome = 0;
			break;
			
		case GameCondition.THREEFOLD:
			game_outcome = 0;
			break;
			
		case GameCondition.PLAYER_RESIGNED:
			if (SessionManager.GetSide() == 1) {
				game_outcome = -1;
			} else {
				game_outcome = 1;
			}
			
			break;
			
		case GameCondition.PLAYER_DISCONNECTED:
			if (SessionManager.GetSide() == 1) {
				game_outcome = -1;
			} else {
				game_outcome = 1;
			}
			
			break;

		case GameCondition.OPPONENT_RESIGNED:
			if (SessionManager.GetSide() == 1) {
				game_outcome = 1;
			} else {
				game_outcome = -1;
			}
			
			break;
			
		case GameCondition.OPPONENT_DISCONNECTED:
			if (SessionManager.GetSide() == 1) {
				game_outcome = 1;
			} else {
				game_outcome = -1;
			}
			
			break;
			
		case GameCondition.DRAW_AGREEMENT:
			game_outcome = 0;
			break;
			
		case GameCondition.STALEMATE_W:
			game_outcome = 0;
			break;
			
		case GameCondition.STALEMATE_B:
			game_outcome = 0;
			break;
			
		case GameCondition.W_CHECKMATE:
			game_outcome = -1;
			break;
			
		case GameCondition.B_CHECKMATE:
			game_outcome = 1;
			break;
			
		case GameCondition.W_TIMEOVER:
			game_outcome = -1;
			break;
			
		case GameCondition.B_TIMEOVER:
			game_outcome = 1;
			break;

		case GameCondition.INSUFFICIENT:
			game_outcome = 0;
			break;
		}

		if (SessionManager.GetSide() != 1) {
			game_outcome = -game_outcome;
		}
	}

	/// <summary>
	/// True only when the placement field holds no rook, knight, bishop, queen or pawn of either
	/// colour, which leaves kings alone; lowering the case lets one test cover both colours.
	/// </summary>
	bool InsufficientCheck(string fen_current)
	{
		bool res = true;
		fen_current = fen_current.Split(' ')[0];	// the pieces only, not the side to move or castling

		if (fen_current.ToLower().Contains("r")) res = false;
		if (fen_current.ToLower().Contains("n")) res = false;
		if (fen_current.ToLower().Contains("b")) res = false;
		if (fen_current.ToLower().Contains("q")) res = false;
		if (fen_current.ToLower().Contains("p")) res = false;

		return res;
	}

	/// <summary>
	/// Used for online peers below version 5: each pair of matching past records adds 2, since both
	/// orderings are counted, and each past record matching the current placement, castling rights,
	/// en passant square and local side adds 1. A total of 3 or more counts as repetition; one
	/// earlier pair gives 2, and one more match with the current position makes 3.
	/// </summary>
	bool ThreefoldCheck_old(string fen_current)
	{
		int threefold_match = 0;
		for (int i = 0; i < moverec_index-1; i++)
		{
			for (int j = 0; j < moverec_index-1; j++)
			{
				if (i != j && moverec[i].fen_pieces == moverec[j].fen_pieces && moverec[i].fen_pieces != string.Empty &&
				    moverec[i].castling_black_kingside == moverec[j].castling_black_kingside &&
				    moverec[i].castling_black_queenside == moverec[j].castling_black_queenside &&
				    moverec[i].castling_white_kingside == moverec[j].castling_white_kingside &&
				    moverec[i].castling_white_queenside == moverec[j].castling_white_queenside &&
				    moverec[i].playerSide == moverec[j].playerSide &&
				    moverec[i].enpassant_square == moverec[j].enpassant_square)
				{
					threefold_match += 1;
				}
			}
		}


		// The placement field is the text before the first space of the FEN.
		string fen_pieces = string.Empty;
		for (int i = 0; i < fen_current.Length-1; i++)
		{
			string substr = fen_current.Substring(i, 1);
			if (substr == " ") {
				fen_pieces = fen_current.Substring(0, i);
				break;
			}
		}
		
		for (int i = 0; i < moverec_index-1; i++)
		{
			if (moverec[i].fen_pieces == fen_pieces &&
			    moverec[i].castling_black_kingside == castling_black_kingside &&
			    moverec[i].castling_black_queenside == castling_black_queenside &&
			    moverec[i].castling_white_kingside == castling_white_kingside &&
			    moverec[i].castling_white_queenside == castling_white_queenside &&
			    moverec[i].playerSide == SessionManager.GetSide() &&
			    moverec[i].enpassant_square == enpassant_square)
			{
				threefold_match += 1;
			}
		}

		return (threefold_match >= 3);
	}

	/// <summary>
	/// Starts at 1 for the current position and adds 1 for each earlier record, leaving out the
	/// newest, whose placement, castling rights, en passant square and stored local side match the
	/// present ones; 3 means the position has occurred three times. With two or fewer records
	/// nothing is compared, and the first match stores the current FEN as threefold_candidate.
	/// </summary>
	bool ThreefoldCheck(string fen_current)
	{
		int threefold_match = 1;

		if (moverec_index > 2)
		{
			string fen_pieces = string.Empty;
			for (int i = 0; i < fen_current.Length-1; i++)
			{
				string substr = fen_current.Substring(i, 1);
				if (substr == " ") {
					fen_pieces = fen_current.Substring(0, i);
					break;
				}
			}

			for (int i = 0; i < moverec_index-1; i++)
			{
				if (moverec[i].fen_pieces == fen_pieces &&
				    moverec[i].castling_black_kingside == castling_black_kingside &&
				    moverec[i].castling_black_queenside == castling_black_queenside &&
				    moverec[i].castling_white_kingside == castling_white_kingside &&
				    moverec[i].castling_white_queenside == castling_white_queenside &&
				    moverec[i].playerSide == SessionManager.GetSide() &&
				    moverec[i].enpassant_square == enpassant_square)
				{
					threefold_match += 1;
					if (threefold_match == 2) threefold_candidate = fen_current;
				}
			}
		}
		return (threefold_match >= 3);
	}

	/// <summary>
	/// Updates what depends on the move but not on the new board: ply and full-move numbers, the
	/// halfmove clock, castling rights and the en passant square. It runs before BoardPiecesUpdate,
	/// so active_side is still the side that moved.
	/// </summary>
	void BoardConditionsUpdate(int _square_piece, int _square_target, int move_type, string piece_type)
	{
		
		move_num++;
		
		// The full-move number rises after black moves, as in FEN.
		if (active_side == -1){
			fullmove++;
		}
		

		
		// Any pawn move or capture resets the clock; a knight move from halfmove 3 gives 4, a pawn
		// push gives 0.
		if (piece_type != "P" && move_type != 2) {
			halfmove++;
		}
		else {
			halfmove = 0;
		}
		
		// Moving the king off e1 ends both white rights, and a rook leaving or being captured on
		// a1 or h1 ends that right; squares 60, 56 and 63 do the same for black.
		if (_square_piece == 4)
		{
			castling_white_kingside = false;
			castling_white_queenside = false;
		}
		if (_square_piece == 0 || _square_target == 0) {
			castling_white_queenside = false;
		}
		if (_square_piece == 7 || _square_target == 7) {
			castling_white_kingside = false;
		}
		
		if (_square_piece == 60)
		{
			castling_black_kingside = false;
			castling_black_queenside = false;
		}
		if (_square_piece == 56 || _square_target == 56) {
			castling_black_queenside = false;
		}
		if (_square_piece == 63 || _square_target == 63) {
			castling_black_kingside = false;
		}

		// Cleared on every move, so the chance to capture en passant lasts one ply.
		enpassant_square = -1;
		if (piece_type == "P")
		{
			string _square_piece_name = Num_to_Index(_square_piece);
			string _square_target_name = Num_to_Index(_square_target);
			bool double_jump = false;
			if (active_side == 1 && _square_piece_name.Substring(1,1) == "2" && _square_target_name.Substring(1,1) == "4") double_jump = true;
			if (active_side == -1 && _square_piece_name.Substring(1,1) == "7" && _square_target_name.Substring(1,1) == "5") double_jump = true;

			// The square passed over: a white pawn from 12 (e2) to 28 (e4) gives 20 (e3), and a
			// black pawn moving down gives the start square minus 8.
			if (double_jump)
			{
				float k = 1;
				if (_square_piece > _square_target) k = -1;
				enpassant_square = Mathf.FloorToInt(_square_piece + 8*k);
			}
		}
	}

	/// <summary>
	/// Changes the board itself: moves or promotes the piece, moves the castling rook, removes an
	/// en passant victim, passes the move to the other side, rebuilds the FEN and recomputes every
	/// move code with king safety. A promoted piece is a new object with its own moves array.
	/// </summary>
	void BoardPiecesUpdate(int _square_piece, int _square_target, int _move_type, int enpassant_capture_host, string _promoted)
	{
		if (_promoted == "Q" || _promoted == "N" || _promoted == "B" || _promoted == "R") {
			Debug.Log("promoted:" + _promoted);

			Piece prom_piece = new Piece();
			prom_piece.moves = new int[64];
			prom_piece.side = board[_square_piece].side;
			prom_piece.type = _promoted.ToUpper();
			board[_square_target] = prom_piece;
		} else {
			board[_square_target] = board[_square_piece];
		}

		board[_square_piece] = null;
		
		if (_move_type == 4)
		{
			if (_square_target == 6) {
				board[5] = board[7];
				board[7] = null;
			}
			if (_square_target == 2) {
				board[3] = board[0];
				board[0] = null;
			}
			if (_square_target == 62) {
				board[61] = board[63];
				board[63] = null;
			}
			if (_square_target == 58) {
				board[59] = board[56];
				board[56] = null;
			}
			
		}
		
		if (enpassant_capture_host != -1)
		{
			board[enpassant_capture_host] = null;
		}

		active_side = -active_side;
		
		fen = Board_to_Fen();
		GetPieceMoves(true);

	}

	/// <summary>
	/// Fills the record at moverec_index with the short algebraic text of the move and a snapshot
	/// of the position before it, then advances the index. It runs before any board change, so fen,
	/// castling rights, clocks, en passant square and active_side still describe the old position,
	/// which MoveUndo later restores.
	/// </summary>
	void RecordPGN(int _square_piece, int _square_target, int move_type, string piece_type, string piece_captured_type, int enpassant_capture_host, string promoted)
	{
		int castling_type = 0;

		moverec[moverec_index].sq_from2 = -1;
		moverec[moverec_index].sq_to2 = -1;

		// Castling type and rook squares follow the king's target: 6 and 62 are king-side (1), 2
		// and 58 queen-side (-1).
		if (move_type == 4)
		{
			if (_square_target == 6)
			{
				castling_type = 1;
				
				moverec[moverec_index].sq_from2 = 7;
				moverec[moverec_index].sq_to2 = 5;
				moverec[moverec_index].castling_type = castling_type;
			}
			if (_square_target == 2)
			{
				castling_type = -1;
				
				moverec[moverec_index].sq_from2 = 0;
				moverec[moverec_index].sq_to2 = 3;
				moverec[moverec_index].castling_type = castling_type;
			}
			if (_square_target == 62)
			{
				castling_type = 1;
				
				moverec[moverec_index].sq_from2 = 63;
				moverec[moverec_index].sq_to2 = 61;
				moverec[moverec_index].castling_type = castling_type;
			}
			if (_square_target == 58)
			{
				castling_type = -1;
				
				moverec[moverec_index].sq_from2 = 56;
				moverec[moverec_index].sq_to2 = 59;
				moverec[moverec_index].castling_type = castling_type;
			}
			
		}
		moverec[moverec_index].castling_type = castling_type;
		
		string pawn_file = string.Empty;
		string capture_mark = string.Empty;
		string promotion_mark = string.Empty;
		
		// File or rank needed when another piece of the same kind could also reach the target.
		string uniqAppend = PgnMoveResolve(_square_piece, _square_target);
		if (castling_type == 0)
		{
			if (piece_type == "P") {	//piece type in pgn is not written for pawn
				piece_type = string.Empty;
				if (move_type == 2) {
					pawn_file = Num_to_Index(_square_piece).Substring(0,1);
					uniqAppend = string.Empty;
				}

			} //Pawn moves are written from column name, not from piece type
			
			if (move_type == 2) {
				capture_mark = "x";
			}

			if (promoted == "Q" || promoted == "N" || promoted == "B" || promoted == "R") {
				promotion_mark = "=" + promoted;
			}
			
			// For example a knight from g1 to f3 gives Nf3, a pawn capture from e4 to d5 gives
			// exd5, and a pawn reaching e8 with Q gives e8=Q.
			moverec[moverec_index].pgn_record = piece_type + uniqAppend + pawn_file + capture_mark + Num_to_Index(_square_target) + promotion_mark;
			if (moverec[moverec_index].pgn_record.Length > 2 && moverec[moverec_index].pgn_record.Substring(0, 2) == "xx") {
				moverec[moverec_index].pgn_record = moverec[moverec_index].pgn_record.Substring(3, moverec[moverec_index].pgn_record.Length - 2);
			}
		}else
			if (castling_type == 1)
		{
			moverec[moverec_index].pgn_record = "O-O";
		}else
		{
			moverec[moverec_index].pgn_record = "O-O-O";
		}
		
		// Placement field of the FEN before the move, used by the repetition checks.
		for (int i = 0; i < fen.Length-1; i++)
		{
			string substr = fen.Substring(i, 1);
			if (substr == " ") {
				moverec[moverec_index].fen_pieces = fen.Substring(0, i);
				break;
			}
		}
		
		moverec[moverec_index].castling_black_kingside = castling_black_kingside;
		moverec[moverec_index].castling_black_queenside = castling_black_queenside;
		moverec[moverec_index].castling_white_kingside = castling_white_kingside;
		moverec[moverec_index].castling_white_queenside = castling_white_queenside;
		moverec[moverec_index].playerSide = SessionManager.GetSide();
		moverec[moverec_index].fullmove = fullmove;
		moverec[moverec_index].halfmove = halfmove;
		moverec[moverec_index].fen_record = fen;
		moverec[moverec_index].active_side = active_side;
		moverec[moverec_index].sq_from1 = _square_piece;
		moverec[moverec_index].sq_to1 = _square_target;
		moverec[moverec_index].enpassant_square = enpassant_square;
		moverec[moverec_index].enpassant_capture_host = enpassant_capture_host;
		moverec[moverec_index].pawn_promotion = promoted;
		moverec[moverec_index].piece_captured_type = piece_captured_type;
		// Clock values at the time of the move; MoveUndo and MoveRedo put these back on the
		// timers.
		moverec[moverec_index].player1_time = playerTimeManager.GetPlayerTime(0);
		moverec[moverec_index].player2_time = playerTimeManager.GetPlayerTime(1);
		
		moverec_index++;
	}


	/// <summary>
	/// True when it is not the local player's move; in two-player mode, true whenever black is to
	/// move.
	/// </summary>
	public bool GetActiveSide(){
		bool result = false;
		
		if (SessionManager.GetGameMode() == SessionManager.GameMode.TwoP) {
			if (active_side != 1) result = true;
		} else 
			if (active_side != SessionManager.GetSide()) {
			result = true;
		}
		
		return result;
	}

	/// <summary>
	/// Passes control on after a move or at start, by mode: asks the PGN source for the next move,
	/// sends the local move to an online opponent, asks the engine to move, or in two-player mode
	/// swaps the local side and turns the camera if the preference allows.
	/// </summary>
	void Turn()
	{
		playerTimeManager.OnGameTurn();

		if (SessionManager.GetGameMode() != SessionManager.GameMode.TwoP) playMenuManager.UpdateTurnInfo();

		switch (SessionManager.GetGameMode())
		{
		case SessionManager.GameMode.PGN_Viewer:
			PGN_Viewer_Request();
			break;
		case SessionManager.GameMode.Online:
			// active_side has already flipped, so a difference from the local side means the local
			// player just moved.
			if (active_side != SessionManager.GetSide()) {
			NetConnector.instance.QueSendMove(0,0, last_move,move_num, fen, threefold_candidate);
			}
			break;
		case SessionManager.GameMode.OneP:
			if(active_side != SessionManager.GetSide() && !gameover)
			{
				EngineRequest(SessionManager.use_ai_online);
			}
			break;
		case SessionManager.GameMode.TwoP:
			if (!gameover)
			{
				// In two-player mode the local side follows the side to move.
				SessionManager.SetSide(-SessionManager.GetSide());
				
				if (SessionManager.pref_camSwichMode == 0)
				{
					dragMouseOrbit.SwitchCamSide(SessionManager.GetSide(),true, false);
				} else {
						playMenuManager.UpdateTurnInfo();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Continues after a move animation: a normal move goes on to the game-over checks and the next
	/// turn, except in PGN replay, while a pending second undo or redo is carried out instead.
	/// </summary>
	public void OnVisualCompleted()
	{
		if (!undo_move_pending && !redo_move_pending)
		{
				if (SessionManager.GetGameMode() != SessionManager.GameMode.PGN_replay)
				{
				GameConditionsUpdate();
			}

		}else
		{
			if (undo_move_pending) {
				MoveUndo();
			}

			if (redo_move_pending) {
				MoveRedo();
			}
		}

		playMenuManager.OnMoveMade();
	}

	/// <summary>
	/// Takes back the move in record moverec_index-1 by putting the pieces back and restoring side,
	/// clocks, en passant square, castling rights, FEN and timers from that record, then animates
	/// in reverse; it does nothing while a piece is moving. In one-player mode with more records
	/// left it marks a second undo, so that OnVisualCompleted also takes back the other side's
	/// move; the second call finds the mark set and clears it.
	/// </summary>
	public void MoveUndo()
	{
		if (boardVisual.piece_movement || boardVisual.piece_animation_pending) return;

		gameover = false;

		if (moverec_index > 0)
		{
			moverec_index -= 1;
			moverec_redo_available += 1;
			if (moverec_index > 0 && !undo_move_pending && SessionManager.GetGameMode() != SessionManager.GameMode.PGN_replay && SessionManager.GetGameMode() != SessionManager.GameMode.TwoP)
			{
				undo_move_pending = true;
			}else
			{
				undo_move_pending = false;
			}

		Piece cap_piece = null;
		Piece promoted_piece = null;
		// A captured piece is rebuilt from its type, given the side opposite the mover, and its
		// counter is lowered by one.
		if (moverec[moverec_index].piece_captured_type != string.Empty)
		{
			cap_piece = new Piece();
			cap_piece.moves = new int[64];
			cap_piece.type = moverec[moverec_index].piece_captured_type;
			cap_piece.side = - moverec[moverec_index].active_side;
			CapturedPiecesUpdate(moverec[moverec_index].piece_captured_type, -moverec[moverec_index].active_side, true);
		}

		// A promotion is reversed by placing a new pawn of the mover's side on the start square.
		if (moverec[moverec_index].pawn_promotion != string.Empty)
		{
			promoted_piece = new Piece();
			promoted_piece.moves = new int[64];
			promoted_piece.type = "P";
			promoted_piece.side = moverec[moverec_index].active_side;
		}
			if (promoted_piece != null)
			{
				board[moverec[moverec_index].sq_from1] = promoted_piece;
			}else
			{
		board[moverec[moverec_index].sq_from1] = board[moverec[moverec_index].sq_to1];
			}

		if (moverec[moverec_index].castling_type != 0)
		{
			board[moverec[moverec_index].sq_from2] = board[moverec[moverec_index].sq_to2];
			board[moverec[moverec_index].sq_to2] = null;
		}

		// For en passant the pawn returns to the host square and the landing square is emptied;
		// otherwise the captured piece, or null, returns to the landing square.
		if (moverec[moverec_index].enpassant_capture_host != -1)
		{
			board[moverec[moverec_index].enpassant_capture_host] = cap_piece;
			board[moverec[moverec_index].sq_to1] = null;
		}else
		{
			board[moverec[moverec_index].sq_to1] = cap_piece;
		}

		// In two-player mode the local side is then set opposite to the restored side to move.
		SessionManager.SetSide(moverec[moverec_index].playerSide);
		active_side = moverec[moverec_index].active_side;
		if (SessionManager.GetGameMode() == SessionManager.GameMode.TwoP) {
			SessionManager.SetSide(-active_side);
		}
		halfmove = moverec[moverec_index].halfmove;
		fullmove = moverec[moverec_index].fullmove;
		enpassant_square = moverec[moverec_index].enpassant_square;
		
		fen = moverec[moverec_index].fen_record;
		castling_black_kingside = moverec[moverec_index].castling_black_kingside;
		castling_black_queenside = moverec[moverec_index].castling_black_queenside;
		castling_white_kingside = moverec[moverec_index].castling_white_kingside;
		castling_white_queenside = moverec[moverec_index].castling_white_queenside;

		float time_player_0 = moverec[moverec_index].player1_time;
		float time_player_1 = moverec[moverec_index].player2_time;

		// Taking back the very first move with no stored clock restarts the timers as at game
		// start; otherwise the recorded times are put back.
		if (moverec_index == 0 && time_player_0 == 0.0)
		{
			playerTimeManager.OnGameStart();
			playerTimeManager.OnGameTurn();
		}else
		{
			playerTimeManager.OverridePlayersTime(time_player_0, time_player_1, false, true);
		}



		// Move codes and check flags are rebuilt for the restored board before the reverse
		// animation and before any further move.
		GetPieceMoves(true);

		boardVisual.PieceMovementInit(true, moverec[moverec_index].sq_to1, moverec[moverec_index].sq_from1, moverec[moverec_index].sq_to2, moverec[moverec_index].sq_from2, moverec[moverec_index].piece_captured_type, moverec[moverec_index].enpassant_capture_host, moverec[moverec_index].pawn_promotion, moverec[moverec_index].active_side);
		playMenuManager.HideMoveMax();
		SetGameConditions(GameCondition.OK);

		}
	}

	/// <summary>
	/// Replays the record at moverec_index by turning its text back into a coordinate move and
	/// applying it through OnPgnAnswer and MakeBoardMove, with moverec_redo_move set so the record
	/// is reused. The timers are set from the record first. In one-player mode, with two or more
	/// moves left to redo, it marks a second redo so that the other side's move follows after the
	/// animation.
	/// </summary>
	public void MoveRedo()
	{
		if (moverec_redo_available > 0)
		{
			if (moverec_redo_available > 1 && !redo_move_pending && SessionManager.GetGameMode() != SessionManager.GameMode.PGN_replay && SessionManager.GetGameMode() != SessionManager.GameMode.TwoP)
			{
				redo_move_pending = true;
				redo_other_side = true;
			}else
			{
				redo_move_pending = false;
			}

			Debug.Log(moverec[moverec_index].pgn_record);
			moverec_redo_move = true;

			playerTimeManager.OverridePlayersTime(moverec[moverec_index].player1_time, moverec[moverec_index].player2_time, false, true);
			OnPgnAnswer(PgnMoveToAnswer(moverec[moverec_index].pgn_record));
		}
	}

	/// <summary>
	/// Pausing blocks user interaction; the move handlers below call the menu's resume when a move
	/// arrives during a pause.
	/// </summary>
	public void PauseGame()
	{
		terminate_user_interaction = true;
		game_paused = true;
	}

	public void ResumeGame()
	{
		terminate_user_interaction = false;
		game_paused = false;
	}

	/// <summary>
	/// Draw, resignation and disconnect each set their condition only while the game is still
	/// running, then end it and show the game-over menu.
	/// </summary>
	public void GameDrawAgreement()
	{
		if (gameover) return;
		
		SetGameConditions(GameCondition.DRAW_AGREEMENT);
		gameover = true;
		playMenuManager.OnGameOver(true);
	}

	public void GameResign(bool opponent)
	{
		if (gameover) return;
		
		if (opponent)
		{
			SetGameConditions(GameCondition.OPPONENT_RESIGNED);
		} else {
			SetGameConditions(GameCondition.PLAYER_RESIGNED);
		}
		gameover = true;
		playMenuManager.OnGameOver(true);
	}

	public void OpponentDisconnected()
	{
		if (gameover) return;

		SetGameConditions(GameCondition.OPPONENT_DISCONNECTED);
		gameover = true;

		playMenuManager.OnGameOver(true);
	}

	public void PlayerDisconnect()
	{
		if (gameover) return;
		
		SetGameConditions(GameCondition.PLAYER_DISCONNECTED);
		gameover = true;
		
		playMenuManager.OnGameOver(true);
	}

	/// <summary>
	/// Any manual step stops autoplay; Next redoes one move only when no piece is moving.
	/// </summary>
	public void OnButtonPgnNext()
	{
		pgn_autoplay = false;
		playMenuManager.PgnPlayerIcons(pgn_autoplay);
		Debug.Log(pgn_autoplay);
		if (!boardVisual.piece_movement && !boardVisual.piece_animation_pending ) MoveRedo();

	}

	public void OnButtonPgnBack()
	{
		pgn_autoplay = false;
		playMenuManager.PgnPlayerIcons(pgn_autoplay);
		MoveUndo();
	}

	/// <summary>
	/// Toggles autoplay and, if idle, steps once right away; Update then keeps stepping while it
	/// stays on.
	/// </summary>
	public void OnButtonPgnAutoPlay()
	{
		pgn_autoplay = !pgn_autoplay;
		playMenuManager.PgnPlayerIcons(pgn_autoplay);
		if (!boardVisual.piece_movement && !boardVisual.piece_animation_pending ) MoveRedo();
	}

	/// <summary>
	/// Switches to replay mode with user input blocked, makes every move up to moverec_index
	/// redoable, and resets the board to the loaded position if there is one, else to the start
	/// position.
	/// </summary>
	public void PGN_Replay_Start()
	{
		moverec_redo_available = moverec_index;
		terminate_user_interaction = true;
		SessionManager.SetGameMode(SessionManager.GameMode.PGN_replay);
		if (fen_loaded != string.Empty) {
			NewGame(fen_loaded);
		}	else {
			NewGame(fen_initial);
		}
	}

	public void PGN_Replay_SetMode(int mode)
	{
		
	}

	string fen_loaded = string.Empty;



	/// <summary>
	/// Square of the pawn that can be taken en passant on sq: squares below 40 are white's skipped
	/// squares on rank 3, with the pawn one rank up, and the others are black's on rank 6, with the
	/// pawn one rank down. For example 20 (e3) gives 28 and 44 (e6) gives 36.
	/// </summary>
	int EnpassantGetHost(int sq)
	{
		int enpassant_host;
		if (sq < 40) {
			enpassant_host = sq + 8;
		} else {
			enpassant_host = sq - 8;
		}

		return enpassant_host;
	}

	/// <summary>
	/// The same rule applied to the current enpassant_square.
	/// </summary>
	int EnpassantGetHost()
	{
		int enpassant_host;
		if (enpassant_square < 40) {
			enpassant_host = enpassant_square + 8;
		} else {
			enpassant_host = enpassant_square - 8;
		}
		
		return enpassant_host;
	}

	float pgn_player_moveTimer = 0.5f;

	/// <summary>
	/// Asks chessUtils for the move at the current ply count.
	/// </summary>
	void PGN_Viewer_Request()
	{
		chessUtils.GetNextMove(move_num);
	}

	/// <summary>
	/// Takes a move in algebraic text from the PGN source; null or END restarts from the initial
	/// position, and anything else is converted to coordinates and applied like an engine reply.
	/// </summary>
	public void OnPgnAnswer(string pgn_move, string comments)
	{
		Debug.Log("OnPgnAnswer " + pgn_move);
		if (game_paused)
		{
			playMenuManager.OnButtonResume();
		}

		if (pgn_move == null || pgn_move == "END")
		{
			SetGameConditions(GameCondition.DRAW_AGREEMENT);
			Debug.Log("Player resigned");
			NewGame(fen_initial);
			return;
		}
		OnPgnAnswer(PgnMoveToAnswer(pgn_move));
	}

	/// <summary>
	/// Turns algebraic text into coordinate form by reading an optional piece letter, an optional
	/// file or rank that tells two pieces apart, an optional x, the target square and an optional
	/// =letter, then finding the piece with FindPgnPiece. For example Nbd7 gives piece N, hint b
	/// and target d7; exd5 gives a pawn, hint e and target d5; O-O for white gives e1g1. Marks
	/// after the target square other than = are not read.
	/// </summary>
	string PgnMoveToAnswer(string pgn_move)
	{
		string pgn_move_promoted = string.Empty;

		int pgn_player_move_to;
		int pgn_player_move_from;
		if (pgn_move.Substring(0, 1) != "O")
		{
			int sq_index = 0;
			string piece_type_0 = string.Empty;
			string piece_type = pgn_move.Substring(sq_index, 1);
			// Any first letter other than R, B, Q, K or N means a pawn; a pawn capture such as
			// exd5 keeps its file as the hint.
			if (piece_type != "R" && piece_type != "B" && piece_type != "Q" && piece_type != "K" && piece_type != "N") {
				piece_type = "P";
				if (pgn_move.Substring(sq_index + 1, 1) == "x")
				{
					piece_type_0 =  pgn_move.Substring(sq_index, 1);
					sq_index += 1;

				}
			}else
			{
				sq_index += 1;
				string sqNameSmol = pgn_move.Substring(sq_index, 1);
				// After a piece letter, a file or rank followed by another file or an x is a hint,
				// as in Nbd7 or R1xe1; in Nf3 the 3 after f shows that f belongs to the target, so
				// there is no hint.
				if (sqNameSmol == "a"  || sqNameSmol == "b"  || sqNameSmol == "c" || sqNameSmol == "d" || sqNameSmol == "e" ||
				    sqNameSmol == "f"  || sqNameSmol == "g"  || sqNameSmol == "h" ||
				    sqNameSmol == "1"  || sqNameSmol == "2"  || sqNameSmol == "3" || sqNameSmol == "4" || sqNameSmol == "5" ||
				    sqNameSmol == "6"  || sqNameSmol == "7"  || sqNameSmol == "8")
				{
					sqNameSmol = pgn_move.Substring(sq_index + 1, 1);
					if (sqNameSmol == "a"  || sqNameSmol == "b"  || sqNameSmol == "c" || sqNameSmol == "d" || sqNameSmol == "e" ||
					    sqNameSmol == "f"  || sqNameSmol == "g"  || sqNameSmol == "h" || sqNameSmol == "x")
					{
						piece_type_0 =  pgn_move.Substring(sq_index, 1);
						sq_index += 1;
					}
				}
				
			}

			
			if (pgn_move.Substring(sq_index, 1) == "x")
			{
				sq_index += 1;
			}
			
			string sqName1 = pgn_move.Substring(sq_index, 1);
			sq_index += 1;
			string sqName2 = pgn_move.Substring(sq_index, 1);
			pgn_player_move_to = Index_To_Num(sqName1 + sqName2);
			sq_index += 1;
			// The length test keeps a plain move such as e4 from reading past the end.
			if (sq_index < pgn_move.Length && pgn_move.Substring(sq_index, 1) == "=")
			{
				pgn_move_promoted = pgn_move.Substring(sq_index + 1, 1);
			}

			pgn_player_move_from = FindPgnPiece(active_side, pgn_player_move_to, piece_type, piece_type_0);

		} else {
			// Castling squares depend only on the side to move: O-O-O takes the king to 2 or 58,
			// any other text starting with O to 6 or 62.
			if (!pgn_move.StartsWith("O-O-O"))
			{
				if (active_side == 1) {
					pgn_player_move_from = 4;
					pgn_player_move_to = 6;
				} else {
					pgn_player_move_from = 60;
					pgn_player_move_to = 62;
				}
			} else {
				if (active_side == 1) {
					pgn_player_move_from = 4;
					pgn_player_move_to = 2;
				} else {
					pgn_player_move_from = 60;
					pgn_player_move_to = 58;
				}
			}
		}

		Debug.Log("sq_from " + pgn_player_move_from);
		return Num_to_Index(pgn_player_move_from) + Num_to_Index(pgn_player_move_to) + pgn_move_promoted;
	}

	/// <summary>
	/// Returns the first square, in ascending order, holding a piece of that side and type whose
	/// code for the target is 1, 2 or 4 and whose file or rank equals the hint when one is given;
	/// -1 when none fits.
	/// </summary>
	int FindPgnPiece(int _side, int sq_trg, string piece_type, string uniq_append)
	{
		Debug.Log("FindPgnPiece " + piece_type + " uniq_append: " + uniq_append + " _side" + _side);
		int piece_sq = -1;
		for (int i = 0; i < 64; i++) {
			if (board[i] != null &&
			    board[i].side == _side &&
			    board[i].type == piece_type)
			{
				if (Num_to_Index(i).Substring(0,1) == uniq_append || Num_to_Index(i).Substring(1, 1) == uniq_append || uniq_append == string.Empty) {
					int ms = board[i].moves[sq_trg];
					if (ms == 1 || ms == 2 || ms== 4) {
						piece_sq = i;
						break;
					}
				}
			}
		}
		return piece_sq;
	}

	/// <summary>
	/// Asks for an engine move in the current FEN and notes the ply it is for. Without use_online,
	/// the online engine is used when the level reaches the override level, the override is not -1
	/// and the online engine is marked working; otherwise the local engine answers, and an extra
	/// request tagged -999 goes out under the conditions shown. With use_online the request carries
	/// the Elo setting.
	/// </summary>
	void EngineRequest(bool use_online)
	{
		move_num_awaiting = move_num;

		if (!use_online)
		{

			if (SessionManager.defauilt_ai_level >= SessionManager.engine_default_overrideLevel && SessionManager.engine_default_overrideLevel != -1 && SessionManager.engine_valil_ok == 1) {
				Debug.Log("V ONLINE");
				NetConnector.instance.QueSendMove(3,SessionManager.defauilt_ai_level,string.Empty, move_num_awaiting, fen, threefold_candidate);
			}else
			{
				Debug.Log("V LOCAL");
				vaililManager.EngineMove(fen);
				if (SessionManager.engine_default_useEcho == -999 && SessionManager.engine_valil_ok != 1){ NetConnector.instance.QueSendMove(999, SessionManager.defauilt_ai_level, string.Empty, -999, fen, string.Empty);}	
			}
			 
		}else
		{
				NetConnector.instance.QueSendMove(2,SessionManager.ai_elo,string.Empty, move_num_awaiting, fen, threefold_candidate);
		}


	}

	/// <summary>
	/// When the online engine fails while marked working, it is marked failed and the local engine
	/// takes over this move.
	/// </summary>
	public void OnEngineRequestFail()
	{
		if (!SessionManager.use_ai_online &&
		    SessionManager.engine_valil_ok == 1)
		{
			SessionManager.engine_valil_ok = 0;
			vaililManager.EngineMove(fen);
		}
	}

	/// <summary>
	/// Applies an engine reply such as e7e8Q only in one-player mode, on the engine's turn and
	/// while the game runs; a fifth character other than Q, N, B or R is dropped, and an illegal
	/// move is only logged.
	/// </summary>
	public void OnEngineAnswer(string ai_move)
	{
		
		if (gameover) return;
		
		if (SessionManager.GetGameMode() == SessionManager.GameMode.OneP && active_side == -SessionManager.GetSide())
		{



			if (game_paused)
			{
				playMenuManager.OnButtonResume();
			}

			


			string ai_move_piece = string.Empty;
			
			if (ai_move.Length == 5) {
				ai_move_piece = ai_move.Substring(4, 1);
			}
			
			if (ai_move_piece != "Q" && ai_move_piece != "N" && ai_move_piece != "B" && ai_move_piece != "R") {
				ai_move_piece = string.Empty;
			}
			
			if (CheckLegalMove( Index_To_Num(ai_move.Substring(0,2)), Index_To_Num(ai_move.Substring(2,2)))) {
				MakeBoardMove( Index_To_Num(ai_move.Substring(0,2)), Index_To_Num(ai_move.Substring(2,2)), ai_move_piece);
			} else {
				Debug.Log("MOVE ERROR OnEngineAnswer: " + ai_move);
			}
		}
	}

	/// <summary>
	/// Same parsing and legality check as OnEngineAnswer but with no mode or turn test; PGN moves
	/// and redo come through here.
	/// </summary>
	public void OnPgnAnswer(string ai_move)
	{
		if (game_paused)
		{
			playMenuManager.OnButtonResume();
		}

		Debug.Log("OnEngineAnswer: " + ai_move);
		
		string ai_move_piece = string.Empty;
		
		if (ai_move.Length == 5) {
			ai_move_piece = ai_move.Substring(4, 1);
		}
		
		if (ai_move_piece != "Q" && ai_move_piece != "N" && ai_move_piece != "B" && ai_move_piece != "R") {
			ai_move_piece = string.Empty;
		}
		
		if (CheckLegalMove( Index_To_Num(ai_move.Substring(0,2)), Index_To_Num(ai_move.Substring(2,2)))) {
			MakeBoardMove( Index_To_Num(ai_move.Substring(0,2)), Index_To_Num(ai_move.Substring(2,2)), ai_move_piece);
		} else {
			Debug.Log("MOVE ERROR OnEngineAnswer: " + ai_move);
		}
	}

	/// <summary>
	/// Accepts an online engine reply only when it carries the awaited ply number and the engine is
	/// to move, so a reply meant for a position since taken back is dropped. Any reply marks the
	/// online engine as working, and one numbered -999 is only logged.
	/// </summary>
	public void OnEngineOnlineAnswer(int _move_num, string _ai_move)
	{
		
		if (gameover) return;
		
		if (SessionManager.GetGameMode() == SessionManager.GameMode.OneP)
		{
			SessionManager.engine_valil_ok = 1;
			Debug.Log("OnEngineOnlineAnswer " + _move_num);

			if (_move_num == -999)
			{
				Debug.Log("OnEngineOnlineAnswer ECHO LIVE");
			}else
				if (active_side == -SessionManager.GetSide())
			{
				if (move_num_awaiting == _move_num)
				{
					OnEngineAnswer(_ai_move);
				}else
				{
					Debug.Log("OnEngineOnlineAnswer WRONG MUVE NUM");
				}
			}else
			{
				Debug.Log("OnEngineOnlineAnswer WRONG SIDE");
			}
		}
	}
			
	/// <summary>
	/// Applies a move from the online opponent and returns true if it was played. The opponent must
	/// be to move and the message number must be one past the local count; with move_num 5, only a
	/// move numbered 6 is accepted.
	/// </summary>
	public bool OnOnlineAnswer(string _move, int _move_num)
	{
		if (gameover) return false;

		bool res = false;

		if (SessionManager.GetGameMode() == SessionManager.GameMode.Online)
		{
			if (active_side != -SessionManager.GetSide())
			{
				return false;
			}
			
			if (game_paused)
			{
				playMenuManager.OnButtonResume();
			}
			
			if (move_num != _move_num-1)
			{
				Debug.LogError("MOVE ERROR MOVE_NUM OnOnlineAnswer: " + _move_num);
				return false;
			}
			
			string move_piece = string.Empty;
			if (_move.Length == 5) {
				move_piece = _move.Substring(4, 1);
			}
			
			if (CheckLegalMove( Index_To_Num(_move.Substring(0,2)), Index_To_Num(_move.Substring(2,2)))) {
				Debug.Log("OnOnlineAnswer: " + _move);
				res = true;
				MakeBoardMove( Index_To_Num(_move.Substring(0,2)), Index_To_Num(_move.Substring(2,2)), move_piece);
			} else {
				Debug.LogError("MOVE ERROR OnOnlineAnswer: " + _move);
			}
		}

		return res;
	}

	/// <summary>
	/// Maps a network error to a disconnect of this player or of the opponent.
	/// </summary>
	public void OnOnlineError(bool selfDisconnected)
	{
		Debug.Log("OnOnlineError " + selfDisconnected);

		if (gameover) return;

		if (selfDisconnected)
		{
			PlayerDisconnect();
		} else {
			OpponentDisconnected();
		}
	}

	/// <summary>
	/// Builds the disambiguation for algebraic text: if another piece of the same side and type
	/// also has a playable code for the target, it returns the mover's file letter when the files
	/// differ, else its rank digit. Only the first such piece found is considered; rooks on a1 and
	/// f1 that can both reach d1 give a for the a1 rook, so the text reads Rad1.
	/// </summary>
	string PgnMoveResolve(int _square_piece, int _square_target)
	{
		string uniq_append = string.Empty;
		int _side = board[_square_piece].side;
		string _type = board[_square_piece].type;

		for (int i = 0; i < 64; i++) {
			if (i != _square_piece && board[i] != null && board[i].side == _side && board[i].type == _type) {
				int ms = board[i].moves[_square_target];
				if (ms == 1 || ms == 2 || ms == 4) {
					string sq_name_main = Num_to_Index(_square_piece);
					string sq_name_secondary =  Num_to_Index(i);
					Debug.Log(sq_name_main);
					Debug.Log(sq_name_secondary);
					if (sq_name_main.Substring(0,1) != sq_name_secondary.Substring(0, 1)) {
						uniq_append = sq_name_main.Substring(0,1);
					}else
					{
						uniq_append = sq_name_main.Substring(1, 1);
					}
					break;
				}
			}
		}

		Debug.Log("uniq_append" + uniq_append);

		return uniq_append;
	}

	/// <summary>
	/// True when both squares are on the board, the start square holds a piece, and its code for
	/// the target is 1, 2 or 4; code 3, a move that leaves the own king attacked, is refused.
	/// </summary>
	bool CheckLegalMove(int _square_piece, int _square_target)
	{
		bool res = false;
		if (_square_piece < 64 && _square_piece > -1 && _square_target < 64 && _square_target > -1 && board[_square_piece] != null)
		{
			int ms = board[_square_piece].moves[_square_target];
			if (ms == 1 || ms == 2 || ms == 4) {
				res = true;
			}
		}
		return res;
	}

	/// <summary>
	/// Locates both kings and sets a king's check flag when some piece holds capture code 2 on its
	/// square, then appends + or # to the text of the latest move. It reads the move codes
	/// GetPieceMoves has just filled in.
	/// </summary>
	void KingsCondition()
	{
		wKing_check = false;
		bKing_check = false;
		for (int i = 0; i < 64; i++) {
			if (board[i] != null && board[i].type == "K") {
				if (board[i].side == 1) {
					wKing_sq = i;
				} else {
					bKing_sq = i;
				}
			}
		}
		
		for (int i = 0; i < 64; i++) {
			if (board[i] != null) {
				for (int j = 0; j < 64; j++) {
					// The break only leaves the inner loop, so the scan continues with the next
					// piece.
					if (board[i].moves[j] == 2) {
						if (j == wKing_sq) {
							wKing_check = true;
							break;
						} else if (j == bKing_sq) {
							bKing_check = true;
							break;
						}
					}
				}
			}
		}

		if (moverec_index > 0)
		{
			string check_state = string.Empty;
			if (wKing_check || bKing_check) {
				check_state = "+";
				if (wKing_check && !w_has_moves) check_state = "#";
				if (bKing_check && !b_has_moves) check_state = "#";
			}
			
			// Edits the record of the move just made (index - 1), because RecordPGN wrote that
			// record before the board changed. Undo and redo come back to a position already
			// marked, so the mark is not added twice.
			if (!moverec[moverec_index-1].pgn_record.EndsWith(check_state))
				moverec[moverec_index-1].pgn_record += check_state;
		}
	}
	
	/// <summary>
	/// Fills all 64 move codes of every piece and sets w_has_moves and b_has_moves. With
	/// king_safety_check each candidate move is tried on the board by KingSafetyCheck and becomes
	/// code 3 if it leaves the own king attacked, and the check flags are refreshed afterwards;
	/// without it the codes are plain movement codes. A piece's own square always gets 0.
	/// </summary>
	void GetPieceMoves(bool king_safety_check) {
		w_has_moves = false;
		b_has_moves = false;

		for (int i = 0; i < 64; i++) {
			for (int j = 0; j < 64; j++) {
				if (board[i] != null) {
					if (j != i) {
						if (board[i].type == "K") {
							board[i].moves[j] = SearchKingMove(i, j, !king_safety_check);
						} else {
							board[i].moves[j] = SearchNonKingMove(i, j, !king_safety_check);
						}
					} else {
						board[i].moves[j] = 0;
					}
					if (board[i].moves[j] == 1 || board[i].moves[j] == 2 ||  board[i].moves[j] == 4 ) {
						if (board[i].side == 1) { 
							w_has_moves = true;
						} else {
							b_has_moves = true;
						} 
					}
				}
			}
		}
		if (king_safety_check) {
			KingsCondition();
		}

	}

	/// <summary>
	/// Plays the move on the board, including removing an en passant victim, finds the mover's
	/// king, and returns false if any enemy piece could capture it; the board and enpassant_square
	/// are then restored. Enemy moves are tested with evaluation on, so this method does not call
	/// itself again, and the enemy king only counts when it stands within one square.
	/// </summary>
	bool KingSafetyCheck(int _square1, int _square2, int _color) {
		bool _ok = true;
		Piece _piecesaver = board[_square1];
		Piece _capture_saver = board[_square2];
		Piece _enpassant_saver = null;
		int _enpassant_square = enpassant_square;
		// For en passant the host pawn is lifted off for the test, and enpassant_square is cleared
		// during it and restored afterwards.
		if (_square2 == enpassant_square && board[EnpassantGetHost()].side != board[_square1].side && board[_square1].type == "P")
		{
			enpassant_square = -1;
			_enpassant_saver = board[EnpassantGetHost(_enpassant_square)];
			board[EnpassantGetHost(_enpassant_square)] = null;
		}
		
		board[_square2] = _piecesaver;
		board[_square1] = null;
		
		int _king_square = -1;

		for (int i = 0; i < 64; i++) {
			if (board[i] != null && board[i].side == _color) {
				if (board[i].type == "K") {
					_king_square = i;
				}
			}
		}

		for (int i = 0; i < 64; i++) {
			if (board[i] != null && board[i].side != _color) {
				

				if (board[i].type != "K") {
					if (SearchNonKingMove(i, _king_square, true) == 2) {
						_ok = false;
						break;
					}
				} else {
					// An adjacent enemy king is detected with a one-step bishop or rook test.
					bool king_check = true;
					string squareKingFrom = Num_to_Index(i);
					string squareKingTo = Num_to_Index(_king_square);
					if (Mathf.Abs(File_to_Digit(squareKingFrom.Substring(0,1)) - File_to_Digit(squareKingTo.Substring(0,1))) > 1) {
						king_check = false;
					}
					
					if (Mathf.Abs(Rank_to_Digit(squareKingFrom.Substring(1,1)) - Rank_to_Digit(squareKingTo.Substring(1,1))) > 1) {
						king_check = false;
						
					}
					
					if (king_check) {
						int _m = MoveBishop(i, _king_square);
						if (_m == 0) {
							_m = MoveRook(i, _king_square);
						}
						
						if (_m != 0) {
							_ok = false;
							break;
						}
					}
				}
				
			}
		}


		board[_square1] = _piecesaver;
		board[_square2] = _capture_saver;
		enpassant_square = _enpassant_square;
		if (_enpassant_saver != null)
		{
			board[EnpassantGetHost()] = _enpassant_saver;
		}
		return _ok;
	}
	
	/// <summary>
	/// Returns the king's code for square i: a one-step move uses the bishop or rook test, and a
	/// longer move is possible only as castling, code 4. Castling needs the right still held, the
	/// exact target square, empty squares between king and rook, and none of the king's start,
	/// crossing and target squares reachable by an enemy piece. Without evaluation, a move that
	/// leaves the king attacked becomes 3.
	/// </summary>
	int SearchKingMove(int _piece_square, int i, bool evaluation) {
		int _result = 0;
		string squareKingFrom = Num_to_Index(_piece_square);
		string squareKingTo = Num_to_Index(i);
		bool king_move_normal = true;
		int _move;
		
		if (Mathf.Abs(File_to_Digit(squareKingFrom.Substring(0,1)) - File_to_Digit(squareKingTo.Substring(0,1))) > 1) {
			king_move_normal = false;
		}
		
		if (Mathf.Abs(Rank_to_Digit(squareKingFrom.Substring(1,1)) - Rank_to_Digit(squareKingTo.Substring(1,1))) > 1) {
			king_move_normal = false;
			
		}
		
		// For example white castling king-side checks squares 4, 5 and 6 for attack and needs 5
		// and 6 empty; queen-side checks 4, 3 and 2 and also needs 1 empty.
		if (!king_move_normal) {	//Search of castling available
			int[]check_squares = new int[5];
			bool queensidecheck = false;
			bool castling_condition_ok = false;
			
			if (board[_piece_square].side == 1 && castling_white_kingside && i == 6) {
				check_squares[0] = 4;
				check_squares[1] = 5;
				check_squares[2] = 6;
				check_squares[3] = 7;
				castling_condition_ok = true;
			}
			if (board[_piece_square].side == 1 && castling_white_queenside && i == 2) {
				check_squares[0] = 4;
				check_squares[1] = 3;
				check_squares[2] = 2;
				check_squares[3] = 1;
				check_squares[4] = 0;
				queensidecheck = true;
				castling_condition_ok = true;
				
			}
			if (board[_piece_square].side == -1 && castling_black_kingside && i == 62) {
				check_squares[0] = 60;
				check_squares[1] = 61;
				check_squares[2] = 62;
				check_squares[3] = 63;
				castling_condition_ok = true;
				
			}
			if (board[_piece_square].side == -1 && castling_black_queenside && i == 58) {
				check_squares[0] = 60;
				check_squares[1] = 59;
				check_squares[2] = 58;
				check_squares[3] = 57;
				check_squares[4] = 56;
				queensidecheck = true;
				castling_condition_ok = true;
				
			}
			
			if (castling_condition_ok) {//do casteling conditions check
				bool helperConditionOk = true;
				if (queensidecheck && board[check_squares[3]] != null) {
					helperConditionOk = false;
				}
				
				if (board[check_squares[1]] == null && board[check_squares[2]] == null && helperConditionOk) {
					bool _square_unvalid = false;
					for (int n = 0; n < 64; n++) {
						if (!_square_unvalid && n != _piece_square && board[n] != null && board[n].side != board[_piece_square].side) {
							int[] _square_dependency = new int[3];
							for (int k = 0; k < 3; k++) {
								if (board[n].type != "K") {
									_square_dependency[k] = SearchNonKingMove(n, check_squares[k], true);
								} else {
									string squareEnemyFrom = Num_to_Index(n);
									string squareEnemyTo = Num_to_Index(check_squares[k]);
									bool enemy_king_control = true;

									if (Mathf.Abs(File_to_Digit(squareEnemyFrom.Substring(0,1)) - File_to_Digit(squareEnemyTo.Substring(0,1))) > 1) {
										enemy_king_control = false;
									}
									
									if (Mathf.Abs(Rank_to_Digit(squareEnemyFrom.Substring(1,1)) - Rank_to_Digit(squareEnemyTo.Substring(1,1))) > 1) {
										enemy_king_control = false;
										
									}
									if (enemy_king_control) {
										_square_dependency[k] = MoveBishop(n, check_squares[k]);
										if (_square_dependency[k] == 0) {
											_square_dependency[k] = MoveRook( n, check_squares[k]);
										}
										Debug.Log(n + " to " + check_squares[k]);
									}
								}
							}
							// Any positive result from an enemy piece, not only a capture, marks
							// the squares as unsafe.
							if (_square_dependency[0] > 0 || _square_dependency[1] > 0 || _square_dependency[2] > 0) {
								
								_square_unvalid = true;;
							}
						}
					}
					
					if (!_square_unvalid) {
						_result = 4;
					}
				}
			}
		} else {
			_move = MoveBishop(_piece_square, i);
			if (_move == 0) {
				_move = MoveRook(_piece_square, i);
			}
			_result += _move;
		}
		
		if (!evaluation && _result > 0) {
			if (!KingSafetyCheck(_piece_square, i, board[_piece_square].side)) {
				_result = 3;
			}
		}
		
		return _result;
	}
	
	/// <summary>
	/// Dispatches by type: rook, knight, pawn and bishop use their own test, and a queen tries the
	/// bishop test first and the rook test when that gives 0. Without evaluation, a playable result
	/// that leaves the own king attacked becomes 3.
	/// </summary>
	int SearchNonKingMove(int _piece_square, int i, bool evaluation) {
		int _result = 0;
		if (board[_piece_square].type == "R") {
			_result = MoveRook(_piece_square, i);
		}
		if (board[_piece_square].type == "N") {
			_result = MoveKnight(_piece_square, i);
		}
		if (board[_piece_square].type == "P") {
			_result = MovePawn(_piece_square, i);
		}
		if (board[_piece_square].type == "B") {
			_result = MoveBishop(_piece_square, i);
		}
		if (board[_piece_square].type == "Q") {
			_result = MoveBishop(_piece_square, i);
			
			if (_result == 0) {
				
				_result = MoveRook(_piece_square, i);
			}
		}
		
		if (!evaluation && _result > 0) {
			if (!KingSafetyCheck(_piece_square, i, board[_piece_square].side)) {
				_result = 3;
			}
		}
		
		
		return _result;
	}
	
	/// <summary>
	/// Returns 0, 1 or 2 for a straight move: along a rank it steps one square at a time between
	/// the two squares, along a file eight at a time, and any piece in between blocks it. The
	/// target may be empty (1) or hold an enemy (2).
	/// </summary>
	int MoveRook(int _square1, int _square2) {
		int _side = board[_square1].side;
		int _res = 0; //0 - move unavailable; 1 - available, no capture; 2 - available, with capture;
		
		bool horizontal = false;
		bool vertical = false;
		int k = 1;
		string squareNameFrom = Num_to_Index(_square1);
		string squareNameTo = Num_to_Index(_square2);
		
		
		if ( squareNameFrom.Substring(1,1) == squareNameTo.Substring(1,1)) {
			vertical = true;
		}
		
		if (squareNameFrom.Substring(0,1) == squareNameTo.Substring(0,1)) {
			horizontal = true;
		}
		
		if (vertical || horizontal) {
			if (vertical) {
				if (_square1 > _square2) {
					k = -1;
				}
				int _move = Mathf.Abs(_square1 - _square2);
				bool _available = true;
				
				for (int i = 1; i < _move; i++) {
					if (_available) {
						int _square = _square1 + i * k;
						if (board[_square] != null) {
							_available = false;
						}
					}
				}
				
				if (_available) {
					bool _empty_square = true;
					bool _capture_square = false;
					if (board[_square2] != null) {
						if (board[_square2].side == _side) {
							_empty_square = false;
						} else {
							_capture_square = true;
						}
					}
					
					if (_empty_square) {
						if (_capture_square) {
							_res = 2;
						} else {
							_res = 1;
						}
					}
				}
			} else {
				if (_square1 > _square2) {
					k = -1;
				}
				// Distance in ranks: for 4 (e1) and 28 (e4), 0.5 and 3.5 differ by 3, so squares
				// 12 and 20 are checked.
				int _move = Mathf.FloorToInt(Mathf.Abs(_square1 * 1f / 8f - _square2 * 1f / 8f));
				bool _available = true;
				
				for (int i = 1; i < _move; i++) {
					if (_available) {
						int _square = _square1 + i * k * 8;
						if (board[_square] != null) {
							_available = false;
						}
					}
				}
				
				if (_available) {
					bool _empty_square = true;
					bool _capture_square = false;
					if (board[_square2] != null) {
						if (board[_square2].side == _side) {
							_empty_square = false;
						} else {
							_capture_square = true;
						}
					}
					
					if (_empty_square) {
						if (_capture_square) {
							_res = 2;
						} else {
							_res = 1;
						}
					}
				}
			}
		}
		
		return _res;
		
	}
	
	/// <summary>
	/// Knight test: file and rank must both change and their distances must add up to 3, which
	/// leaves only the 1-2 and 2-1 jumps; 6 (g1) to 21 (f3) is 1 file and 2 ranks.
	/// </summary>
	int MoveKnight(int _square1, int _square2) {
		int _side = board[_square1].side;
		int _res = 0; //0 - move unavailable; 1 - available, no capture; 2 - available, with capture;
		string squareNameFrom = Num_to_Index(_square1);
		string squareNameTo = Num_to_Index(_square2);

		if (Num_to_Index(_square1).Substring(0,1) != Num_to_Index(_square2).Substring(0,1) && Num_to_Index(_square1).Substring(1,1) != Num_to_Index(_square2).Substring(1,1)) {
			int s = Mathf.Abs(File_to_Digit(Num_to_Index(_square1).Substring(0,1)) - File_to_Digit(Num_to_Index(_square2).Substring(0,1)))
				+ Mathf.Abs(Rank_to_Digit(Num_to_Index(_square1).Substring(1,1)) - Rank_to_Digit(Num_to_Index(_square2).Substring(1,1)));
			
			if (s == 3) {
				bool _empty_square = true;
				bool _capture_square = false;
				if (board[_square2] != null) {
					if (board[_square2].side == _side) {
						_empty_square = false;
					} else {
						_capture_square = true;
					}
				}
				
				if (_empty_square) {
					if (_capture_square) {
						_res = 2;
					} else {
						_res = 1;
					}
				}
			}
		}
		
		return _res;
		
	}
	
	
	
	/// <summary>
	/// Pawn test: a straight move needs an empty target and goes one rank, or two from the start
	/// rank with the square between empty; a diagonal move one rank forward needs an enemy on the
	/// target or the en passant square with an enemy host.
	/// </summary>
	int MovePawn(int _square1, int _square2) {
		int _side = board[_square1].side;
		int _res = 0; //0 - move unavailable; 1 - available, no capture; 2 - available, with capture;
		bool horizontal = false;
		int k = 1;
		string squareNameFrom = Num_to_Index(_square1);
		string squareNameTo = Num_to_Index(_square2);
		
		int allow_step = 1;
		if (_side == 1 && squareNameFrom.Substring(1,1) == "2" && squareNameTo.Substring(1,1) == "4") {
			allow_step = 2;
		}
		if (_side == -1 && squareNameFrom.Substring(1,1) == "7" && squareNameTo.Substring(1,1) == "5") {
			allow_step = 2;
		}
		
		if (squareNameFrom.Substring(0,1) == squareNameTo.Substring(0,1)) {
			horizontal = true;
		}
		
		bool wrong_front = false;
		
		// White moves toward higher squares and black toward lower ones, so a move the other way
		// gives 0.
		if (_square1 > _square2) {
			k = -1;
		}
		
		if (_side == 1 && k == -1) {
			wrong_front = true;
		}
		
		if (_side == -1 && k == 1) {
			wrong_front = true;
		}
		
		if (!wrong_front) {
			if (horizontal) {
				if (board[_square2] == null) {
					// Rank distance; 12 (e2) to 28 (e4) gives 2, which needs allow_step 2 and an
					// empty square 20.
					int _move = Mathf.FloorToInt(Mathf.Abs(_square1 * 1f / 8f - _square2 * 1f / 8f));
					bool _available = true;
					
					if (_move < 3) {
						if (_move == 2) {
							if (_move <= allow_step) {
								if (board[_square1 + 8 * k] != null) {
									_available = false;
								}
							} else {
								_available = false;
							}
						}
						if (_available) {
							bool _allow_step = true;
							bool _capture_square = false;
							if (board[_square2] != null) {
								if (board[_square2].side == _side) {
									_allow_step = false;
								} else {
									_capture_square = true;
								}
							}
							
							if (_allow_step) {
								if (_capture_square) {
									_res = 2;
								} else {
									_res = 1;
								}
							}
						}
					}
				}
			} else {
				wrong_front = true;
				
				// White captures to +7 (up and left, not from the a-file) or +9 (up and right, not
				// from the h-file); black mirrors this with -7 not from h and -9 not from a, which
				// keeps captures from wrapping around the board edge.
				if (_side == 1) {
					if ((_square1 - _square2 == -7 && squareNameFrom.Substring(0,1) != "a") ||
					    (_square1 - _square2 == -9 && squareNameFrom.Substring(0,1) != "h")) {
						wrong_front = false;
					}
				} else 
					if (_side == -1) {
					if ((_square1 - _square2 == 7 && squareNameFrom.Substring(0,1) != "h") ||
					    (_square1 - _square2 == 9 && squareNameFrom.Substring(0,1) != "a")) {
						wrong_front = false;
					}
				}
				
				if (!wrong_front) {
					if (board[_square2] != null && board[_square2].side != _side) {
						_res = 2;
					}
					if (enpassant_square == _square2 && board[EnpassantGetHost()].side != _side)
					{
						_res = 2;
					}
				}
			}
		}
		return _res;
		
	}
	
	/// <summary>
	/// Diagonal test: the file and rank distances must be equal, and each square in between, one
	/// rank and one file at a time, must be empty. For example 2 (c1) to 29 (f4) is 3 by 3 and
	/// checks 11 and 20.
	/// </summary>
	int MoveBishop(int _square1, int _square2) {
		int _side = board[_square1].side;
		int _res = 0; //0 - move unavailable; 1 - available, no capture; 2 - available, with capture;
		int x_direct = 1;
		int y_direct = 1;
		string squareNameFrom = Num_to_Index(_square1);
		string squareNameTo = Num_to_Index(_square2);
		
		if (Rank_to_Digit(squareNameFrom.Substring(1,1)) > Rank_to_Digit(squareNameTo.Substring(1,1))) {
			y_direct = -1;
		}
		if (File_to_Digit(squareNameFrom.Substring(0,1)) > File_to_Digit(squareNameTo.Substring(0,1))) {
			x_direct = -1;
		}
		
		int X_shift = Mathf.Abs(File_to_Digit(squareNameFrom.Substring(0,1)) - File_to_Digit(squareNameTo.Substring(0,1)) );
		int Y_shift = Mathf.Abs(Rank_to_Digit(squareNameFrom.Substring(1,1)) - Rank_to_Digit(squareNameTo.Substring(1,1)) );
		
		if (X_shift == Y_shift) {
			int _move = X_shift;
			bool _available = true;
			
			for (int i = 1; i < _move; i++) {
				if (_available) {
					int _square = _square1 + i * y_direct * 8 + i * x_direct;
					if (board[_square] != null) {
						_available = false;
					}
				}
			}
			
			if (_available) {
				bool _empty_square = true;
				bool _capture_square = false;
				if (board[_square2] != null) {
					if (board[_square2].side == _side) {
						_empty_square = false;
					} else {
						_capture_square = true;
					}
				}
				
				if (_empty_square) {
					if (_capture_square) {
						_res = 2;
					} else {
						_res = 1;
					}
				}
			}
		}
		
		return _res;
		
	}
	
	/// <summary>
	/// Writes the full six-field FEN from the board and the state fields, walking ranks 8 down to 1
	/// and files a to h; a run of empty squares becomes one digit.
	/// </summary>
	string Board_to_Fen() {
		string _fen = string.Empty;
		string _piece_letter = string.Empty;
		int _fen_null_space = 0;
		for (int r = 8; r > 0; r--) {
			for (int f = 1; f < 9; f++) {
				
				// Rank 8 file 1 maps to 56, rank 1 file 8 to 7.
				int _square = r * 8 - 9 +f;
				if (board[_square] != null) {
					if (_fen_null_space != 0) {
						_fen += _fen_null_space.ToString();
						_fen_null_space = 0;
					}
					
					_piece_letter = board[_square].type.ToUpper();
					if (board[_square].side == -1) {
						_piece_letter = _piece_letter.ToLower();
					}
					_fen += _piece_letter;
				} else {
					_fen_null_space += 1;
				}
				
			}
			if (_fen_null_space != 0) {
				_fen += _fen_null_space.ToString();
				_fen_null_space = 0;
			}
			if (r != 1) {
				_fen += "/";
			}
		}
		
		
		string _side = "w";
		if (active_side == -1) {
			_side = "b";
		}
		
		// Castling letters appear in KQkq order, or - when none remain.
		string _castling_rights = "-";
		if (castling_black_kingside || castling_black_queenside || castling_white_kingside || castling_white_queenside) {
			_castling_rights = string.Empty;
			if (castling_white_kingside) {
				_castling_rights += "K";
			}
			if (castling_white_queenside) {
				_castling_rights += "Q";
			}
			if (castling_black_kingside) {
				_castling_rights += "k";
			}
			if (castling_black_queenside) {
				_castling_rights += "q";
			}
		}
		
		string _enpassant_square = "-";
		if (enpassant_square != -1) {
			_enpassant_square = Num_to_Index(enpassant_square);
		}
		
		string _half_move_clock = halfmove.ToString();
		string _full_move = fullmove.ToString();
		
		return _fen + " " + _side + " " + _castling_rights + " " + _enpassant_square + " " + _half_move_clock + " " + _full_move;
	}
	
	
	/// <summary>
	/// Reads a FEN into a new board: the placement field fills squares from 56 (a8) to the right,
	/// starting 8 lower after each rank, and the remaining fields set side to move, castling
	/// rights, en passant square and both clocks.
	/// </summary>
	void Fen_to_Board(string _fen) {
		board = new Piece[64];
		for (int i = 0; i < 64; i++) {
			board[i] = null;
		}
		int _square = 64 - 8;
		int _r = 0;
		int _currentFile = 0;
		int _pass = 1;
		bool _fenLoadOk = false;
		int indexStart = 0;
		bool _fenParseOk = false;
		bool skip_space = false;
		
		for (int i = 0; i < _fen.Length-1; i++) {
			if (_fenParseOk) {
					break;
			}
			if (skip_space) {
				_pass += 1;
				skip_space = false;
			}
			
			string _fen_char = _fen.Substring(i, 1);
			if (_fen_char != " " && _fen_char != "/" && _fen_char != "-") {
				if (!_fenLoadOk) {
					int _int_conv = 0;
					if (!int.TryParse(_fen_char, out _int_conv)) {
						board[_square] = CreatePiece(_fen_char);
						_square += 1;
						_currentFile += 1;
					} else {
						for (int _b = 0; _b < _int_conv; _b++) {
							board[_square] = null;
							_square += 1;
							_currentFile += 1;
						}
					}
					if (_currentFile == 8) {
						_currentFile = 0;
						_r += 1;
						// Start of the next rank down: after rank 8 it is 48 (a7), after rank 7 it
						// is 40.
						_square = 63 - 7 * (_r + 1) - _r;
						if (_r == 8) {
							_fenLoadOk = true;
							// Points past the space to the side letter, which the next loop step
							// reaches and handles in the else branch.
							indexStart = i + 2;
						}
					}
				} else {
					if (_fen_char == "w") {
						active_side = 1;
					}
					if (_fen_char == "b") {
						active_side = -1;
					}
					
					// Skips the side letter and its space to reach the castling field; the loop
					// stops after reading the space, leaving indexStart at the en passant field.
					indexStart += 2;
					string _char = string.Empty;
					for (; ! (_char == " "); indexStart ++) {
						if (indexStart >= _fen.Length-1) break;
						_char = _fen.Substring(indexStart, 1);
						if (_char == "K") {
							castling_white_kingside = true;
						}
						if (_char == "Q") {
							castling_white_queenside = true;
						}
						if (_char == "k") {
							castling_black_kingside = true;
						}
						if (_char == "q") {
							castling_black_queenside = true;
						}
					}
					
					_char = _fen.Substring(indexStart, 1);
					// A square such as e3 sets enpassant_square to 20 and moves one extra
					// character; with - only the space is skipped.
					if (_char != "-") {
						enpassant_square = Index_To_Num(_fen.Substring(indexStart, 3));
						indexStart += 1;
					}


						indexStart = indexStart + 2;
						int indexhalfmove = indexStart;
						int indexhalfmove_2 = 1;
						// The halfmove field ends at the next space within 19 characters and the
						// fullmove field is the rest; the initial FEN gives 0 and 1.
						for (int j = 1; j < 20; j++) {
							if (_fen.Substring(indexhalfmove + j, 1) == " ") {
								indexhalfmove_2 = j;
								break;
							}
						}

						int indexfullmove = indexhalfmove + indexhalfmove_2 + 1;
						int indexfullmove_2 = _fen.Length - indexfullmove;
						halfmove = int.Parse(_fen.Substring(indexhalfmove, indexhalfmove_2));
						fullmove = int.Parse(_fen.Substring(indexfullmove, indexfullmove_2));
					
					
					
					_fenParseOk = true;
					
				}
			}
		}
		
	}
	
	/// <summary>
	/// A lowercase letter makes a black piece (-1); the type is always stored uppercase, with a
	/// fresh moves array.
	/// </summary>
	Piece CreatePiece(string _piece_type) {
		int _piece_color = 1;
		
		if (_piece_type != _piece_type.ToUpper()) {
			_piece_color = -1;
		}
		
		return new Piece {
			type = _piece_type.ToUpper(),
			side = _piece_color,
			moves = new int[64],
		};
	}
	
	string Digit_to_File(int file_num) {
		string fileLetter = string.Empty;
		switch (file_num)
		{
		case 1:
			fileLetter = "a";
			break;
		case 2:
			fileLetter = "b";
			break;
		case 3:
			fileLetter = "c";
			break;
		case 4:
			fileLetter = "d";
			break;
		case 5:
			fileLetter = "e";
			break;
		case 6:
			fileLetter = "f";
			break;
		case 7:
			fileLetter = "g";
			break;
		case 8:
			fileLetter = "h";
			break;
		}
		return fileLetter;
	}
	
	/// <summary>
	/// a to h give 1 to 8 in either case; anything else gives 0.
	/// </summary>
	int File_to_Digit(string file) {
		int fileDigit = 0;
		switch (file.ToLower())
		{
		case "a":
			fileDigit = 1;
			break;
		case "b":
			fileDigit = 2;
			break;
		case "c":
			fileDigit = 3;
			break;
		case "d":
			fileDigit = 4;
			break;
		case "e":
			fileDigit = 5;
			break;
		case "f":
			fileDigit = 6;
			break;
		case "g":
			fileDigit = 7;
			break;
		case "h":
			fileDigit = 8;
			break;
		}
		return fileDigit;
	}
	
	/// <summary>
	/// Anything that is not a number gives 0.
	/// </summary>
	int Rank_to_Digit(string rank) {
		int result = 0;
		int.TryParse(rank, out result);
		return result;
	}
	
	string Digit_to_Rank(int rank) {
		return rank.ToString();
	}
	
	/// <summary>
	/// Square number to name: the file is the number mod 8 and the rank the number div 8 plus 1, so
	/// 12 gives e2 and 63 gives h8; a negative number matches no file and yields only the rank 1.
	/// </summary>
	public string Num_to_Index(int _num) {
		int r = 1;
		int k = _num;
		while (k > 7) {
			k = k - 8;
			r++;
		}
		string sq_name_first = string.Empty;
		
		switch (k)
		{
		case 0:
			sq_name_first = "a";
			break;
		case 1:
			sq_name_first = "b";
			break;
		case 2:
			sq_name_first = "c";
			break;
		case 3:
			sq_name_first = "d";
			break;
		case 4:
			sq_name_first = "e";
			break;
		case 5:
			sq_name_first = "f";
			break;
		case 6:
			sq_name_first = "g";
			break;
		case 7:
			sq_name_first = "h";
			break;
		}
		
		return sq_name_first + r.ToString();
	}
	
	/// <summary>
	/// Name to square number, reading only the first two characters; e4 gives 4*8+5-8-1 = 28. An
	/// unknown file letter counts as 0, and int.Parse throws when the second character is not a
	/// digit.
	/// </summary>
	public int Index_To_Num(string _index) {
		string first = _index.Substring(0,1);
		string second = _index.Substring(1,1);
		
		int res_first = 0;
		switch (first.ToLower())
		{
		case "a":
			res_first = 1;
			break;
		case "b":
			res_first = 2;
			break;
		case "c":
			res_first = 3;
			break;
		case "d":
			res_first = 4;
			break;
		case "e":
			res_first = 5;
			break;
		case "f":
			res_first = 6;
			break;
		case "g":
			res_first = 7;
			break;
		case "h":
			res_first = 8;
			break;
		}
		
		int res_second = int.Parse(second);
		int result = res_second*8 + res_first - 8;
		return result - 1;
	}

	/// <summary>
	/// Right-aligns the number in len_const characters, one more for a negative signed value, and
	/// puts + before non-negative signed values; 5 with width 3 gives "+  5" and -1 gives "  -1".
	/// </summary>
	string StringFormat(int value, int len_const, bool signed)
	{
		string result = string.Empty;
		string valueConv = value.ToString();

		if (len_const != 0) {
			if (value < 0 && signed)
			{
				len_const += 1;
			}
			
			if (valueConv.Length < len_const) {
				for (int i = len_const - valueConv.Length; i > 0; i--) {
					result += " ";
				}
			}
		}
		result += valueConv;

		if (signed && value >= 0)
		{
			result = "+" + result;
		}

		return result;
	}

	/// <summary>
	/// Right-aligns text in len_const characters; a null value becomes empty through the
	/// concatenation.
	/// </summary>
	string StringFormat(string value, int len_const)
	{
		string result = string.Empty;
		string valueConv = value + string.Empty;
		
		if (len_const != 0) {
			if (valueConv.Length < len_const) {
				for (int i = len_const - valueConv.Length; i > 0; i--) {
					result += " ";
				}
			}
		}

		return result + valueConv;
	}

	string StringFormat(bool value)
	{
		string result = string.Empty;
		if (value){ result = "1";} else { result = "0";}
		return result;
	}

	/// <summary>
	/// Serialises every applied record into one string of padded fields in the order written here;
	/// StringFormat only pads, so a number or text longer than its width is not cut.
	/// </summary>
	public string GetMovesRecord()
	{
		string d = string.Empty;
		string instance = string.Empty;
		
		for (int i = 0; i < moverec_index; i++)
		{
			instance  = StringFormat(moverec[i].active_side, 0, true);
			instance += StringFormat(moverec[i].castling_type, 0, true);
			instance += StringFormat(moverec[i].enpassant_square, 3, true);
			instance += StringFormat(moverec[i].sq_from1, 3, true);
			instance += StringFormat(moverec[i].sq_to1, 3, true);
			instance += StringFormat(moverec[i].sq_from2, 3, true);
			instance += StringFormat(moverec[i].sq_to2, 3, true);
			instance += StringFormat(moverec[i].pgn_record, 6);
			instance += StringFormat(moverec[i].fen_record, 64);
			instance += StringFormat(moverec[i].piece_captured_type, 1);
			instance += StringFormat(moverec[i].enpassant_capture_host, 3, true);
			instance += StringFormat(moverec[i].pawn_promotion, 1);
			instance += StringFormat(moverec[i].castling_white_queenside);
			instance += StringFormat(moverec[i].castling_white_kingside);
			instance += StringFormat(moverec[i].castling_black_queenside);
			instance += StringFormat(moverec[i].castling_black_kingside);						
			instance += StringFormat(moverec[i].fullmove, 3, false);
			instance += StringFormat(moverec[i].halfmove, 3, false);
			instance += StringFormat(moverec[i].playerSide, 3, true);
			
			d += instance;
		}
		return d;
	}

	/// <summary>
	/// Leaving during an online game sends a draw_forced message.
	/// </summary>
	void OnApplicationQuit()
	{
		if (SessionManager.GetGameMode() == SessionManager.GameMode.Online) NetConnector.instance.TxMessage("draw_forced");
	}
}
