// The start's scenes, built in code because the scene files are not written: Application.LoadLevel(n)
// runs Build(n). 0: the consent screen and the objects that live across scenes; 1: the menus; 2: the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	// NGUI widgets live far from the board, so the board camera's rays never meet their colliders.
	static readonly Vector3 UiPos = new Vector3(0f, -5000f, 0f);
	/// <summary>
	/// Roots Persist made, kept in a static list across builds so a later scene 0 can tell whether
	/// they still exist.
	/// </summary>
	static readonly List<GameObject> persistent = new List<GameObject>();

	/// <summary>
	/// Empties the list without destroying anything, so the next scene 0 makes the persistent
	/// objects again.
	/// </summary>
	public static void Forget() { persistent.Clear(); }

	/// <summary>
	/// Counts every Build call, an unknown level included.
	/// </summary>
	public static int builds;

	public static void Build(int level)
	{
		builds++;
		// Only levels 0 to 2 exist; any other is logged and builds nothing.
		if (level == 0) BuildConsent();
		else if (level == 1) BuildMenu();
		else if (level == 2) BuildGame();
		else Debug.LogError("host: no scene " + level);
	}

	// ---------------------------------------------------------------- scene 0
	static void BuildConsent()
	{
		Filler s = new Filler();
		// The set counts as alive only when the list is non-empty and none of its objects has been
		// destroyed; one destroyed object makes the whole set be built again.
		bool alive = persistent.Count > 0;
		foreach (GameObject g in persistent) if (g == null) alive = false;
		if (!alive)
		{
			// Made once: they DontDestroyOnLoad themselves; a second scene 0 does not make them again.
			persistent.Clear();
			// Each persistent root sits at the origin, not at UiPos, and is listed in own, so Ref
			// can point other fields at it.
			Persist<SessionManager>(s);
			// The translations text comes from Resource, empty when the file is not found.
			Persist<LangInternational>(s).strings_xml = new TextAsset(Resource("strings.xml"));
			Persist<AdManager>(s);
			Persist<NetConnector>(s);
			Persist<NetworkManager>(s);
			Persist<RFC_Manager>(s);
			Persist<PhotonNetworkManager>(s).GetComponent<PhotonView>().viewID = 1;
			Persist<ReplayManager>(s);
			// IsProject rejects this name, so Fill leaves its fields as they are.
			Persist<GoogleAnalytics>(s);
		}
		GameObject root = s.Root("ScreenPrivacyPolicy", UiPos);
		// Fields set on pp before Fill are kept, since Fill only fills null ones; it makes
		// placeholders for the rest.
		ScreenPrivacyPolicy pp = s.Own<ScreenPrivacyPolicy>(root);
		pp.load_screen = Filler.Child(root, "load_screen");
		Text(pp.load_screen, "<loading>");
		pp.pp_screen = Filler.Child(root, "pp_screen");
		Text(pp.pp_screen, "<privacy_policy>");
		Text(pp.pp_screen, "<policy_text>");
		Button(pp.pp_screen, "btn_accept", pp, "OnBtnAccept", "<policy_accept>");
		Button(pp.pp_screen, "btn_reject", pp, "OnBtnReject", "<reject>");
		pp.notaccepted_screen = Filler.Child(root, "notaccepted_screen");
		Text(pp.notaccepted_screen, "<policy_not_accepted>");
		Button(pp.notaccepted_screen, "btn_back", pp, "OnBtnBack", "<back>");
		Button(pp.notaccepted_screen, "btn_exit", pp, "OnBtnExit", "<exit>");
		s.Fill();
		// The loading screen is hidden before activation, so it never shows at start; the other
		// two screens stay on.
		pp.load_screen.SetActive(false);
		s.Activate();
	}

	static T Persist<T>(Filler s) where T : Component
	{
		GameObject go = s.Root(typeof(T).Name, Vector3.zero);
		persistent.Add(go);
		return s.Own<T>(go);
	}

	// ---------------------------------------------------------------- scene 1
	static void BuildMenu()
	{
		Filler s = new Filler();
		GameObject sys = s.Root("_System", Vector3.zero);
		sys.tag = "_System";
		// The colour manager sits on the tagged _System object, where Dressing later fetches it.
		s.Own<ColorManager>(sys);

		// The fly-by camera over a demo board (the board's squares only; its script stays off).
		GameObject demo = s.Root("DemoBoard", Vector3.zero);
		// Added directly, not through Own, so Fill never touches it and Ref never offers it;
		// BoardVisual being a scene-only type, other BoardVisual fields in this scene stay null.
		BoardVisual demoBoard = demo.AddComponent<BoardVisual>();
		demoBoard.enabled = false;
		demoBoard.square_positions = Board.Squares();
		GameObject fly = s.Root("CamDemoFly", Vector3.zero);
		CamDemoFly cdf = s.Own<CamDemoFly>(fly);
		GameObject cam = Filler.Child(fly, "MenuCamera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// The camera sits 3 units above the fly object, turned 30 degrees down.
		cam.transform.localPosition = new Vector3(0f, 3f, 0f);
		cam.transform.localEulerAngles = new Vector3(30f, 0f, 0f);
		cdf.boardVisual = demoBoard;
		cdf.cam = cam.transform;
		// The fly starts fading 2 units before its target and jumps on 0.5 later (the squares are 1 unit wide; a pass is 4.2).
		cdf.border = 2f;

		// The screens come before the manager, so their scripts start before MenuManager.Start hides them.
		GameObject ui = s.Root("UI Root", UiPos);
		GameObject menus = Filler.Child(ui, "Menus");
		MenuManager mm = s.Own<MenuManager>(Filler.Child(ui, "MenuManager"));
		// Screen i takes enum name i + 1 and menu id i + 1, skipping the enum's first name; e.g.
		// sc[0] gets the second name and id 1, sc[10] the twelfth name and id 11.
		string[] names = Enum.GetNames(typeof(MenuManager.MenuName));
		mm.menuScreen = new MenuScreen[11];
		GameObject[] sc = new GameObject[11];
		for (int i = 0; i < 11; i++)
		{
			sc[i] = Filler.Child(menus, names[i + 1]);
			// The panel is added before the MenuScreen so ms.panel can point at it.
			UIPanel panel = sc[i].AddComponent<UIPanel>();
			MenuScreen ms = s.Own<MenuScreen>(sc[i]);
			ms.menu_id = (MenuManager.MenuName)(i + 1);
			ms.panel = panel;
			// menuScreen is listed in Empty, so Fill keeps these eleven entries as built.
			mm.menuScreen[i] = ms;
		}
		// The main menu and the language screen have their own buttons in place of back and forward.
		mm.menuScreen[0].button_back_available = mm.menuScreen[0].button_forward_available = false;
		mm.menuScreen[6].button_back_available = mm.menuScreen[6].button_forward_available = false;
		// A replay is picked from its row; the replays screen has no forward button.
		mm.menuScreen[10].button_forward_available = false;
		// Online play starts from a request or automatch; the lobby has no forward button.
		mm.menuScreen[3].button_forward_available = false;

		// Each menu script shares its screen's object with the MenuScreen; the index order matches
		// the titles in Titles.
		MenuMain main = s.Own<MenuMain>(sc[0]);
		main.panel_root = mm.menuScreen[0].panel;
		MenuGame game = s.Own<MenuGame>(sc[1]);
		MenuAI ai = s.Own<MenuAI>(sc[2]);
		MenuOnline online = s.Own<MenuOnline>(sc[3]);
		MenuSettings settings = s.Own<MenuSettings>(sc[4]);
		s.Own<MenuUserInfo>(sc[5]);
		MenuInitialSettings lang = s.Own<MenuInitialSettings>(sc[6]);
		s.Own<MenuTimeControl>(sc[7]);
		MenuAutomatch am1 = s.Own<MenuAutomatch>(sc[8]);
		MenuAutomatch2 am2 = s.Own<MenuAutomatch2>(sc[9]);
		MenuReplay replay = s.Own<MenuReplay>(sc[10]);
		ScrollManager scroll = s.Own<ScrollManager>(Filler.Child(sc[3], "scroll"));

		// Language screen: a pending state, then one button per language with its "lang_lable".
		lang.root_Pending = Filler.Child(sc[6], "root_Pending");
		Text(lang.root_Pending, "<please_wait>");
		lang.root_LangSelect = Filler.Child(sc[6], "root_LangSelect");
		// Listed in Empty, so Fill keeps this array; the buttons get no text, so "lang_lable" is
		// each one's only label.
		lang.buttons = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			lang.buttons[i] = Button(lang.root_LangSelect, "lang_" + i, lang, "OnButtonLang", null).gameObject;
			Label(lang.buttons[i], "lang_lable", string.Empty);
		}

		// Lobby: player rows whose button sits two levels below the row, the request popups.
		scroll.sys = sc[3];
		// Only this entry's button names a target, the lobby's MenuOnline; the popup and automatch
		// entries pass null, so Click gives them a message with no target.
		scroll.pfb_playerEntry = Entry(s, scroll.gameObject, "pfb_playerEntry", sc[3]);
		GameObject rx = Filler.Child(mm.gameObject, "requsetPlay_Rx");
		// Fx_PanelAlpha and mItem_Modes are parts: filled, but never the answer to another field's
		// search.
		mm.requsetPlay_Rx = s.Part<Fx_PanelAlpha>(rx);
		scroll.pfb_playerEntry_rx = Entry(s, rx, "playerEntry_rx", null);
		Button(rx, "btn_accept", online, "RequetPlay_Rx_accept", "<accept>");
		Button(rx, "btn_cancel", online, "RequetPlay_Rx_cancell", "<reject>");
		GameObject tx = Filler.Child(mm.gameObject, "requsetPlay_Tx");
		mm.requsetPlay_Tx = s.Part<Fx_PanelAlpha>(tx);
		scroll.pfb_playerEntry_tx = Entry(s, tx, "playerEntry_tx", null);
		Button(tx, "btn_cancel", online, "RequetPlay_Tx_cancell", "<cancel>");
		online.requset_tx_mode = s.Part<mItem_Modes>(tx);
		// mode1 holds the waiting view, mode2 the declined one, each a single object with its
		// label.
		online.requset_tx_mode.mode1 = new[] { Filler.Child(tx, "mode_waiting") };
		Text(online.requset_tx_mode.mode1[0], "<waiting_opponent>");
		online.requset_tx_mode.mode2 = new[] { Filler.Child(tx, "mode_declined") };
		Text(online.requset_tx_mode.mode2[0], "<reject>");
		am2.entry = Entry(s, sc[9], "entry", null);

		// Replays: the row template that MenuReplay copies.
		replay.root_table = Filler.Child(sc[10], "root_table").transform;
		replay.entry_pfb = ReplayRow(replay);

		// Fill runs after every field set by hand, so those are kept; what follows works on
		// placeholders Fill made, reached through their fields.
		s.Fill();

		// What the inspector sets beyond the placeholders.
		mm.requsetPlay_Rx.panel_to_disable = mm.menuScreen[3].panel;
		mm.requsetPlay_Tx.panel_to_disable = mm.menuScreen[3].panel;
		// Popups and extra panels are switched off before Activate, so none shows when the menu
		// starts.
		rx.SetActive(false);
		tx.SetActive(false);
		mm.ExitPanel.SetActive(false);
		mm.ExitPanel.AddComponent<QuitOnEscapeOrBack>();
		mm.panel_RateGame.SetActive(false);
		mm.load_level_screen.SetActive(false);
		mm.panel_LangSelect.SetActive(false);
		mm.back_button.gameObject.SetActive(false);
		Text(mm.load_level_screen, "<loading>");
		Text(mm.ExitPanel, "<exit_question>");
		Button(mm.ExitPanel, "btn_yes", mm, "OnButton_Yes", "<yes>");
		Button(mm.ExitPanel, "btn_no", mm, "OnButton_No", "<no>");
		Text(mm.panel_RateGame, "<rate_game>");
		Button(mm.panel_RateGame, "btn_rate", mm, "OnButtonRateGame_Rate", "<rate_now>");
		Button(mm.panel_RateGame, "btn_later", mm, "OnButtonRateGame_Later", "<rate_later>");
		Button(mm.panel_RateGame, "btn_skip", mm, "OnButtonRateGame_Skip", "<rate_never>");
		Click(mm.tapToPlay, mm, "TapToPlayPanel");
		Text(mm.tapToPlay, "<tap_to_play>");
		// Every screen's back, forward, ok and cancel placeholder is wired to MenuManager, also on
		// screens that mark a button unavailable; cancel goes to the back handler.
		foreach (MenuScreen ms in mm.menuScreen)
		{
			Click(ms.button_back, mm, "OnButton_Back");
			Text(ms.button_back, "<back>");
			ms.button_back.AddComponent<BackButton>();
			Click(ms.button_forward, mm, "OnButton_Next");
			Text(ms.button_forward, "<next>");
			Click(ms.button_ok, mm, "OnButton_Ok");
			Text(ms.button_ok, "<ok>");
			Click(ms.button_ok_center, mm, "OnButton_Ok");
			Text(ms.button_ok_center, "<ok>");
			Click(ms.button_cancell, mm, "OnButton_Back");
			Text(ms.button_cancell, "<cancel>");
		}
		Button(sc[0], "btn_1P", mm, "OnButton_1P", "<play_1p>");
		Button(sc[0], "btn_2P", mm, "OnButton_2P", "<play_2p>");
		// The online button is the placeholder Fill made for main.button_online, so it is wired
		// here instead of made with Button.
		Click(main.button_online.gameObject, mm, "OnButton_Online");
		Text(main.button_online.gameObject, "<play_online>");
		Button(sc[0], "btn_replays", mm, "OnButton_Replays", "<replays>");
		Button(sc[0], "btn_settings", mm, "OnButton_Settings", "<settings>");
		// The exit button also carries a BackButton.
		Button(sc[0], "btn_exit", mm, "OnButton_Exit", "<exit>").gameObject.AddComponent<BackButton>();
		Button(sc[0], "btn_privacy", mm, "OnButtonPrivacyPolicy", "<privacy_policy>");
		Text(main.button_leaderboards.gameObject, "<leaderboard>");
		Text(main.loadGameIcon_1p, "<continue_game>");
		Text(main.loadGameIcon_2p, "<continue_game>");
		Text(online.status_searching, "<searching_opponent>");
		Click(online.btn_automatch.gameObject, mm, "OnButtonAutomatch");
		Text(online.btn_automatch.gameObject, "<automatch>");
		Text(online.chat_input.gameObject, "<chat>");
		Button(sc[4], "btn_profile", mm, "OnButtonProfileEdit", "<edit_profile>");
		Button(sc[4], "btn_leaderboard", settings, "OnButton_LederBoard", "<leaderboard>");
		Button(sc[4], "btn_reset", settings, "ResetSettings", "<reset_settings>");
		Text(settings.opt_soundVolume.gameObject, "<sound_volume>");
		Text(settings.opt_piecesSpeed.gameObject, "<pieces_speed>");
		Text(settings.opt_ShowMoves.gameObject, "<show_moves>");
		Text(settings.opt_CheckMoves.gameObject, "<check_moves>");
		Text(settings.opt_DoubleCklick.gameObject, "<double_click>");
		Text(settings.opt_Lang.gameObject, "<language>");
		Button(sc[10], "btn_next", replay, "OnBtnSlotNext", ">");
		Button(sc[10], "btn_prev", replay, "OnBtnSlotprew", "<");
		Button(sc[2], "btn_elo_plus", ai, "OnButton_eloPlus10", "+10");
		Button(sc[2], "btn_elo_minus", ai, "OnButton_eloMinus10", "-10");
		Text(ai.opt_aiMode[0].gameObject, "<ai_local>");
		Text(ai.opt_aiMode[1].gameObject, "<ai_online>");
		Text(ai.optBox_ai_default, "<level>");
		Text(ai.optBox_ai_online, "<rating>");
		Text(ai.optBox_ai_online_pending, "<please_wait>");
		// opt_side 0 (random), 1 (white), -1 (black) on toggles 0, 1, 2.
		Text(game.opt_color[0].gameObject, "<random>");
		Text(game.opt_color[1].gameObject, "<white>");
		Text(game.opt_color[2].gameObject, "<black>");
		Text(game.opt_style_board[0].gameObject.transform.parent.gameObject, "<board_style>");
		Text(game.opt_style_pieces[0].gameObject.transform.parent.gameObject, "<pieces_style>");
		// menuUserInfo was filled by Ref with the MenuUserInfo on screen 5, the only one in own;
		// menuTimeControl was filled the same way.
		MenuUserInfo user = mm.menuUserInfo;
		Text(user.input_name.gameObject, "<player_name>");
		Text(user.opt_gender[0].gameObject, "<male>");
		Text(user.opt_gender[1].gameObject, "<female>");
		Text(user.opt_flag.gameObject, "<country>");
		user.opt_flag.items.AddRange(new[] { "US", "RU", "CN", "DE", "FR", "GB" });
		Text(user.opt_city.gameObject, "<share_city>");
		MenuTimeControl time = mm.menuTimeControl;
		Text(time.opt_time_limit.gameObject, "<total_time>");
		Text(time.opt_time_movemax.gameObject, "<time_per_move>");
		Text(am1.elo_slider_min.gameObject, "<opponent_rating>");
		Text(am1.lanStability_slider.gameObject, "<connection>");
		Dynamic(am1.lbl_time_vaue[0], "<minutes>");
		Dynamic(am1.lbl_time_vaue[1], "<minutes>");
		Dynamic(am1.lbl_elo, "<rating>");
		Dynamic(am1.lbl_lanStability, "<connection>");
		Text(am2.lbPcount.gameObject.transform.parent.gameObject, "<players_online>");
		Button(sc[9], "btn_cancel", mm, "OnButton_Back", "<cancel>");
		// Groups 1 to 5 keep the option sets apart, since a toggle switches off only others of its
		// group; gender uses group 6 with no handler.
		Changes(game.opt_color, game, "ColorChanged", 1);
		Changes(game.opt_style, game, "StyleChanged", 2);
		Changes(game.opt_style_board, game, "StyleBoardChanged", 3);
		Changes(game.opt_style_pieces, game, "StylePiecesChanged", 4);
		Changes(ai.opt_aiMode, ai, "OnSwitch_AI", 5);
		foreach (UIToggle t in user.opt_gender) t.group = 6;
		// The time sliders are arrays and each elo slider a single field wrapped in one; min
		// sliders call OnValueChangeMin, max ones OnValueChangeMax.
		Changes(am1.time_slider_min, am1, "OnValueChangeMin");
		Changes(new[] { am1.elo_slider_min }, am1, "OnValueChangeMin");
		Changes(am1.time_slider_max, am1, "OnValueChangeMax");
		Changes(new[] { am1.elo_slider_max }, am1, "OnValueChangeMax");
		// Lobby chat: the input on the chat collider's object.
		Chat(online.chat_input.gameObject, true);
		// Titles adds each title as its screen's last child, which Dressing relies on, so it runs
		// after everything else put on the screens and before Dressing.
		Titles(sc);
		Dressing(sys.GetComponent<ColorManager>(), online, lang, sc);
		s.Activate();
	}

	// The screens' titles, in MenuName order.
	static void Titles(GameObject[] sc)
	{
		// Titles in screen order, eleven entries for the eleven screens.
		string[] titles = { "<main_menu>", "<new_game>", "<difficulty>", "<lobby>", "<settings>", "<profile>",
			"<choose_language>", "<time_control>", "<automatch>", "<searching_opponent>", "<replays>" };
		// Text names each title label after its word, so "<main_menu>" can be found by name later.
		for (int i = 0; i < sc.Length; i++) Text(sc[i], titles[i]);
	}

	/// <summary>What dresses the menus: the titles coloured for the side by ColorManager (labels in the code's own
	/// colours, dark for white, light for black), main-menu buttons popping in one after another and a sliding
	/// title, waiting dots, the lobby's turning globe.</summary>
	static void Dressing(ColorManager cm, MenuOnline online, MenuInitialSettings lang, GameObject[] sc)
	{
		// Three slots per side, all holding the same colour.
		cm.white_lable = new Color[3];
		cm.black_lable = new Color[3];
		for (int i = 0; i < 3; i++)
		{
			cm.white_lable[i] = new Color(0x45 / 255f, 0x38 / 255f, 0x28 / 255f);
			cm.black_lable[i] = new Color(0xD6 / 255f, 0xBD / 255f, 0x92 / 255f);
		}
		foreach (GameObject g in sc)
		{
			// The title, the last label Titles added.
			ColorItem c = g.transform.GetChild(g.transform.childCount - 1).gameObject.AddComponent<ColorItem>();
			c.lable = c.GetComponent<UILabel>();
			c.vignetting = new UISprite[0];
		}
		// "button_online" is the placeholder Fill made under MenuMain's object, named after its
		// field; the rest are Button children of the same screen.
		string[] buttons = { "button_online", "btn_1P", "btn_2P", "btn_replays", "btn_settings", "btn_exit", "btn_privacy" };
		for (int i = 0; i < buttons.Length; i++)
		{
			Fx_ScaleDelayed pop = sc[0].transform.Find(buttons[i]).gameObject.AddComponent<Fx_ScaleDelayed>();
			// id follows the list order, 0 to 6.
			pop.id = i;
			// The UIButton is already there from Click.
			pop.button_component = pop.GetComponent<UIButton>();
			pop.scale_dump = 8f;
			pop.time_offset = 0.05f;
		}
		GameObject title = sc[0].transform.Find("<main_menu>").gameObject;
		Fx_ScaleAnim grow = title.AddComponent<Fx_ScaleAnim>();
		grow.scale_initial = 0.5f;
		grow.scale_dump = 2f;
		Fx_PosAnim slide = title.AddComponent<Fx_PosAnim>();
		slide.pos_offset = new Vector3(0f, 40f, 0f);
		slide.pos_dump = 200f;
		// Added through the static Add, outside own and parts, so never filled; AnimatedDots gets
		// a UILabel from Add.
		Filler.Add(Filler.Child(lang.root_Pending, "dots"), typeof(AnimatedDots));
		Filler.Add(Filler.Child(online.status_searching, "dots"), typeof(AnimatedDots));
		GameObject globe = Filler.Child(sc[3], "globe");
		globe.AddComponent<fx_globe_rotation>();
		Filler.Child(globe, "ring").AddComponent<Fx_AxisRotate>();
	}

	static mItem_PlayerEntry Entry(Filler s, GameObject parent, string name, GameObject target)
	{
		GameObject e = Filler.Child(parent, name);
		mItem_PlayerEntry m = s.Part<mItem_PlayerEntry>(e);
		GameObject row = Filler.Child(e, "row");
		m.Background = row.AddComponent<UISprite>();
		UIButton b = Button(row, "btn", target != null ? target.GetComponent<MenuOnline>() : null, "RequetPlay_Tx", null);
		m.btn = b;
		// The collider is the one Add gave the UIButton; the message component exists only when
		// Click took the message path, else this is null.
		m.btn_coll = b.GetComponent<BoxCollider>();
		m.button_message = b.GetComponent<UIButtonMessage>();
		return m;
	}

	static GameObject ReplayRow(MenuReplay replay)
	{
		// The template is a child of root_table with empty labels for each side and the row.
		GameObject row = Filler.Child(replay.root_table.gameObject, "entry_pfb");
		Click(row, replay, "OnBtnEntry");
		foreach (string p in new[] { "p1", "p2" })
		{
			GameObject side = Filler.Child(row, p);
			foreach (string l in new[] { "elo_delta", "name", "loc", "time" }) Label(side, l, string.Empty);
			foreach (string sp in new[] { "flag", "BG", "icon_knight" }) Filler.Child(side, sp).AddComponent<UISprite>();
		}
		Label(row, "lbl_timestamp", string.Empty);
		Label(row, "item_num", string.Empty);
		Filler.Child(row, "versus_bg").AddComponent<UISprite>();
		return row;
	}

	// ---------------------------------------------------------------- scene 2
	static void BuildGame()
	{
		Filler s = new Filler();
		GameObject sys = s.Root("_System", Vector3.zero);
		sys.tag = "_System";
		// The game scene gets its own ColorManager on its own _System object.
		s.Own<ColorManager>(sys);
		ChessManager cm = s.Own<ChessManager>(s.Root("ChessManager", Vector3.zero));
		s.Own<PlayerTimeManager>(s.Root("PlayerTimeManager", Vector3.zero));
		s.Own<ValilManager>(s.Root("ValilManager", Vector3.zero));
		// The PGN text comes from Resource, empty when not found.
		s.Own<ChessUtils>(s.Root("ChessUtils", Vector3.zero)).pgn_data = new TextAsset(Resource("pgn.txt"));
		s.Own<c0_converted>(s.Root("c0_converted", Vector3.zero));
		s.Own<TouchManager>(s.Root("TouchManager", Vector3.zero));

		// Prefabs wait under an inactive object; copies of them are made active at the scene's root.
		GameObject prefabs = new GameObject("Prefabs");
		// Not a root of the filler, so Activate never switches it on and everything under it stays
		// inactive.
		prefabs.SetActive(false);
		GameInit gi = s.Own<GameInit>(s.Root("GameInit", Vector3.zero));
		// Three board sets of each kind, listed in Empty so Fill keeps them; the plain sets are
		// built for a turn of -90 degrees about x, the classic ones for none.
		gi.boardSet = new GameObject[3];
		gi.boardSet_classic = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			gi.boardSet[i] = BoardSet(prefabs, "boardSet_" + i, Quaternion.Euler(-90f, 0f, 0f));
			gi.boardSet_classic[i] = BoardSet(prefabs, "boardSet_classic_" + i, Quaternion.identity);
		}
		gi.piece_Rook = Pieces(s, prefabs, "Rook");
		gi.piece_Knight = Pieces(s, prefabs, "Knight");
		gi.piece_Bishop = Pieces(s, prefabs, "Bishop");
		gi.piece_King = Pieces(s, prefabs, "King");
		gi.piece_Queen = Pieces(s, prefabs, "Queen");
		gi.piece_Pawn = Pieces(s, prefabs, "Pawn");

		GameObject bvo = s.Root("BoardVisual", Vector3.zero);
		// The audio source goes on before the BoardVisual.
		bvo.AddComponent<AudioSource>();
		BoardVisual bv = s.Own<BoardVisual>(bvo);
		// speed_curve, being non-null, is left alone by Fill; the selection arrays match their
		// Lengths entries of 3, so Fill copies them unchanged.
		bv.speed_curve = new[] { Filler.Curve() };
		bv.fx_selection_move = new GameObject[3];
		bv.fx_selection_capture = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			bv.fx_selection_move[i] = Marker(prefabs, "fx_selection_move_" + i);
			bv.fx_selection_capture[i] = Marker(prefabs, "fx_selection_capture_" + i);
		}
		bv.pfb_fx_smokePuffs = Filler.Child(prefabs, "pfb_fx_smokePuffs");
		bv.env_grad = Filler.Child(bvo, "env_grad");
		Filler.AddRenderer(bv.env_grad);

		// Cameras: the rig turns to the side viewed; the orbit sits in it; the 3D camera looks at the board.
		GameObject rig = s.Root("CamRig", Vector3.zero);
		GameObject orbit = Filler.Child(rig, "DragMouseOrbit");
		DragMouseOrbit dmo = s.Own<DragMouseOrbit>(orbit);
		dmo.camRig = rig.transform;
		// Landscape distances are 12 and portrait ones 16 in all three layout modes; the position
		// arrays stay at zero.
		dmo.distance = 12f;
		dmo.speed_axis = 10f;
		dmo.layoutMode_pos = new Vector3[3];
		dmo.layoutMode_distance = new[] { 12f, 12f, 12f };
		dmo.layoutMode_pos_portrait = new Vector3[3];
		dmo.layoutMode_distance_portrait = new[] { 16f, 16f, 16f };
		dmo.layoutMode_distance_portrait_fixed = new Vector3[3];
		// The 3D cameras look 55 degrees down from 12 units; the 2D one looks straight down and is
		// orthographic.
		dmo.cam_3D = BoardCamera(orbit, "cam_3D", new Vector3(55f, 0f, 0f), 12f, false);
		dmo.cam_3D_FIXED = BoardCamera(orbit, "cam_3D_FIXED", new Vector3(55f, 0f, 0f), 12f, false);
		dmo.cam_2D = BoardCamera(orbit, "cam_2D", new Vector3(90f, 0f, 0f), 12f, true);
		dmo.cam_Demo = Filler.Child(orbit, "cam_Demo").transform;
		dmo.cam_Demo.gameObject.AddComponent<Camera>();

		GameObject ui = s.Root("UI Root", UiPos);
		// pmm.ui_root points at this UIRoot.
		UIRoot uiRoot = ui.AddComponent<UIRoot>();
		PlayMenuManager pmm = s.Own<PlayMenuManager>(Filler.Child(ui, "PlayMenuManager"));
		pmm.gameObject.AddComponent<AudioSource>();
		pmm.ui_root = uiRoot;
		ElementGameOver over = s.Own<ElementGameOver>(Filler.Child(ui, "panel_gameOver"));
		s.Own<SoundPanelFx>(Filler.Child(ui, "SoundPanelFx"));
		s.Own<ViewGroupButton>(Filler.Child(ui, "ViewGroupButton"));
		GameObject setGo = Filler.Child(ui, "panelSettings");
		pmm.panelSettings = setGo.AddComponent<UIPanel>();
		// The settings panel also carries a MenuSettings, owned so Fill fills it.
		s.Own<MenuSettings>(setGo);
		// The game panel holds the in-game buttons; each make-move button has a group of its own.
		GameObject gp = Filler.Child(pmm.gameObject, "panel_game");
		pmm.panel_game = gp.AddComponent<UIPanel>();
		pmm.button_moveUndo = Button(gp, "button_moveUndo", pmm, "OnButtonMoveUndo", "<undo>").gameObject;
		pmm.button_moveRedo = Button(gp, "button_moveRedo", pmm, "OnButtonMoveRedo", "<redo>").gameObject;
		pmm.button_MakeMove = new GameObject[2];
		for (int i = 0; i < 2; i++)
			pmm.button_MakeMove[i] = Button(Filler.Child(gp, "group_MakeMove_" + i), "button_MakeMove", pmm, "OnButtonMakeMove", "<make_move>").gameObject;
		Button(gp, "btn_pause", pmm, "OnButtonPause", "<pause>").gameObject.AddComponent<BackButton>();
		Button(gp, "btn_view_reset", pmm, "OnButtonViewReset", "<view_reset>");
		Button(gp, "btn_view_lock", pmm, "OnButtonViewLock", "<view_lock>");
		Button(gp, "btn_view_switch", pmm, "OnButtonViewSwitch", "<camera_3d>");
		pmm.chatBox = Filler.Child(pmm.gameObject, "chatBox");

		s.Fill();

		// The pause menu holds its online and offline button sets.
		pmm.gamePause_set_online.transform.parent = pmm.gamePause.transform;
		pmm.gamePause_set_offline.transform.parent = pmm.gamePause.transform;
		Text(pmm.gamePause, "<pause>");
		Button(pmm.gamePause, "btn_resume", pmm, "OnButtonResume", "<resume>");
		Button(pmm.gamePause_set_offline, "btn_restart", pmm, "OnButtonRestart", "<restart>");
		Button(pmm.gamePause_set_offline, "btn_save_exit", pmm, "OnButtonSaveAndExit", "<save_and_exit>");
		Button(pmm.gamePause_set_offline, "btn_resign", pmm, "OnButtonResign", "<resign>");
		Button(pmm.gamePause_set_offline, "btn_draw", pmm, "OnButtonDraw", "<draw>");
		// Each side's move timer sits in the element UpdateTurnInfo shows for the side to move; the view icons say what they show.
		for (int i = 0; i < 2; i++)
		{
			pmm.lbl_MoveMax[i].transform.parent = pmm.element_MoveMax[i].transform;
			pmm.lbl_MoveMax_compact[i].transform.parent = pmm.element_MoveMax_compact[i].transform;
		}
		// Plain labels say what each view icon shows.
		Label(pmm.sprite_lockView_Locked, "icon", "view locked");
		Label(pmm.sprite_lockView_Unlocked, "icon", "view unlocked");
		Label(pmm.sprite_viwSwitch_2d, "icon", "to 2D");
		Label(pmm.sprite_viwSwitch_3d, "icon", "to 3D");
		Label(pmm.icon_portrait, "icon", "to portrait");
		Label(pmm.icon_lanscape, "icon", "to landscape");
		Button(pmm.gamePause, "btn_settings", pmm, "OnButtonSettings", "<settings>");
		Button(pmm.gamePause, "btn_exit", pmm, "OnButtonExit", "<exit>");
		Button(pmm.gamePause_set_online, "btn_resign", pmm, "OnButtonResign", "<resign>");
		Click(pmm.button_offerDraw, pmm, "OnButtonOfferDraw");
		Text(pmm.button_offerDraw, "<offer_draw>");
		// The offer-draw button moves into the online set after its wiring.
		pmm.button_offerDraw.transform.parent = pmm.gamePause_set_online.transform;
		Text(pmm.gamePause_DrawRequest_out.gameObject, "<draw_offer_sent>");
		Button(pmm.gamePause_DrawRequest_out.gameObject, "btn_cancel", pmm, "OnButtonDrawCancel", "<cancel>");
		Text(pmm.gamePause_DrawRequest_in.gameObject, "<draw_offer_in>");
		Button(pmm.gamePause_DrawRequest_in.gameObject, "btn_accept", pmm, "OnButtonDrawAccept", "<accept>");
		Button(pmm.gamePause_DrawRequest_in.gameObject, "btn_reject", pmm, "OnButtonDrawReject", "<reject>");
		Text(pmm.gamePause_DrawRequest_reject.gameObject, "<draw_rejected>");
		Button(pmm.gamePause_RematchRequest_out.gameObject, "btn_cancel", pmm, "OnButtonRematchCancel", "<cancel>");
		Text(pmm.gamePause_RematchRequest_in.gameObject, "<rematch_offer_in>");
		Button(pmm.gamePause_RematchRequest_in.gameObject, "btn_accept", pmm, "OnButtonRematchAccept", "<accept>");
		Button(pmm.gamePause_RematchRequest_in.gameObject, "btn_reject", pmm, "OnButtonRematchReject", "<reject>");
		Text(pmm.gamePause_RematchRequest_reject.gameObject, "<rematch_rejected>");
		Button(pmm.panelSettings.gameObject, "btn_back", pmm, "OnButtonSettingsBack", "<back>");
		Text(pmm.panel_Promotion.gameObject, "<promotion>");
		Button(pmm.panel_Promotion.gameObject, "btn_Q", pmm, "OnButtonPromQ", "<queen>");
		Button(pmm.panel_Promotion.gameObject, "btn_N", pmm, "OnButtonPromN", "<knight>");
		Button(pmm.panel_Promotion.gameObject, "btn_R", pmm, "OnButtonPromR", "<rook>");
		Button(pmm.panel_Promotion.gameObject, "btn_B", pmm, "OnButtonPromB", "<bishop>");
		Button(pmm.pgn_Player.gameObject, "btn_back", cm, "OnButtonPgnBack", "<back>");
		Button(pmm.pgn_Player.gameObject, "btn_autoplay", cm, "OnButtonPgnAutoPlay", "<autoplay>");
		Button(pmm.pgn_Player.gameObject, "btn_next", cm, "OnButtonPgnNext", "<next>");
		// In a replay the pause button is the way out (OnButtonPause leaves the scene in PGN_replay).
		Button(pmm.pgn_Player.gameObject, "btn_exit", pmm, "OnButtonPause", "<exit>").gameObject.AddComponent<BackButton>();
		Text(over.gameObject, "<game_over>");
		Click(over.btn_saveReplay.gameObject, over, "OnBtnSaveReplay");
		Text(over.btn_saveReplay.gameObject, "<save_replay>");
		Click(over.btn_offerRematch.gameObject, pmm, "OnButtonRematchOffer");
		Text(over.btn_offerRematch.gameObject, "<rematch>");
		Click(over.btn_retake.gameObject, pmm, "OnButtonRestart");
		Text(over.btn_retake.gameObject, "<play_again>");
		// btn_undo is not in Lengths, so with no length of its own it gets two placeholders, both
		// wired to undo.
		foreach (UIButton b in over.btn_undo) { Click(b.gameObject, pmm, "OnButtonMoveUndo"); Text(b.gameObject, "<undo>"); }
		Button(over.gameObject, "btn_main_menu", pmm, "OnButtonExit", "<main_menu>");
		// These info fields are object arrays; each element gets the word.
		Words(over.info_Wins, "<you_win>");
		Words(over.info_Looses, "<you_lose>");
		Words(over.info_Draw, "<draw>");
		Words(over.info2_Checkmated, "<checkmate>");
		Words(over.info2_RESIGNED, "<resigned>");
		Words(over.info2_DISCONNECTED, "<disconnected>");
		Words(over.info2_TimeOver, "<time_over>");
		Words(over.info2_DrawByStalemate, "<stalemate>");
		// Single objects are wrapped in arrays to share Words.
		Words(new[] { over.info2_DrawByAgreement }, "<draw_agreement>");
		Words(new[] { over.info2_DrawBy50 }, "<draw_50_moves>");
		Words(new[] { over.info2_DrawByThreeFold }, "<draw_threefold>");
		Words(new[] { over.info2_DrawByInsufficient }, "<draw_insufficient>");
		Dynamic(over.infResigPanlty, "<resign_penalty>");
		Click(pmm.button_chat, pmm, "OnButtonChatBox");
		Text(pmm.button_chat, "<chat>");
		pmm.gameoverSoundFx.gameObject.AddComponent<AudioSource>();
		// Its panels are hidden; slots 0, 1 and 2 take the lose, draw and win words.
		foreach (GameObject g in pmm.gameoverSoundFx.panel) g.SetActive(false);
		Words(new[] { pmm.gameoverSoundFx.panel[0] }, "<you_lose>");
		Words(new[] { pmm.gameoverSoundFx.panel[1] }, "<draw>");
		Words(new[] { pmm.gameoverSoundFx.panel[2] }, "<you_win>");
		// The game's chat input is a new child of chatBox, sending non-global messages.
		Chat(Filler.Child(pmm.chatBox, "chat_input"), false);
		// Panels, popups, extra cameras and both make-move buttons are switched off before
		// Activate; cam_3D and cam_2D stay on.
		foreach (GameObject g in new[] { pmm.gamePause, pmm.chatBox, pmm.panel_Promotion.gameObject, pmm.pgn_Player.gameObject,
			pmm.panelSettings.gameObject, pmm.panel_screen_ads.gameObject, over.gameObject,
			pmm.gamePause_DrawRequest_out.gameObject, pmm.gamePause_DrawRequest_in.gameObject, pmm.gamePause_DrawRequest_reject.gameObject,
			pmm.gamePause_RematchRequest_out.gameObject, pmm.gamePause_RematchRequest_in.gameObject, pmm.gamePause_RematchRequest_reject.gameObject,
			dmo.cam_3D_FIXED.gameObject, dmo.cam_Demo.gameObject, dmo.camFadeSprite.gameObject, pmm.button_MakeMove[0], pmm.button_MakeMove[1] })
			g.SetActive(false);
		// The connection indicators sit in the roots that Init hides in a game off line; the names and move timers in
		// the players' panels, full or compact as the view mode shows them.
		for (int i = 0; i < 2; i++)
		{
			pmm.info_playername[i].transform.parent = pmm.element_PlayerStats[i].transform;
			pmm.element_MoveMax[i].transform.parent = pmm.element_PlayerStats[i].transform;
			pmm.info_playername_compact[i].transform.parent = pmm.element_PlayerStats_compact[i].transform;
			pmm.element_MoveMax_compact[i].transform.parent = pmm.element_PlayerStats_compact[i].transform;
			pmm.offlineIndicator[i].transform.parent = pmm.offlineIndicator_root[i].transform;
			pmm.offlineIndicator_compact[i].transform.parent = pmm.offlineIndicator_root_compact[i].transform;
		}
		s.Activate();
	}

	static GameObject BoardSet(GameObject parent, string name, Quaternion turn)
	{
		// Markers sit where they land once the copy is turned as BoardVisual.Init turns it.
		GameObject go = Filler.Child(parent, name);
		go.tag = "BoardSet";
		BoardPrefab bp = go.AddComponent<BoardPrefab>();
		bp.marker_sq_offset = Board.Offset;
		bp.marker_sq_master_A1 = Filler.Child(go, "marker_sq_master_A1").transform;
		// Stored with the inverse of the turn, so turning the set brings it back to Board.A1; for
		// Euler(-90, 0, 0), A1 (-3.5, 0, -3.5) is stored as (-3.5, 3.5, 0).
		bp.marker_sq_master_A1.localPosition = Quaternion.Inverse(turn) * Board.A1;
		bp.marker_sq_side_A1 = Filler.Child(go, "marker_sq_side_A1").transform;
		bp.marker_sq_side_A1.localPosition = Quaternion.Inverse(turn) * Board.SideA1;
		// Two side objects under each set.
		bp.board_side = new[] { Filler.Child(go, "board_side_0"), Filler.Child(go, "board_side_1") };
		return go;
	}

	static GameObject[] Pieces(Filler s, GameObject parent, string name)
	{
		GameObject[] set = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			set[i] = Filler.Child(parent, "piece_" + name + "_" + i);
			// Each copy has a "mesh" child holding only a renderer.
			Filler.AddRenderer(Filler.Child(set[i], "mesh"));
			// PieceObject is a part: filled, never handed to another field.
			s.Part<PieceObject>(set[i]);
		}
		return set;
	}

	static GameObject Marker(GameObject parent, string name)
	{
		GameObject go = Filler.Child(parent, name);
		Filler.AddRenderer(go);
		go.AddComponent<Animation>();
		return go;
	}

	static Transform BoardCamera(GameObject parent, string name, Vector3 euler, float distance, bool ortho)
	{
		GameObject go = Filler.Child(parent, name);
		go.tag = "MainCamera";
		Camera c = go.AddComponent<Camera>();
		c.orthographic = ortho;
		go.transform.localEulerAngles = euler;
		// The camera sits distance units back along its own view, so it looks at the parent's
		// origin; e.g. (55, 0, 0) at 12 gives about (0, 9.83, -6.88), and (90, 0, 0) at 12 gives
		// (0, 12, 0).
		go.transform.localPosition = Quaternion.Euler(euler) * new Vector3(0f, 0f, -distance);
		return go.transform;
	}

	// ---------------------------------------------------------------- widgets
	public static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel l = Filler.Child(parent, name).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	/// <summary>A label: "&lt;word&gt;" is a translated one (a LangItem named by its word id, in English
	/// until a language is set), other text a plain one.</summary>
	public static UILabel Text(GameObject parent, string text)
	{
		// Anything not starting "<", or shorter than three characters, is a plain label named
		// "lbl"; e.g. the "<" of btn_prev.
		if (!text.StartsWith("<") || text.Length < 3) return Label(parent, "lbl", text);
		// A word label is named after its word and shows the English text; the LangItem goes on
		// after the label.
		UILabel l = Label(parent, text, English(text));
		l.gameObject.AddComponent<LangItem>();
		return l;
	}

	static void Words(GameObject[] objects, string word)
	{
		foreach (GameObject g in objects) Text(g, word);
	}

	/// <summary>A LangItem whose code sets a prefix before its translated word.</summary>
	static void Dynamic(LangItem item, string word)
	{
		// The object takes the word as its name, and the label shows the English text until the
		// code adds its prefix.
		item.gameObject.name = word;
		item.dynamic_prefix = true;
		item.text_body = English(word);
		item.GetComponent<UILabel>().text = item.text_body;
	}

	/// <summary>
	/// Loaded once on first use and kept for every later build.
	/// </summary>
	static Dictionary<string, string> english;

	/// <summary>A word's English text in the translations file (the word itself when it is missing).</summary>
	static string English(string word)
	{
		if (english == null)
		{
			english = new Dictionary<string, string>();
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(Resource("strings.xml"));
			foreach (System.Xml.XmlNode item in doc.GetElementsByTagName("TranslationItem"))
			{
				// Each TranslationItem gives its word_id text as key and its translation's first
				// child's inner text as value; items lacking either, or with an empty translation,
				// are skipped, and a later duplicate replaces an earlier one.
				System.Xml.XmlNode id = item["word_id"], tr = item["translation"];
				if (id != null && tr != null && tr.FirstChild != null) english[id.InnerText] = tr.FirstChild.InnerText;
			}
		}
		string v;
		if (english.TryGetValue(word, out v)) return v;
		// A missing word is logged and shown as the word itself, brackets included.
		Debug.LogError("host: no word " + word + " in strings.xml");
		return word;
	}

	/// <summary>A button that sends method to target's object (with the button as argument, as UIButtonMessage does).</summary>
	public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method, string text)
	{
		GameObject go = Filler.Child(parent, name);
		Click(go, target, method);
		if (text != null) Text(go, text);
		// The UIButton Click added or found on the new child.
		return go.GetComponent<UIButton>();
	}

	/// <summary>Makes go a button calling method on target: through the button's onClick, or, for a method
	/// taking the clicked object (or a target set later), through a UIButtonMessage.</summary>
	public static void Click(GameObject go, MonoBehaviour target, string method)
	{
		UIButton b = Filler.Add(go, typeof(UIButton)) as UIButton;
		// Only a method taking a GameObject, or no target at all, goes through UIButtonMessage;
		// otherwise onClick calls the named method directly.
		MethodInfo mi = target != null ? target.GetType().GetMethod(method, new[] { typeof(GameObject) }) : null;
		if (target != null && mi == null)
		{
			// Every call adds another delegate, so wiring one object twice calls the method twice.
			EventDelegate.Add(b.onClick, new EventDelegate(target, method));
			return;
		}
		UIButtonMessage m = go.GetComponent<UIButtonMessage>();
		// An existing message component is reused, its target and function overwritten.
		if (m == null) m = Filler.Add(go, typeof(UIButtonMessage)) as UIButtonMessage;
		m.target = target != null ? target.gameObject : null;
		m.functionName = method;
	}

	/// <summary>A group of toggles (one on at a time) that tells target when one changes.</summary>
	static void Changes(UIToggle[] toggles, MonoBehaviour target, string method, int group)
	{
		foreach (UIToggle t in toggles)
		{
			// Same group on each toggle; every change, on or off, calls the method.
			t.group = group;
			EventDelegate.Add(t.onChange, Call(target, method));
		}
	}

	static void Changes(UISlider[] sliders, MonoBehaviour target, string method)
	{
		foreach (UISlider t in sliders) EventDelegate.Add(t.onChange, Call(target, method));
	}

	/// <summary>A chat input: what is submitted goes out through NetConnector (the lobby's chat is global).</summary>
	static void Chat(GameObject go, bool global)
	{
		UIInput input = Filler.Add(go, typeof(UIInput)) as UIInput;
		EventDelegate.Add(input.onSubmit, () =>
		{
			// The input is cleared whatever happens; an empty message, or no NetConnector
			// instance, sends nothing.
			string message = input.value;
			input.value = string.Empty;
			if (!string.IsNullOrEmpty(message) && NetConnector.instance != null) NetConnector.instance.ChatMessageSend(message, global);
		});
	}

	static EventDelegate Call(MonoBehaviour target, string method)
	{
		return new EventDelegate(target, method);
	}

	// ---------------------------------------------------------------- data
	/// <summary>A file of src/Resources: embedded in the program, or read beside the sources.</summary>
	public static string Resource(string name)
	{
		Assembly asm = typeof(Scenes).Assembly;
		foreach (string r in asm.GetManifestResourceNames())
		{
			// Embedded resource names carry a prefix, so a name matches by its "." + name ending
			// or exactly.
			if (!r.EndsWith("." + name) && r != name) continue;
			using (StreamReader sr = new StreamReader(asm.GetManifestResourceStream(r))) return sr.ReadToEnd();
		}
		// Failing that, each start directory and every parent up to the root is tried, under
		// src/Resources and main/src/Resources.
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				string[] tries = { Path.Combine(d.FullName, "src", "Resources", name), Path.Combine(d.FullName, "main", "src", "Resources", name) };
				foreach (string p in tries) if (File.Exists(p)) return File.ReadAllText(p);
			}
		}
		Debug.LogError("host: resource not found: " + name);
		// Found nowhere, the error is logged and an empty string returned.
		return string.Empty;
	}

	// ---------------------------------------------------------------- state
	/// <summary>True while a fade, a scene change, a camera move or a piece move is under way.</summary>
	public static bool Busy()
	{
		foreach (GameObject go in StandInPlayer.AllObjects())
		{
			// Destroyed and inactive objects never count.
			if (go == null || !go.activeInHierarchy) continue;
			// Any listed flag set on an enabled component makes the whole state busy; the first
			// one found ends the search.
			if (On(go.GetComponent<MenuScreen>(), "animate_fadesprite") || On(go.GetComponent<Fx_FadeSprite>(), "animation")
				|| On(go.GetComponent<Fx_ScaleDelayed>(), "animation")
				|| On(go.GetComponent<MenuManager>(), "loadgame_pending") || On(go.GetComponent<MenuManager>(), "screen_ads_pending")
				|| On(go.GetComponent<PlayMenuManager>(), "screen_ads_pending") || On(go.GetComponent<ChessManager>(), "turn_pending")
				|| On(go.GetComponent<BoardVisual>(), "piece_movement") || On(go.GetComponent<BoardVisual>(), "piece_animation_pending")
				|| On(go.GetComponent<DragMouseOrbit>(), "animation_active") || On(go.GetComponent<DragMouseOrbit>(), "camera_intro")
				|| CamSwitchPending(go.GetComponent<DragMouseOrbit>()))
				return true;
		}
		return false;
	}

	// A camera turn waits cam_delay before its fade starts (cam_Fade_target is -1 when none is due).
	static bool CamSwitchPending(DragMouseOrbit d)
	{
		// Only an enabled orbit counts; any value other than -1 means a switch is due.
		return d != null && d.enabled && (float)typeof(DragMouseOrbit).GetField("cam_Fade_target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d) != -1f;
	}

	static bool On(Behaviour b, string field)
	{
		// A missing or disabled component never counts as busy.
		return b != null && b.enabled && Flag(b, field);
	}

	public static bool Flag(object o, string field)
	{
		FieldInfo f = o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		// False when the field is missing or not a bool.
		return f != null && f.GetValue(o) is bool v && v;
	}
}

/// <summary>The board's geometry: squares of Offset from A1, the capture trays beside the board.</summary>
public static class Board
{
	public const float Offset = 1f;
	/// <summary>
	/// A1 is the first square's centre, so square centres run from -3.5 to 3.5 on both axes.
	/// </summary>
	public static readonly Vector3 A1 = new Vector3(-3.5f, 0f, -3.5f);
	public static readonly Vector3 SideA1 = new Vector3(4.5f, 0f, -2.5f);

	public static Vector3[] Squares()
	{
		Vector3[] v = new Vector3[64];
		// Square i lies on file i % 8 and rank i / 8, Offset apart from A1, just above the board;
		// e.g. i = 9 gives (-2.5, 0.01, -2.5), i = 63 gives (3.5, 0.01, 3.5).
		for (int i = 0; i < 64; i++) v[i] = new Vector3(A1.x + (i % 8) * Offset, 0.01f, A1.z + (i / 8) * Offset);
		return v;
	}
}
