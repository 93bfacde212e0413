using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Singleton that lives across scenes and holds the session: the game mode and side, the player's
/// identity, profile, statistics and rating, the settings and game options kept in PlayerPrefs, and
/// the values the game server hands out at registration. Most members are static, so callers reach
/// them as SessionManager.x; the online game info and the lobby channel need the instance.
/// </summary>
public class SessionManager : MonoBehaviour
{
	/// <summary>
	/// The names are written into the replay XML, so keep them and their order.
	/// </summary>
	public enum GameMode
	{
		Invalid,
		OneP,
		TwoP,
		Online,
		Loaded,
		Settings,
		EXIT,
		PGNPLAYER,
		PGN_Viewer,
		PGN_replay
	};

	public static SessionManager instance;

	/// <summary>
	/// One digit: the second character of id_session, which the other side reads back as
	/// PlayerData.gameversion.
	/// </summary>
	private const int game_version = 9;

	//IDENTITY
	public static string id_uniq;			// 4 characters from the device identifier
	public static string id_session;		// 4 characters, new each run: letter, game version, Tnet port id, Photon port id
	public static string idxuser;			// this install's id, made once per data folder
	public static int game_total_starts;	// program starts in this data folder
	private static int port_tnet;			// game port ids of this run, 0..4
	private static int port_photon;
	private static string ip_local;
	private static long t_session_start;

	//GAME
	private static GameMode game_mode;
	private static int side;
	public static bool game_in_progress;
	private static bool game_abandoned;
	public static bool gmaeOutcome_saved;
	private static int[] draw_offers;
	public static string p2_player_name;
	public static string flag_rand;
	public static string player_raw;
	public static string opponent_raw;
	public static string opponent_loc;
	public static int opponent_gamever;
	private static int opponent_elo;
	private static bool powersaving;
	private static bool ph_alternative;
	private static string automach_room;

	//GAME OPTIONS (PlayerPrefs)
	public static int opt_side;				// 0 random, 1 white, -1 black
	public static int style;				// colour set 0..2
	public static int style_board;			// 0 modern, 1 classic
	public static int style_pieces;			// 0 with gold accent, 1 single colour
	public static int defauilt_ai_level;	// local engine level 0..9
	public static int ai_elo;				// online engine strength 850..2400
	public static bool use_ai_online;
	public static int opt_time_limit;		// minutes
	public static int opt_time_move_incr;	// seconds
	private static int opt_time_movemax;	// minutes
	public static PlayerTimeManager.TimeControl timeControl_menu;	// the time-control menu's choice, offered in online requests
	public static int userInfo_done;

	//SETTINGS (PlayerPrefs)
	public static float pref_soundVolume;
	public static float pref_pieces_speed;
	public static int pref_pieces_showMoves;
	public static int pref_doubleCklick;
	public static int pref_checkMoves;
	public static int pref_cam_3dMode;
	public static int pref_cam_portraitMode;
	public static int pref_camSwichMode;
	private static int lang_selected;		// LangInternational.LangID, -1 before the first choice
	public static string lang;				// 3 letters, sent in the player's raw name

	//STATISTICS (PlayerPrefs)
	public static int elo;
	public static int elo_delta;
	public static int wins_online;
	public static int draws_online;
	public static int looses_online;
	private static int online_games_total;
	private static int online_games_ok;		// online games not lost by own disconnection or leaving

	//LOCATION (from the registration answer, kept in PlayerPrefs; no lookups of its own)
	private static string loc_code;
	private static string loc_city;
	private static Vector2 loc_latlong;
	private static bool loc_request_tried;

	//RATE NOTIFICATION AND CHAT BAN
	private static long rate_notification_time;	// absolute seconds when the prompt is due, -1 never
	private static long chat_ban_until;

	//SERVER-GIVEN VALUES
	public static bool registered;
	public static bool fb_disabled;
	public static bool chat_ingame_disabled;
	public static bool chat_sessioned_ban;
	public static int chat_useServerside;
	public static int nettype_priority;
	public static bool tn_separate_online_channel;
	public static int penalty_points;
	public static float automach_tWait;
	public static bool notificationRate_skipAds;
	private static float rate_notification_period;	// seconds
	private static float disconnection_timeout_self;
	private static float disconnection_timeout_opponent;
	private static float disconnection_timeout_tn;
	private static float backup_timeout;
	private static float time_startup_delay;
	private static int powersave_framerate;
	private static int lobby_chan_override;

	public static int ads_banner_enabled;
	public static int ads_fs1_enabled;
	public static int ads_fs1_type;
	public static bool ads_fs1_online_enabled;
	public static bool ads_fs1_cache_admob;
	public static bool ads_fs1_cache_unityAds;
	public static int ads_fs2_enabled;
	public static int ads_fs2_type;
	public static bool ads_fs2_beforeGO_enabled;
	public static bool ads_fs2_cache_admob;
	public static bool ads_fs2_cache_unityAds;
	public static float ads_fs_interval;			// minutes between fullscreen ads
	public static float ads_interestialLastTime;
	public static float ads_screen_timeMax;			// seconds the loading screen waits for an ad

	//ENGINE
	public static int engine_valil_ok;
	public static int engine_shredder_ok;
	public static int engine_default_overrideLevel;
	public static int engine_default_useEcho;

	private const int lobby_channel_default = 5;	// channels 1..4 are NetworkManager.channels
	private const float ip_await_max = 3f;
	private const int elo_k = 32;
	private const int elo_min = 100;
	private const int puser = 0;

	private QuariLin.OnlineGameInfo online_info;

	static SessionManager()
	{
		SetDefaults();
	}

	/// <summary>
	/// Every static value starts here, on first use and again when a new SessionManager wakes up,
	/// so a restarted program does not keep the last one's session.
	/// </summary>
	static void SetDefaults()
	{
		id_uniq = string.Empty;
		id_session = string.Empty;
		idxuser = string.Empty;
		game_total_starts = 0;
		port_tnet = 0;
		port_photon = 0;
		ip_local = string.Empty;
		t_session_start = GetAbsoluteTime();

		game_mode = GameMode.Invalid;
		side = 1;
		game_in_progress = false;
		game_abandoned = false;
		gmaeOutcome_saved = false;
		draw_offers = new int[2];
		p2_player_name = string.Empty;
		flag_rand = "_u";
		player_raw = string.Empty;
		opponent_raw = string.Empty;
		opponent_loc = string.Empty;
		opponent_gamever = 0;
		opponent_elo = 1200;
		powersaving = false;
		ph_alternative = false;
		automach_room = string.Empty;

		opt_side = 0;
		style = 0;
		style_board = 0;
		style_pieces = 0;
		defauilt_ai_level = 3;
		ai_elo = 1200;
		use_ai_online = false;
		opt_time_limit = 0;
		opt_time_move_incr = 0;
		opt_time_movemax = 0;
		timeControl_menu = new PlayerTimeManager.TimeControl(0, 0, 0);
		userInfo_done = 0;

		pref_soundVolume = 1f;
		pref_pieces_speed = 0.5f;
		pref_pieces_showMoves = 1;
		pref_doubleCklick = 0;
		pref_checkMoves = 0;
		pref_cam_3dMode = 1;
		pref_cam_portraitMode = 0;
		pref_camSwichMode = 0;
		lang_selected = -1;
		lang = LangCode(0);

		elo = 1200;
		elo_delta = 0;
		wins_online = 0;
		draws_online = 0;
		looses_online = 0;
		online_games_total = 0;
		online_games_ok = 0;

		loc_code = string.Empty;
		loc_city = string.Empty;
		loc_latlong = Vector2.zero;
		loc_request_tried = false;

		rate_notification_time = -1;
		chat_ban_until = 0;

		registered = false;
		fb_disabled = true;		// there is no Facebook sign-in here
		chat_ingame_disabled = false;
		chat_sessioned_ban = false;
		chat_useServerside = 0;
		nettype_priority = 0;
		tn_separate_online_channel = false;
		penalty_points = 0;
		automach_tWait = 0f;
		notificationRate_skipAds = true;
		rate_notification_period = 3 * 24 * 3600f;
		disconnection_timeout_self = 30f;
		disconnection_timeout_opponent = 40f;
		disconnection_timeout_tn = 10f;
		backup_timeout = 60f;
		time_startup_delay = 15f;
		powersave_framerate = 20;
		lobby_chan_override = 0;

		ads_banner_enabled = 1;
		ads_fs1_enabled = 1;
		ads_fs1_type = 1;
		ads_fs1_online_enabled = true;
		ads_fs1_cache_admob = true;
		ads_fs1_cache_unityAds = true;
		ads_fs2_enabled = 1;
		ads_fs2_type = 1;
		ads_fs2_beforeGO_enabled = false;
		ads_fs2_cache_admob = true;
		ads_fs2_cache_unityAds = true;
		ads_fs_interval = 2f;
		ads_interestialLastTime = -999f;
		ads_screen_timeMax = 3f;

		// The local engine plays every level until the server says its engines are up; meanwhile each
		// local move asks the server for a sign of life (the echo, -999), whose answer brings them back.
		engine_valil_ok = 0;
		engine_shredder_ok = 0;
		engine_default_overrideLevel = -1;
		engine_default_useEcho = -999;
	}

	void Awake()
	{
		// The first instance survives scene loads. Any later copy destroys its own GameObject.
		if (instance)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
		instance = this;

		SetDefaults();
		online_info = BlankOnlineGameInfo();

		InitIdentity();
		LoadSettings();
		LoadGameOptions();
		LoadStats();

		AudioListener.volume = pref_soundVolume;
	}

	void OnApplicationQuit()
	{
		// Quitting in the middle of an online game leaves it.
		if (game_in_progress && game_mode == GameMode.Online)
			OnGameDone(-1);
		SaveSettings();
	}

	//IDENTITY

	/// <summary>
	/// id_uniq comes from the device identifier, which is kept per data folder, so it stays the
	/// same between runs. id_session is new each run and carries the game version and this run's
	/// game port ids at the places NetConnector.NameToPlayerData reads them.
	/// </summary>
	static void InitIdentity()
	{
		id_uniq = HashToCode(SystemInfo.deviceUniqueIdentifier, 4);

		port_tnet = Random.Range(0, 5);
		port_photon = Random.Range(0, 5);
		char letter = (char)('A' + Random.Range(0, 26));
		id_session = letter.ToString() + game_version + port_tnet + port_photon;

		idxuser = PlayerPrefs.GetString("idxuser", string.Empty);
		if (string.IsNullOrEmpty(idxuser))
		{
			idxuser = System.Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("idxuser", idxuser);
		}

		game_total_starts = PlayerPrefs.GetInt("game_total_starts", 0) + 1;
		PlayerPrefs.SetInt("game_total_starts", game_total_starts);
		PlayerPrefs.Save();
	}

	static string HashToCode(string text, int length)
	{
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		byte[] hash;
		using (SHA256 sha = SHA256.Create())
		{
			hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
		}
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < length; i++)
		{
			sb.Append(chars[hash[i] % chars.Length]);
		}
		return sb.ToString();
	}

	public static string GetPlayerUniq()
	{
		return id_uniq + id_session;
	}

	public static string GetOtherUniq()
	{
		return GetOpponent().id_uniq ?? string.Empty;
	}

	/// <summary>
	/// Whole seconds from year 1 in local time: new DateTime(value * 10000000) gives the date back.
	/// </summary>
	public static long GetAbsoluteTime()
	{
		return System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;
	}

	public static string GetGameVersionCurrentFormatted(bool prefix)
	{
		string ver = game_version.ToString() + ".0";
		return prefix ? "v" + ver : ver;
	}

	/// <summary>
	/// service false: this run's game port id (0..4), which the opponent reads from id_session.
	/// service true: the port of the server's own services (registration, engine): -1, the Tnet
	/// main port that the lobby uses too, and this run's Photon region.
	/// </summary>
	public static int GetPortID(NetConnector.NetType nettype, bool service)
	{
		if (nettype == NetConnector.NetType.Photon)
		{
			return port_photon;
		}
		return service ? -1 : port_tnet;
	}

	public static void SetIP(string ip)
	{
		ip_local = ip ?? string.Empty;
	}

	public static string GetIP()
	{
		return ip_local;
	}

	/// <summary>
	/// The register request waits a little for the address lookup, but only while the location is
	/// unknown, since the address is sent only then.
	/// </summary>
	public static bool IpAwait()
	{
		if (GetLocationCode() != string.Empty) return false;
		return string.IsNullOrEmpty(ip_local) && GetAbsoluteTime() - t_session_start < ip_await_max;
	}

	//PROFILE (kept in PlayerPrefs; the profile screen sets it)

	public static string GetPlayerName(bool opponent)
	{
		if (opponent)
		{
			return (GetOpponent().name ?? string.Empty).Trim();
		}
		string name = PlayerPrefs.GetString("player_name", string.Empty).Trim();
		if (name == string.Empty)
		{
			name = "Player " + id_uniq;
		}
		return name;
	}

	/// <summary>
	/// 0 male, 1 female, -1 not given.
	/// </summary>
	public static int GetPlayerGender(bool opponent)
	{
		if (opponent)
		{
			return GetOpponent().gender;
		}
		return PlayerPrefs.GetInt("player_gender", -1);
	}

	/// <summary>
	/// A flag sprite name: the chosen flag, else the country of the location, else "_u".
	/// </summary>
	public static string GetFlagCode(bool opponent)
	{
		string code;
		if (opponent)
		{
			code = GetOpponent().flagCode;
		}
		else
		{
			code = PlayerPrefs.GetString("player_flag", string.Empty);
			if (string.IsNullOrEmpty(code))
			{
				code = GetLocationCode();
			}
		}
		if (string.IsNullOrEmpty(code))
		{
			code = "_u";
		}
		return code;
	}

	/// <summary>
	/// Whether the player shares the city. Off until the profile turns it on.
	/// </summary>
	public static bool GetCityState()
	{
		return PlayerPrefs.GetInt("player_city_share", 0) == 1;
	}

	public static void SetPlayerName(string name)
	{
		PlayerPrefs.SetString("player_name", name ?? string.Empty);
	}

	public static void SetPlayerGender(int gender)
	{
		PlayerPrefs.SetInt("player_gender", gender);
	}

	public static void SetFlagCode(string code)
	{
		PlayerPrefs.SetString("player_flag", code ?? string.Empty);
	}

	public static void SetCityState(bool share)
	{
		PlayerPrefs.SetInt("player_city_share", share ? 1 : 0);
	}

	//LOCATION

	public static bool IsLocAvailable()
	{
		return GetLocationCode() != string.Empty;
	}

	public static bool IsLocationRequestTried()
	{
		return loc_request_tried;
	}

	/// <summary>
	/// No lookup service is asked: the location comes only from the registration answer. The
	/// request is remembered as tried so the first-run screen does not wait for it again.
	/// </summary>
	public static void OnLocationRequest()
	{
		loc_request_tried = true;
		PlayerPrefs.SetInt("loc_request_tried", 1);
		PlayerPrefs.Save();
	}

	public static string GetLocationCode()
	{
		return loc_code;
	}

	public static string GetLocCity()
	{
		return loc_city;
	}

	public static Vector2 GetLocLatLong()
	{
		return loc_latlong;
	}

	/// <summary>
	/// Logs whether the located country has a language of its own.
	/// </summary>
	public static void CountryLangExistence()
	{
		if (!IsLocAvailable() || LangInternational.instance == null) return;
		SetLogScreen("COUNTRY_LANG_" + GetLocationCode() + "=" + LangInternational.instance.IsCountryCodeHasLang(GetLocationCode()));
	}

	//LANGUAGE

	static string LangCode(int lang_id)
	{
		switch ((LangInternational.LangID)lang_id)
		{
			case LangInternational.LangID.RU_RU: return "RUS";
			case LangInternational.LangID.CN_CN: return "CHI";
			default: return "ENG";
		}
	}

	public static bool IsLangNeedChange()
	{
		return lang_selected < 0;
	}

	public static int GetLangSelected()
	{
		return lang_selected < 0 ? 0 : lang_selected;
	}

	public static void SetLangSelected(int lang_id)
	{
		lang_selected = lang_id;
		lang = LangCode(lang_id);
		PlayerPrefs.SetInt("lang_selected", lang_id);
		PlayerPrefs.Save();
	}

	//GAME MODE AND SIDE

	public static GameMode GetGameMode()
	{
		return game_mode;
	}

	public static void SetGameMode(GameMode mode)
	{
		game_mode = mode;
	}

	public static int GetSide()
	{
		return side;
	}

	public static void SetSide(int _side)
	{
		side = _side;
	}

	public static int GetGameSetColorsId()
	{
		return Mathf.Clamp(style, 0, 2);
	}

	/// <summary>
	/// The piece models follow the board style: 0 modern, 1 classic.
	/// </summary>
	public static int GetGameSetPiecesId()
	{
		return Mathf.Clamp(style_board, 0, 1);
	}

	/// <summary>
	/// Turns the menus' choices into the session: the side (a random one for opt_side 0) and, for
	/// one player, the computer's name.
	/// </summary>
	public static void ApplyGameOptions()
	{
		if (opt_side == 0)
		{
			side = (Random.Range(0, 2) == 0) ? 1 : -1;
		}
		else
		{
			side = opt_side;
		}

		if (game_mode == GameMode.OneP)
		{
			if (use_ai_online)
				p2_player_name = "AI " + ai_elo + " elo";
			else
				p2_player_name = "AI level " + defauilt_ai_level;
		}
	}

	public static void SetTimer(int time_limit, int time_movemax, int time_move_incr)
	{
		opt_time_limit = time_limit;
		opt_time_movemax = time_movemax;
		opt_time_move_incr = time_move_incr;
	}

	public static int GetTimeMoveMax()
	{
		return opt_time_movemax;
	}

	//ONLINE GAME INFO

	static QuariLin.OnlineGameInfo BlankOnlineGameInfo()
	{
		QuariLin.OnlineGameInfo info = new QuariLin.OnlineGameInfo();
		info.player_opponent = new NetConnector.PlayerData();
		info.player_opponent.raw = string.Empty;
		info.player_opponent.lang = string.Empty;
		info.player_opponent.name = string.Empty;
		info.player_opponent.id_uniq = string.Empty;
		info.player_opponent.loc_city = string.Empty;
		info.player_opponent.flagCode = string.Empty;
		info.player_opponent.gender = -1;
		info.ph_server_id = string.Empty;
		info.ph_room_id = string.Empty;
		return info;
	}

	static NetConnector.PlayerData GetOpponent()
	{
		if (instance == null || instance.online_info == null || instance.online_info.player_opponent == null)
			return BlankOnlineGameInfo().player_opponent;
		return instance.online_info.player_opponent;
	}

	public QuariLin.OnlineGameInfo GetOnlineGameInfo()
	{
		return online_info;
	}

	public void SetOnlineGameInfo(QuariLin.OnlineGameInfo info)
	{
		online_info = info;
		NetConnector.PlayerData opp = GetOpponent();
		opponent_gamever = opp.gameversion;
		opponent_raw = opp.raw ?? string.Empty;
		opponent_loc = (opp.loc_city ?? string.Empty).Trim();
	}

	public static void SetOpponentElo(int _elo)
	{
		opponent_elo = _elo;
	}

	public int GetLobbyChannel()
	{
		return lobby_chan_override > 0 ? lobby_chan_override : lobby_channel_default;
	}

	public static void SetPhAlternative(bool state)
	{
		ph_alternative = state;
	}

	public static void SetRoomToJoinAutomach(string room)
	{
		automach_room = room ?? string.Empty;
	}

	//GAME FLOW

	public static void OnMainMenu()
	{
		game_in_progress = false;
		SaveSettings();

		// Back in the menus no game channel is needed; before registration this becomes REGISTER.
		if (NetConnector.instance != null)
			NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.DISCONNECTED);
	}

	/// <summary>
	/// Called by ChessManager when a game starts, also on a rematch or replay start. Clears the
	/// per-game values and moves the connection to what the game needs: the game's own channel
	/// online, the engine server for one player, none otherwise. A loaded game is a one-player or
	/// a two-player game by its save.
	/// </summary>
	public void OnGameStart()
	{
		draw_offers = new int[2];
		gmaeOutcome_saved = false;
		elo_delta = 0;
		game_abandoned = false;
		game_in_progress = game_mode == GameMode.OneP || game_mode == GameMode.TwoP || game_mode == GameMode.Online || game_mode == GameMode.Loaded;

		if (NetConnector.instance == null) return;

		player_raw = NetConnector.instance.RawPlayerName();

		bool one_player = game_mode == GameMode.OneP || (game_mode == GameMode.Loaded && PlayerPrefs.GetString("savegame_mode") == "OneP");

		if (game_mode == GameMode.Online)
			NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.Online);
		else if (one_player)
			NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.AICLOUD);
		else
			NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.DISCONNECTED);
	}

	/// <summary>
	/// Called at game over online, on leaving a game and on starting a replay; only the first call
	/// of a game counts. An online game left before its end counts as lost with the penalty, and,
	/// like losing by one's own disconnection, lowers the connection stability (GetLanp).
	/// </summary>
	public static void OnGameDone(int game_outcome)
	{
		if (!game_in_progress) return;
		game_in_progress = false;

		if (game_mode != GameMode.Online) return;

		ChessManager.GameCondition cond = ChessManager.GetGameConditions();
		if (cond == ChessManager.GameCondition.OK)
		{
			game_abandoned = true;
			game_outcome = -1;
		}

		online_games_total++;
		if (!game_abandoned && cond != ChessManager.GameCondition.PLAYER_DISCONNECTED)
			online_games_ok++;

		if (game_outcome > 0) wins_online++;
		else if (game_outcome < 0) looses_online++;
		else draws_online++;

		RatingStats(game_outcome, PenaltyCondition());
		SaveStats();
	}

	public static bool PenaltyCondition()
	{
		return game_mode == GameMode.Online && (game_abandoned || ChessManager.GetGameConditions() == ChessManager.GameCondition.PLAYER_RESIGNED);
	}

	/// <summary>
	/// Elo update for the game's outcome (1 win, 0 draw, -1 loss) against the opponent's rating,
	/// the online engine's strength, or the local level's (850..2400), less the penalty points
	/// when penalty is set. Applied once per game; returns the change.
	/// </summary>
	public static int RatingStats(int game_outcome, bool penalty)
	{
		if (gmaeOutcome_saved) return elo_delta;

		int opp = opponent_elo;
		if (game_mode == GameMode.OneP)
		{
			opp = use_ai_online ? ai_elo : 850 + Mathf.RoundToInt(Mathf.Clamp(defauilt_ai_level, 0, 9) * 1550f / 9f);
		}

		float expected = 1f / (1f + Mathf.Pow(10f, (opp - elo) / 400f));
		float score = (Mathf.Clamp(game_outcome, -1, 1) + 1) / 2f;
		int delta = Mathf.RoundToInt(elo_k * (score - expected));
		if (penalty && penalty_points > 0)
			delta -= penalty_points;

		int elo_new = Mathf.Max(elo + delta, elo_min);
		elo_delta = elo_new - elo;
		elo = elo_new;
		gmaeOutcome_saved = true;
		SaveStats();
		return elo_delta;
	}

	/// <summary>
	/// Percentage of online games not lost by own disconnection or leaving; 100 before any.
	/// </summary>
	public static int GetLanp()
	{
		if (online_games_total <= 0) return 100;
		return Mathf.RoundToInt(100f * online_games_ok / online_games_total);
	}

	public static int GetDrawOfferCount(bool incoming)
	{
		return draw_offers[incoming ? 1 : 0];
	}

	public static void AddDrawOffer(bool incoming)
	{
		draw_offers[incoming ? 1 : 0]++;
	}

	/// <summary>
	/// Lowers the frame rate while the board is idle.
	/// </summary>
	public static void SetGamePowersaving(bool state)
	{
		if (powersaving == state) return;
		powersaving = state;
		Application.targetFrameRate = state ? powersave_framerate : -1;
	}

	//TIMEOUTS

	public static float GetDisconnectionTimeoutSelf()
	{
		return disconnection_timeout_self;
	}

	public static float GetDisconnectionTimeoutOpp()
	{
		return disconnection_timeout_opponent;
	}

	public static float GetDisconnectionTimeoutTn()
	{
		return disconnection_timeout_tn;
	}

	public static float GetBackupTimeout()
	{
		return backup_timeout;
	}

	public static float GetTimeStartupDelay()
	{
		return time_startup_delay;
	}

	//CHAT

	public static void ChatBan(float period)
	{
		chat_ban_until = GetAbsoluteTime() + (long)period;
		PlayerPrefs.SetString("chat_ban_until", chat_ban_until.ToString());
		PlayerPrefs.Save();
	}

	public static bool GetChatBanState()
	{
		return GetAbsoluteTime() < chat_ban_until;
	}

	/// <summary>
	/// There are no developer accounts here.
	/// </summary>
	public static bool GetDeveloperState()
	{
		return false;
	}

	//RATE NOTIFICATION

	public static bool GetRateNotificationState()
	{
		return rate_notification_time >= 0 && GetAbsoluteTime() >= rate_notification_time;
	}

	/// <summary>
	/// periods -1: never ask again; n: ask again after n rate periods.
	/// </summary>
	public static void OnRateNotification(int periods)
	{
		if (periods < 0)
			rate_notification_time = -1;
		else
			rate_notification_time = GetAbsoluteTime() + (long)(periods * rate_notification_period);
		PlayerPrefs.SetString("rate_notification_time", rate_notification_time.ToString());
		PlayerPrefs.Save();
	}

	//PURCHASES, SIGN-IN, ANALYTICS

	/// <summary>
	/// Nothing buys or sets the paid version: the player is unpaid (0).
	/// </summary>
	public static int GetPuser()
	{
		return puser;
	}

	/// <summary>
	/// There is no store to buy from on this platform.
	/// </summary>
	public bool IsPurchasesAvailable()
	{
		return false;
	}

	public static int GetSignedIn()
	{
		return Social.localUser.authenticated ? 1 : 0;
	}

	/// <summary>
	/// Reports the rating (board 0) or the online wins (board 1) for the signed-in player.
	/// </summary>
	public static void LeaderboardScore(int board, bool show_ui)
	{
		if (!Social.localUser.authenticated) return;

		long score = (board == 0) ? elo : wins_online;
		string board_id = (board == 0) ? "leaderboard_elo" : "leaderboard_wins_online";
		Social.ReportScore(score, board_id, (bool ok) => Debug.Log("LeaderboardScore " + board_id + " " + score + " " + ok));
		if (show_ui)
			Social.ShowLeaderboardUI();
	}

	public static void SetLogScreen(string message)
	{
		if (GoogleAnalytics.instance) GoogleAnalytics.instance.LogScreen(message);
	}

	//SERVER REGISTRATION

	/// <summary>
	/// rdat is the server's RegisterData as JSON, field names as keys. A missing key reads as
	/// the C# default, so timeouts and periods are taken only when positive.
	/// </summary>
	public static void OnServerRegistered(string rdat, bool photon)
	{
		RegisterData rd;
		try
		{
			rd = JsonUtility.FromJson<RegisterData>(rdat);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("OnServerRegistered: unreadable data (" + e.Message + ")");
			return;
		}
		if (rd == null) return;

		Debug.Log("OnServerRegistered " + (photon ? "Photon" : "Tnet"));

		if (!string.IsNullOrEmpty(rd.server_main_ip) && NetworkManager.instance != null)
			NetworkManager.instance.SetServerIpPredefined(rd.server_main_ip, rd.server_backup_ip ?? string.Empty);

		chat_ingame_disabled = rd.chat_ingame_disabled;
		chat_sessioned_ban = rd.chat_sessioned_ban;
		chat_useServerside = rd.chat_useServerside;
		nettype_priority = rd.nettype_priority;
		tn_separate_online_channel = rd.tn_separate_online_channel;
		penalty_points = rd.penalty_points;
		automach_tWait = rd.automach_tWait;
		notificationRate_skipAds = rd.notificationRate_skipAds;
		if (rd.rate_notification_period > 0) rate_notification_period = rd.rate_notification_period;

		if (rd.disconnection_timeout_self > 0) disconnection_timeout_self = rd.disconnection_timeout_self;
		if (rd.disconnection_timeout_opponent > 0) disconnection_timeout_opponent = rd.disconnection_timeout_opponent;
		if (rd.backup_timeout > 0) backup_timeout = rd.backup_timeout;
		disconnection_timeout_tn = rd.disconnection_timeout_tn;
		if (rd.time_startup_delay >= 0) time_startup_delay = rd.time_startup_delay;
		if (rd.powersave_framerate > 0) powersave_framerate = rd.powersave_framerate;
		lobby_chan_override = rd.lobby_chan_override;

		ads_banner_enabled = rd.ads_banner_enabled;
		ads_fs1_enabled = rd.ads_fs1_enabled;
		ads_fs1_type = rd.ads_fs1_type;
		ads_fs1_cache_admob = rd.ads_fs1_cache_admob;
		ads_fs1_cache_unityAds = rd.ads_fs1_cache_unityAds;
		ads_fs2_enabled = rd.ads_fs2_enabled;
		ads_fs2_type = rd.ads_fs2_type;
		ads_fs2_beforeGO_enabled = rd.ads_fs2_beforeGO_enabled;
		ads_fs2_cache_admob = rd.ads_fs2_cache_admob;
		ads_fs2_cache_unityAds = rd.ads_fs2_cache_unityAds;
		// Both placements share one last-shown time, so one interval: the home transition's.
		if (rd.ads_fs1_interval >= 0) ads_fs_interval = rd.ads_fs1_interval;

		engine_shredder_ok = rd.engine_shredder_ok;
		engine_valil_ok = rd.engine_valil_ok;
		engine_default_overrideLevel = rd.engine_default_overrideLevel;

		if (!string.IsNullOrEmpty(rd.location_country))
		{
			loc_code = rd.location_country.Trim().ToUpper();
			loc_city = (rd.location_city ?? string.Empty).Trim();
			loc_latlong = new Vector2(rd.location_lat, rd.location_lon);
			PlayerPrefs.SetString("loc_code", loc_code);
			PlayerPrefs.SetString("loc_city", loc_city);
			PlayerPrefs.SetFloat("loc_lat", loc_latlong.x);
			PlayerPrefs.SetFloat("loc_lon", loc_latlong.y);
			PlayerPrefs.Save();
		}

		bool first = !registered;
		registered = true;

		if (first)
		{
			if (NetConnector.instance != null) NetConnector.instance.OnRegistered();
			if (MenuMain.instance) MenuMain.instance.OnClientRegister();
		}
	}

	//PERSISTENCE

	static void LoadSettings()
	{
		pref_soundVolume = PlayerPrefs.GetFloat("pref_soundVolume", pref_soundVolume);
		pref_pieces_speed = PlayerPrefs.GetFloat("pref_pieces_speed", pref_pieces_speed);
		pref_pieces_showMoves = PlayerPrefs.GetInt("pref_pieces_showMoves", pref_pieces_showMoves);
		pref_doubleCklick = PlayerPrefs.GetInt("pref_doubleCklick", pref_doubleCklick);
		pref_checkMoves = PlayerPrefs.GetInt("pref_checkMoves", pref_checkMoves);
		pref_cam_3dMode = PlayerPrefs.GetInt("pref_cam_3dMode", pref_cam_3dMode);
		pref_cam_portraitMode = PlayerPrefs.GetInt("pref_cam_portraitMode", pref_cam_portraitMode);

		lang_selected = PlayerPrefs.GetInt("lang_selected", -1);
		lang = LangCode(GetLangSelected());

		loc_code = PlayerPrefs.GetString("loc_code", string.Empty);
		loc_city = PlayerPrefs.GetString("loc_city", string.Empty);
		loc_latlong = new Vector2(PlayerPrefs.GetFloat("loc_lat", 0f), PlayerPrefs.GetFloat("loc_lon", 0f));
		loc_request_tried = PlayerPrefs.GetInt("loc_request_tried", 0) == 1;

		// The first start sets the rating prompt one period ahead.
		if (!PlayerPrefs.HasKey("rate_notification_time"))
		{
			rate_notification_time = GetAbsoluteTime() + (long)rate_notification_period;
			PlayerPrefs.SetString("rate_notification_time", rate_notification_time.ToString());
		}
		long.TryParse(PlayerPrefs.GetString("rate_notification_time"), out rate_notification_time);
		long.TryParse(PlayerPrefs.GetString("chat_ban_until", "0"), out chat_ban_until);
	}

	/// <summary>
	/// Keeps the settings screen's values, the in-game view choices, the language, the profile set
	/// through SetPlayerName and the others, and whether the profile was filled in.
	/// </summary>
	public static void SaveSettings()
	{
		PlayerPrefs.SetFloat("pref_soundVolume", pref_soundVolume);
		PlayerPrefs.SetFloat("pref_pieces_speed", pref_pieces_speed);
		PlayerPrefs.SetInt("pref_pieces_showMoves", pref_pieces_showMoves);
		PlayerPrefs.SetInt("pref_doubleCklick", pref_doubleCklick);
		PlayerPrefs.SetInt("pref_checkMoves", pref_checkMoves);
		PlayerPrefs.SetInt("pref_cam_3dMode", pref_cam_3dMode);
		PlayerPrefs.SetInt("pref_cam_portraitMode", pref_cam_portraitMode);
		if (lang_selected >= 0) PlayerPrefs.SetInt("lang_selected", lang_selected);
		PlayerPrefs.SetInt("userInfo_done", userInfo_done);
		PlayerPrefs.Save();
	}

	static void LoadGameOptions()
	{
		opt_side = PlayerPrefs.GetInt("opt_side", opt_side);
		style = PlayerPrefs.GetInt("style", style);
		style_board = PlayerPrefs.GetInt("style_board", style_board);
		style_pieces = PlayerPrefs.GetInt("style_pieces", style_pieces);
		defauilt_ai_level = PlayerPrefs.GetInt("defauilt_ai_level", defauilt_ai_level);
		ai_elo = PlayerPrefs.GetInt("ai_elo", ai_elo);
		use_ai_online = PlayerPrefs.GetInt("use_ai_online", 0) == 1;
		opt_time_limit = PlayerPrefs.GetInt("opt_time_limit", opt_time_limit);
		opt_time_movemax = PlayerPrefs.GetInt("opt_time_movemax", opt_time_movemax);
		opt_time_move_incr = PlayerPrefs.GetInt("opt_time_move_incr", opt_time_move_incr);
		timeControl_menu.time_limit = PlayerPrefs.GetInt("menu_time_limit", opt_time_limit);
		timeControl_menu.time_movemax = PlayerPrefs.GetInt("menu_time_movemax", opt_time_movemax);
		timeControl_menu.time_move_incr = PlayerPrefs.GetInt("menu_time_move_incr", opt_time_move_incr);
		userInfo_done = PlayerPrefs.GetInt("userInfo_done", 0);
		ApplyGameOptions();
	}

	/// <summary>
	/// time_control true takes the time-control menu's values as the game's time options first
	/// (two players and online); false keeps the time options as they are (one player, or an online
	/// game whose time the match set).
	/// </summary>
	public static void SaveGameOptions(bool time_control)
	{
		if (time_control)
		{
			SetTimer(timeControl_menu.time_limit, timeControl_menu.time_movemax, timeControl_menu.time_move_incr);
		}

		PlayerPrefs.SetInt("opt_side", opt_side);
		PlayerPrefs.SetInt("style", style);
		PlayerPrefs.SetInt("style_board", style_board);
		PlayerPrefs.SetInt("style_pieces", style_pieces);
		PlayerPrefs.SetInt("defauilt_ai_level", defauilt_ai_level);
		PlayerPrefs.SetInt("ai_elo", ai_elo);
		PlayerPrefs.SetInt("use_ai_online", use_ai_online ? 1 : 0);
		PlayerPrefs.SetInt("opt_time_limit", opt_time_limit);
		PlayerPrefs.SetInt("opt_time_movemax", opt_time_movemax);
		PlayerPrefs.SetInt("opt_time_move_incr", opt_time_move_incr);
		PlayerPrefs.SetInt("menu_time_limit", timeControl_menu.time_limit);
		PlayerPrefs.SetInt("menu_time_movemax", timeControl_menu.time_movemax);
		PlayerPrefs.SetInt("menu_time_move_incr", timeControl_menu.time_move_incr);
		PlayerPrefs.SetInt("userInfo_done", userInfo_done);
		PlayerPrefs.Save();
	}

	public static void SaveOptSide()
	{
		PlayerPrefs.SetInt("opt_side", opt_side);
		PlayerPrefs.Save();
	}

	static void LoadStats()
	{
		elo = PlayerPrefs.GetInt("elo", elo);
		wins_online = PlayerPrefs.GetInt("wins_online", 0);
		draws_online = PlayerPrefs.GetInt("draws_online", 0);
		looses_online = PlayerPrefs.GetInt("looses_online", 0);
		online_games_total = PlayerPrefs.GetInt("online_games_total", 0);
		online_games_ok = PlayerPrefs.GetInt("online_games_ok", 0);
	}

	static void SaveStats()
	{
		PlayerPrefs.SetInt("elo", elo);
		PlayerPrefs.SetInt("wins_online", wins_online);
		PlayerPrefs.SetInt("draws_online", draws_online);
		PlayerPrefs.SetInt("looses_online", looses_online);
		PlayerPrefs.SetInt("online_games_total", online_games_total);
		PlayerPrefs.SetInt("online_games_ok", online_games_ok);
		PlayerPrefs.Save();
	}
}
