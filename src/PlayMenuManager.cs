/*
 * Drives the in-game menu layer of a chess scene. It toggles NGUI panels for play, pause, draw and
 * rematch requests, promotion, game over and PGN replay, and forwards button presses to
 * ChessManager, BoardVisual, DragMouseOrbit, AdManager and NetConnector. Awake publishes a static
 * instance, and Init prepares buttons for the game mode and reapplies the stored orientation
 * before play. Each frame, Update formats both clocks, fades the game panel for two seconds after
 * OnGameOver and then shows the game-over panel. In this class a scene load happens only in Update
 * after AdsShowFullScreen, and restart_pending decides whether the current scene reloads or scene
 * 1 loads. Orientation and 2D/3D view live in SessionManager preferences, and the layout methods
 * read them back from there.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMenuManager : MonoBehaviour {

	/// <summary>
	/// Sets the singleton in Awake, so it exists before any Start runs. Also resets
	/// SessionManager.pref_camSwichMode to 0 on each scene load.
	/// </summary>
	void Awake()
	{
		instance = this;

		button_chat.SetActive(true);

		SessionManager.pref_camSwichMode = 0;
	}

	void Start()
	{
		// Finds the orientation button by its full hierarchy path under panel_game. If the path
		// does not match, Find returns null and the button is left as it is.
		Transform tr_orient = panel_game.transform.Find("Game_Panel/PanelRight/Group_popup/btn_Orient");

		if(tr_orient != null)
			tr_orient.gameObject.SetActive(false);
	}

	public static PlayMenuManager instance;

	public UIRoot ui_root;
	public UIAtlas atlas_flags;

	public float cam_2d_size_lanscape = 5.66f;
	public float cam_2d_size_portrait = 8.95f;

	public float cam_3d_offset_lanscape = 0f;
	public float cam_3d_offset_portrait = -8f;


	public BoardVisual boardVisual;
	public DragMouseOrbit dragMauseOrbit;
	public ChessManager chessManager;
	public MenuSettings menuSettings;
	public ColorManager colorManager;


	public float drawOffer_timeout = 20f;

	/// <summary>
	/// When true, Init turns camera dragging off. The lock sprites then show the state read back
	/// from dragMauseOrbit.drag_enabled.
	/// </summary>
	public bool settings_camLocked = true;

	public GameObject[] element_MoveMax;
	public GameObject[] element_MoveMax_compact;

	public UILabel[] lbl_MoveMax;
	public UILabel[] lbl_MoveMax_compact;

	public GameObject[] playerstats_root;
	public GameObject[] playerstats_root_compact;

	public GameObject[] offlineIndicator_root;
	public UISlider[] offlineIndicator;

	public GameObject[] offlineIndicator_root_compact;
	public UISlider[] offlineIndicator_compact;

	private float timer_disconnect_blink = 0.5f;


	public UIPanel panel_game,pgn_Player;
	public ElementGameOver panel_gameOver;
	public GameObject gamePause,gamePause_set_online,gamePause_set_offline,button_offerDraw;

	public UIPanel panelSettings;

	public UIPanel gamePause_DrawRequest_out,gamePause_DrawRequest_in,gamePause_DrawRequest_reject;
	public UIPanel gamePause_RematchRequest_out,gamePause_RematchRequest_in,gamePause_RematchRequest_reject;

	public UIPanel panel_Promotion;

	/// <summary>
	/// gameOverTimer starts the fade in Update. gameOver_Done stops it once GameOverMenu has run,
	/// and gameOver_time counts up toward gameOver_timeout seconds.
	/// </summary>
	private bool gameOver_Done = false;
	private bool gameOverTimer = false;
	private float gameOver_time = 0;
	private float gameOver_timeout = 2f;
	private float player_a_win_count = 0;

	public GameObject[] ui_3D_only;
	public GameObject[] ui_2D_only;

	public GameObject[] ui_LANSCAPE_only;
	public GameObject[] ui_PORTRAIT_only;

	public GameObject icon_portrait;
	public GameObject icon_lanscape;

	public GameObject sprite_lockView_Locked;
	public GameObject sprite_lockView_Unlocked;

	public GameObject sprite_viwSwitch_2d;
	public GameObject sprite_viwSwitch_3d;

	public GameObject button_moveUndo;
	public GameObject button_moveRedo;

	/// <summary>
	/// Holds two entries, each under its own container. Index 0 sits under the container shown in
	/// landscape and index 1 under the one shown in portrait, since SwitchOrient activates only the
	/// matching parent.
	/// </summary>
	public GameObject[] button_MakeMove;

	public GameObject button_chat;
	public GameObject button_cam2pMode;
	public GameObject[] button_cam2pMode_lables;

	private bool show_timer = true;

	public ViewGroupButton viewGroupButton;

	public GameObject pauseMenu_OfflineGroup;
	public GameObject pauseMenu_OnlineGroup;

	public SoundPanelFx gameoverSoundFx;

	/// <summary>
	/// Restart and rematch acceptance set this before OnButtonExit. Update reads it when the ad
	/// wait ends and reloads the current scene instead of loading scene 1.
	/// </summary>
	private bool restart_pending = false;

	public UISprite[] pgnPlayer_icon_play;
	public UISprite[] pgnPlayer_icon_pause;

	/// <summary>
	/// Prepares the UI for a new game from SessionManager state. Online games hide undo and redo,
	/// and show chat only when the opponent's game version is 2 or higher and in-game chat is not
	/// disabled. Move-limit elements, offline indicators and the chat box are reset, and the camera
	/// lock is applied. SwitchOrient is called forced with the stored preference, so the saved
	/// orientation is reapplied rather than toggled. Index 0 and 1 of each paired array must exist.
	/// </summary>
	public void Init()
	{
		chatbox_textList.Clear();

		button_chat.SetActive(false);

		if(SessionManager.GetGameMode()==SessionManager.GameMode.Online){

			button_moveUndo.SetActive(false);
			button_moveRedo.SetActive(false);

			if(SessionManager.opponent_gamever>=2){
				if(SessionManager.chat_ingame_disabled==false){
					button_chat.SetActive(true);
				}
			}

			pauseMenu_OfflineGroup.SetActive(false);
			pauseMenu_OnlineGroup.SetActive(true);

		}else{
			pauseMenu_OfflineGroup.SetActive(true);
			pauseMenu_OnlineGroup.SetActive(false);
		}

		button_cam2pMode.SetActive(false);

		element_MoveMax[0].SetActive(false);
		element_MoveMax[1].SetActive(false);

		element_MoveMax_compact[0].SetActive(false);
		element_MoveMax_compact[1].SetActive(false);

		dragMauseOrbit.CamEnable( !settings_camLocked );
		sprite_lockView_Locked.SetActive( dragMauseOrbit.drag_enabled == false );
		sprite_lockView_Unlocked.SetActive( dragMauseOrbit.drag_enabled == true );

		SwitchOrient(true, SessionManager.pref_cam_portraitMode==1 );
		dragMauseOrbit.ApplyViewMode(true);

		//# chat
		chatBox.SetActive(false);
		foreach( GameObject go in chatbox_newMessageIcon ){ go.SetActive(false); }

		playerstats_root[0].SetActive(true);
		playerstats_root[1].SetActive(true);
		playerstats_root_compact[0].SetActive(true);
		playerstats_root_compact[1].SetActive(true);
		offlineIndicator_root[0].SetActive(false);
		offlineIndicator_root[1].SetActive(false);
		offlineIndicator_root_compact[0].SetActive(false);
		offlineIndicator_root_compact[1].SetActive(false);
		

		// Leaves the move-limit element visible only for the side to move.
		UpdateTurnInfo();
	}

	public GameObject[] chatbox_newMessageIcon;
	public GameObject chatBox;
	public UITextList chatbox_textList;

	public AudioClip sound_chatMessage;

	public GameObject[] element_PlayerStats;
	public UISprite[] flag;
	public UILabel[] info_playername;

	public GameObject[] element_PlayerStats_compact;
	public UISprite[] flag_compact;
	public UILabel[] info_playername_compact;

	public GameObject[] set_timer;
	public UILabel[] info_timer;

	public GameObject[] set_timer_compact;
	public UILabel[] info_timer_compact;

	/// <summary>
	/// Static, so the last names written by InfoPlayerStatsSet survive a scene reload and can be
	/// read without the instance.
	/// </summary>
	public static string player1_name = "";
	public static string player2_name = "";

	/// <summary>
	/// screen_ads_timer counts seconds since AdsShowFullScreen, and screen_ads_pending makes Update
	/// check it every frame.
	/// </summary>
	private float screen_ads_timer;
	private bool screen_ads_pending = false;

	public UIPanel panel_screen_ads;

	private static int adCount = 0;

	/// <summary>
	/// Each frame finishes the scene change after a fullscreen ad, runs the game-over fade,
	/// rewrites both clocks and the move timer, and sends a screen log once. Online, it also swaps
	/// each player's stats for an offline slider while a disconnection is reported.
	/// </summary>
	void Update () {
		
		if(screen_ads_pending == true){
			screen_ads_timer += Time.deltaTime;
			// GetPuser() returning 1 skips the wait. When the ad was not shown, AdsShowFullScreen
			// preset the timer to 9999, so this passes on the next frame for any smaller maximum.
			if( screen_ads_timer >= SessionManager.ads_screen_timeMax || SessionManager.GetPuser()==1 )
			{
				screen_ads_pending = false;

				if(restart_pending == false){
					Application.LoadLevel(1);
				}else{
					Application.LoadLevel(Application.loadedLevel);
				}

			}
		}


		if(gameOverTimer == true)
		{
			if(gameOver_Done == false)
			{
				gameOver_time += Time.deltaTime;

				// Alpha is the time left. With the 2 s timeout it is 2 at the start and 0.5 after
				// 1.5 s. GameOverMenu runs once the elapsed time passes 2 s and sets
				// gameOver_Done, which ends this branch.
				panel_game.alpha = gameOver_timeout-gameOver_time;
				if(gameOver_time > gameOver_timeout){
					GameOverMenu();
				}
			}
		}
		
		#region timers \\
		string min_txt = string.Empty;
		string sec_txt = string.Empty;
		int min = 0;
		int sec = 0;


		// PlayerTimers
		for(int p=0; p<2; p++)
		{
			// Splits the seconds into whole minutes and seconds and pads each below ten with a
			// zero. For example, 125.7 s gives min 2 and sec 5, so the text is 02:05. Minutes
			// above 99 print in full, so 6000 s shows 100:00.
			min = Mathf.FloorToInt(chessManager.playerTimeManager.GetPlayerTime(p) / 60);
			sec = Mathf.FloorToInt(chessManager.playerTimeManager.GetPlayerTime(p) - min* 60);

			min_txt = string.Empty;
			sec_txt = string.Empty;

			if(min<10){ min_txt = "0"; }
			if(sec<10){ sec_txt = "0"; }
			
			info_timer[p].text = min_txt + min.ToString() + ":" + sec_txt + sec.ToString();
			info_timer_compact[p].text = min_txt + min.ToString() + ":" + sec_txt + sec.ToString();
			
		}

		
		
		// MoveMaxTimer
		int player = 1;
		// Only the side to move gets its move-timer label written, while the other label keeps its
		// last text and UpdateTurnInfo hides its element. An active side of true maps to index 1,
		// false to index 0.
		if(chessManager.GetActiveSide()==false){ player = 0; }
		float moveTimer = chessManager.playerTimeManager.GetPlayerCurrentMoveTime();
		
		min = Mathf.FloorToInt(moveTimer / 60);
		sec = Mathf.FloorToInt(moveTimer - min * 60);
		
		min_txt = string.Empty;
		sec_txt = string.Empty;
		if(min<10){ min_txt = "0"; }
		
		sec_txt = string.Empty;
		if(sec<10){ sec_txt = "0"; }
		
		// A minus sign is used while IsMovemaxActive returns true, a plus sign otherwise. The m:ss
		// formatting matches the clocks.
		string prefix_txt = "+";
		if(chessManager.playerTimeManager.IsMovemaxActive()){
			prefix_txt = "-";
		}
		
		lbl_MoveMax[player].text = prefix_txt + min_txt + min.ToString() + ":" + sec_txt + sec.ToString();
		lbl_MoveMax_compact[player].text = prefix_txt + min_txt + min.ToString() + ":" + sec_txt + sec.ToString();
		#endregion
		if(SessionManager.GetGameMode()==SessionManager.GameMode.Online)
		{
			// Index 1 shows its offline slider only while the disconnection state for true is set
			// and the one for false is not. When both are set, only index 0 shows a slider. Slider
			// values come straight from GetDisconnectionIndicatorValue for the same argument.
			if( NetConnector.instance.GetDisconnectionIndicatorState(true) && !NetConnector.instance.GetDisconnectionIndicatorState(false) ){
				playerstats_root[1].SetActive(false);
				playerstats_root_compact[1].SetActive(false);
				offlineIndicator_root[1].SetActive(true);
				offlineIndicator_root_compact[1].SetActive(true);
				offlineIndicator[1].value = NetConnector.instance.GetDisconnectionIndicatorValue(true);
				offlineIndicator_compact[1].value = NetConnector.instance.GetDisconnectionIndicatorValue(true);
			}else{
				playerstats_root[1].SetActive(true);
				playerstats_root_compact[1].SetActive(true);
				offlineIndicator_root[1].SetActive(false);
				offlineIndicator_root_compact[1].SetActive(false);
			}

			if( NetConnector.instance.GetDisconnectionIndicatorState(false) ){
				playerstats_root[0].SetActive(false);
				playerstats_root_compact[0].SetActive(false);
				offlineIndicator_root[0].SetActive(true);
				offlineIndicator_root_compact[0].SetActive(true);
				offlineIndicator[0].value = NetConnector.instance.GetDisconnectionIndicatorValue(false);
				offlineIndicator_compact[0].value = NetConnector.instance.GetDisconnectionIndicatorValue(false);
			}else{
				playerstats_root[0].SetActive(true);
				playerstats_root_compact[0].SetActive(true);
				offlineIndicator_root[0].SetActive(false);
				offlineIndicator_root_compact[0].SetActive(false);
			}


		}
		//# send logs
		if(logSent==false)
		{
			tLog += Time.deltaTime;
			// Sends the screen log once, after 300 seconds of frames in this scene, and logSent
			// stops repeats. The aspect text uses the #.## format, so 1920x1080 gives 1.78, while
			// portrait 1080x1920 gives .56 with no leading zero.
			if(tLog>300)
			{
				logSent = true;

				string log = string.Empty;
				log = log + "3DPIECES_"+(SessionManager.pref_cam_3dMode==1);
				log = log + " LANDSCAPE_"+(Screen.orientation==ScreenOrientation.LandscapeLeft);
				log = log + " 3DPIECES_STYLE_"+SessionManager.style_pieces;
				log = log + " SCRASP_"+((float)Screen.width/Screen.height).ToString("#.##");
				
				SessionManager.SetLogScreen(log);
			}
		}
	}

	public void UpdateTurnInfo()
	{
		element_MoveMax[0].SetActive( !chessManager.GetActiveSide() );
		element_MoveMax[1].SetActive( chessManager.GetActiveSide() );

		element_MoveMax_compact[0].SetActive( !chessManager.GetActiveSide() );
		element_MoveMax_compact[1].SetActive( chessManager.GetActiveSide() );
	}

	/// <summary>
	/// Plays a video ad through CytarenSdk when one is ready, otherwise an interstitial. It then
	/// asks ChessManager for the outcome and reports it to SessionManager only online.
	/// OnButtonResume brings the game panel back and unpauses before the fade starts. Clearing
	/// gameOver_Done and setting gameOverTimer hands control to Update, which calls GameOverMenu
	/// after gameOver_timeout seconds.
	/// </summary>
	public void OnGameOver(bool immediate)
    {
		if (CytarenSdk.IsVideoReady())
		{
			CytarenSdk.PlayVideo(null);
		}
		else
		{
			CytarenSdk.Instance.ShowInterstitial();
		}
		

		chessManager.GameOutcome();
		if( SessionManager.GetGameMode() == SessionManager.GameMode.Online) {
			SessionManager.OnGameDone( chessManager.game_outcome);
		}

		OnButtonResume();

		gameOver_Done = false;
		gameOverTimer = true;

		panel_game.gameObject.SetActive(true);

		gamePause.gameObject.SetActive(false);
		gamePause_DrawRequest_out.gameObject.SetActive(false);
		gamePause_DrawRequest_in.gameObject.SetActive(false);
		gamePause_DrawRequest_reject.gameObject.SetActive(false);
		panel_Promotion.gameObject.SetActive(false);
	
		float gameOverDelayWin = 0;

		// Checkmate by either side delays the game-over sound by half a second, and other endings
		// play it at once.
		if(ChessManager.GetGameConditions()==ChessManager.GameCondition.B_CHECKMATE || ChessManager.GetGameConditions()==ChessManager.GameCondition.W_CHECKMATE){
			gameOverDelayWin = 0.5f;
		}

		// Outcome -1 plays sound 0, outcome 0 plays sound 1 and outcome 1 plays sound 2. Any other
		// value plays nothing.
		switch( chessManager.game_outcome)
		{
		case -1:
			gameoverSoundFx.RunFx(0,gameOverDelayWin);
			break;
		case 0:
			gameoverSoundFx.RunFx(1,gameOverDelayWin);
			break;
		case 1:
			gameoverSoundFx.RunFx(2,gameOverDelayWin);
			break;
		}
		
		AdManager.instance.AdsBannerShow( true );
	}


	/// <summary>
	/// Moves both full player-stats elements to suit the banner. Their y is -24 without a banner,
	/// and -250 in 3D or -320 in 2D with one. The ratio is the long side over the short side, so
	/// orientation does not matter. For example, 1024x768 gives 1.33, which is under 1.4, so the
	/// stats shrink to 0.8, while 1920x1080 gives 1.78 and keeps scale 1. Compact elements are not
	/// touched.
	/// </summary>
	private void AdsBannerUI(bool enabled)
	{
		float yPos = -24f;
		if(enabled==true)
		{
			if(SessionManager.pref_cam_3dMode == 1){
				yPos = -250f;
			}else{
				yPos = -320f;
			}
		}

		Vector3 pos = element_PlayerStats[0].transform.localPosition;
		pos.y = yPos;
		element_PlayerStats[0].transform.localPosition = pos;

		
		pos = element_PlayerStats[1].transform.localPosition;
		pos.y = yPos;
		element_PlayerStats[1].transform.localPosition = pos;


		float scrAspectRatio = (float)Screen.width/(float)Screen.height;
		if(Screen.height>Screen.width){ scrAspectRatio = (float)Screen.height/(float)Screen.width; }


		if(scrAspectRatio<1.4f){
			element_PlayerStats[0].transform.localScale = Vector3.one*0.8f;
			element_PlayerStats[1].transform.localScale = Vector3.one*0.8f;
		}else{
			element_PlayerStats[0].transform.localScale = Vector3.one;
			element_PlayerStats[1].transform.localScale = Vector3.one;
		}
	}
	


	/// <summary>
	/// Starts leaving the scene. It hides the game, PGN, pause, draw and promotion panels, shows
	/// the ad panel and sets screen_ads_pending so Update loads the next scene. If AdShowFullscreen
	/// reports the ad shown, the timer starts at 0 and Update waits ads_screen_timeMax seconds.
	/// Otherwise it starts at 9999 and the load follows on the next frame.
	/// </summary>
	private void AdsShowFullScreen()
	{
		panel_game.gameObject.SetActive(false);
		pgn_Player.gameObject.SetActive(false);
		gamePause.gameObject.SetActive(false);
		gamePause_DrawRequest_out.gameObject.SetActive(false);
		gamePause_DrawRequest_in.gameObject.SetActive(false);
		gamePause_DrawRequest_reject.gameObject.SetActive(false);
		panel_Promotion.gameObject.SetActive(false);

		panel_screen_ads.gameObject.SetActive(true);

		screen_ads_pending = true;

		if( AdManager.instance.AdShowFullscreen(AdTag.HomeTransition) ){
			screen_ads_timer = 0;
		}else{
			screen_ads_timer = 9999f;
		}
	}

	

	/// <summary>
	/// Uses GameResign(true), the same call OnButtonResign makes in two-player mode when the side
	/// to move is not 1.
	/// </summary>
	public void OnOpponentResign()
	{
		chessManager.GameResign(true);
	}

	public void OnMoveMade()
	{
		UpdateUI();
	}


	/// <summary>
	/// Shows the redo button while ChessManager reports a nonzero count of redoable moves, and
	/// hides it at 0.
	/// </summary>
	public void UpdateUI()
	{
		if( chessManager.moverec_redo_available == 0 )
		{
			button_moveRedo.SetActive(false);
		}else{
			button_moveRedo.SetActive(true);
		}
	}

	/// <summary>
	/// Runs from Update when the fade ends. Setting gameOver_Done first keeps Update from calling
	/// it again. The game-over panel is initialised with the outcome and end condition, the camera
	/// enters demo mode and the banner shows. A further fullscreen ad with argument 2 is requested
	/// only when ads_fs2_beforeGO_enabled is set.
	/// </summary>
	void GameOverMenu()
	{
		gameOver_time = 0;
		gameOver_Done =true;

		panel_game.gameObject.SetActive(false);
		gamePause_DrawRequest_out.gameObject.SetActive(false);
		gamePause_DrawRequest_in.gameObject.SetActive(false);
		gamePause_DrawRequest_reject.gameObject.SetActive(false);
		
		gamePause.gameObject.SetActive(false);

		panel_gameOver.Init(chessManager.game_outcome,ChessManager.GetGameConditions());
		panel_gameOver.gameObject.SetActive(true);

		dragMauseOrbit.CamDemo(true);

		AdManager.instance.AdsBannerShow( true );

		if(SessionManager.ads_fs2_beforeGO_enabled){
			AdManager.instance.AdShowFullscreen(2);
		}
	}


	public enum MenuState {Game,Pause,GameOver,ServerProblem,ChatMessage};
	

	/// <summary>
	/// Fills names and flags for both stat layouts. Player 1 is the trimmed local name. Player 2 is
	/// the online opponent's name, the stored one-player opponent name, or empty in other modes.
	/// Two-player mode replaces both with fixed labels. The second flag is the opponent's code
	/// online and a random atlas sprite offline, stored in SessionManager.flag_rand. Two-player
	/// mode then shows the local code on both flags.
	/// </summary>
	public void InfoPlayerStatsSet()
	{
		player1_name = SessionManager.GetPlayerName (false).Trim();
		player2_name = "";

		if(SessionManager.GetGameMode()==SessionManager.GameMode.Online){
			player2_name = SessionManager.instance.GetOnlineGameInfo().player_opponent.name;
		}

		if(SessionManager.GetGameMode()==SessionManager.GameMode.OneP){
			player2_name = SessionManager.p2_player_name;
		}

		if(SessionManager.GetGameMode()==SessionManager.GameMode.TwoP){
			player1_name = "Player 1";
			player2_name = "Player 2";
		}

		
		show_timer = true;

		set_timer[0].SetActive(show_timer);
		set_timer[1].SetActive(show_timer);


		info_playername[0].text = player1_name;
		info_playername[1].text = player2_name;

		info_playername_compact[0].text = player1_name;
		info_playername_compact[1].text = player2_name;

		// Flag codes are lowercased before use as sprite names, while the random sprite name is
		// used as the atlas returns it.
		flag[0].spriteName = SessionManager.GetFlagCode(false).ToLower()  ;
		flag_compact[0].spriteName = SessionManager.GetFlagCode(false).ToLower()  ;
		if(SessionManager.GetGameMode()==SessionManager.GameMode.Online){
			flag[1].spriteName = SessionManager.GetFlagCode(true).ToLower()  ;
			flag_compact[1].spriteName = SessionManager.GetFlagCode(true).ToLower()  ;
		}else{
			SessionManager.flag_rand = atlas_flags.GetRandomSprite("");
			flag[1].spriteName = SessionManager.flag_rand ;
			flag_compact[1].spriteName = SessionManager.flag_rand ;
		}

		if(SessionManager.GetGameMode()==SessionManager.GameMode.TwoP){
			flag[1].spriteName = SessionManager.GetFlagCode(false).ToLower()   ;
			flag_compact[1].spriteName = SessionManager.GetFlagCode(false).ToLower()   ;
		}
	}


	/// <summary>
	/// Flips the 3D preference between 1 and 0 and lets the orbit camera apply it. The matching UI
	/// changes are in OnSwitchViewMode.
	/// </summary>
	public void OnButtonViewSwitch()
	{
		if(SessionManager.pref_cam_3dMode==1){
			SessionManager.pref_cam_3dMode=0;
		}else{
			SessionManager.pref_cam_3dMode=1;
		}
		
		dragMauseOrbit.ApplyViewMode(false);
	}


	/// <summary>
	/// Shows the 3D-only or 2D-only objects for the stored preference, skipping null entries, and
	/// returns to play through OnButtonResume. The 2D switch sprite shows while in 3D and the 3D
	/// sprite while in 2D. Compact stats are used only in 2D landscape, and 3D or portrait uses the
	/// full ones. Ends by laying out the stats for whatever AdsBannerShow(false) returns.
	/// </summary>
	public void OnSwitchViewMode(){

		for(int i=0;i<ui_3D_only.Length;i++){
			if(ui_3D_only[i]!=null){
				ui_3D_only[i].SetActive(SessionManager.pref_cam_3dMode==1);
			}
		}

		for(int i=0;i<ui_2D_only.Length;i++){
			if(ui_2D_only[i]!=null){
				ui_2D_only[i].SetActive(SessionManager.pref_cam_3dMode!=1);
			}
		}

		OnButtonResume();
		
		sprite_viwSwitch_2d.SetActive( SessionManager.pref_cam_3dMode==1 );
		sprite_viwSwitch_3d.SetActive( SessionManager.pref_cam_3dMode!=1 );

		viewGroupButton.Close();

		if(SessionManager.pref_cam_3dMode!=1 && SessionManager.pref_cam_portraitMode!=1)
		{
			element_PlayerStats[0].SetActive(false);
			element_PlayerStats[1].SetActive(false);
			element_PlayerStats_compact[0].SetActive(true);
			element_PlayerStats_compact[1].SetActive(true);
		}else{
			element_PlayerStats[0].SetActive(true);
			element_PlayerStats[1].SetActive(true);
			element_PlayerStats_compact[0].SetActive(false);
			element_PlayerStats_compact[1].SetActive(false);
		}

		AdsBannerUI( AdManager.instance.AdsBannerShow(false) );

	}

	private void SetEnv(){
	
	}



	/// <summary>
	/// Toggles the orientation, then requests a new banner from AdManager.
	/// </summary>
	public void OnButtonSwitchOrient()
	{
		SwitchOrient(false,false);

		AdManager.instance.RequestBanner();
	}




	/// <summary>
	/// With forced false the stored portrait preference flips, and with forced true it is set from
	/// portrait. The preference then sets Screen.orientation to LandscapeLeft or Portrait. It also
	/// drives the icon pair, the portrait-only and landscape-only objects, the board and camera,
	/// the banner layout, the stats layout and the make-move container shown. The portrait icon
	/// shows in landscape and the landscape icon in portrait.
	/// </summary>
	private void SwitchOrient(bool forced, bool portrait)
	{
		
		if( !forced ){
			if(SessionManager.pref_cam_portraitMode==1){
				SessionManager.pref_cam_portraitMode = 0;
			}else{
				SessionManager.pref_cam_portraitMode = 1;
			}
		}else{
			if(portrait==false){
				SessionManager.pref_cam_portraitMode = 0;
			}else{
				SessionManager.pref_cam_portraitMode = 1;
			}
		}


		if(SessionManager.pref_cam_portraitMode == 0)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			icon_portrait.SetActive(true);
			icon_lanscape.SetActive(false);
		}else{
			Screen.orientation = ScreenOrientation.Portrait;
			icon_portrait.SetActive(false);
			icon_lanscape.SetActive(true);
		}
		
		for(int i=0;i<ui_PORTRAIT_only.Length;i++){
			if(ui_PORTRAIT_only[i]!=null){
				ui_PORTRAIT_only[i].SetActive(SessionManager.pref_cam_portraitMode==1);
			}
		}
		
		for(int i=0;i<ui_LANSCAPE_only.Length;i++){
			if(ui_LANSCAPE_only[i]!=null){
				ui_LANSCAPE_only[i].SetActive(SessionManager.pref_cam_portraitMode==0);
			}
		}
		
		
		boardVisual.OnSwitchOrient();
		dragMauseOrbit.OnSwitchOrient();


		AdsBannerUI( AdManager.instance.AdsBannerShow(false) );

		SetEnv();

		viewGroupButton.Close();

		// Applies the same rule as OnSwitchViewMode: compact stats only when neither 3D nor
		// portrait is set.
		if(SessionManager.pref_cam_3dMode!=1 && SessionManager.pref_cam_portraitMode!=1)
		{
			element_PlayerStats[0].SetActive(false);
			element_PlayerStats[1].SetActive(false);

			element_PlayerStats_compact[0].SetActive(true);
			element_PlayerStats_compact[1].SetActive(true);
		}else{
			element_PlayerStats[0].SetActive(true);
			element_PlayerStats[1].SetActive(true);


			element_PlayerStats_compact[0].SetActive(false);
			element_PlayerStats_compact[1].SetActive(false);
		}

		if(SessionManager.pref_cam_portraitMode==1){
			button_MakeMove[0].transform.parent.gameObject.SetActive(false);
			button_MakeMove[1].transform.parent.gameObject.SetActive(true);
		}else{
			button_MakeMove[0].transform.parent.gameObject.SetActive(true);
			button_MakeMove[1].transform.parent.gameObject.SetActive(false);
		}
	}

	

	/// <summary>
	/// tLog accumulates frame time for the one-time screen log in Update, and logSent marks it as
	/// sent.
	/// </summary>
	private float tLog = 0;
	private bool logSent = false;

	public void OnButtonChatSend()
	{
	
	}


	public void OnChatMessageRecieved(string message)
	{

	}

	/// <summary>
	/// Ignored while ChessManager reports visuals off. Undoing after the game ended first reverses
	/// the game-over state. The game panel returns at full alpha after the fade lowered it, the
	/// game-over panel closes, the fade timer and queued sound stop, and the demo camera ends. Only
	/// then is the move undone.
	/// </summary>
	public void OnButtonMoveUndo()
	{
		if(chessManager.GetVisualsState()==false){ return; }

		
		if(chessManager.GetGameOver()==true)
		{
			panel_game.gameObject.SetActive(true);
			panel_game.alpha = 1;

			panel_gameOver.gameObject.SetActive(false);
			gameOverTimer = false;
			gameOver_time = 0;
			
			gameoverSoundFx.Cancel();


			dragMauseOrbit.CamDemo(false);
		}
		chessManager.MoveUndo();
	}

	/// <summary>
	/// Hides the move-limit element for both sides in both layouts, and a later UpdateTurnInfo
	/// shows one again.
	/// </summary>
	public void HideMoveMax()
	{
		element_MoveMax[0].SetActive(false);
		element_MoveMax[1].SetActive(false);
		
		element_MoveMax_compact[0].SetActive(false);
		element_MoveMax_compact[1].SetActive(false);
	}

	public void OnButtonMoveRedo()
	{
		if(chessManager.GetVisualsState()==false){ return; }

		chessManager.MoveRedo();
	}

	/// <summary>
	/// Ignored while visuals are off. In PGN replay, a pause leaves the scene through the ad flow
	/// instead of opening a menu. Otherwise it opens the pause panel with the online or offline
	/// button set, shows the banner and pauses the game. Both paths put the camera in demo mode and
	/// show an interstitial.
	/// </summary>
	public void OnButtonPause()
	{
		if(chessManager.GetVisualsState()==false){ return; }

		if( SessionManager.GetGameMode() == SessionManager.GameMode.PGN_replay ){
			pgn_Player.gameObject.SetActive(false);
			AdsShowFullScreen();

		}else{
			panel_game.gameObject.SetActive(false);
			
			if( SessionManager.GetGameMode() == SessionManager.GameMode.Online) {
				gamePause_set_online.SetActive(true);
				gamePause_set_offline.SetActive(false);
			}else{
				gamePause_set_online.SetActive(false);
				gamePause_set_offline.SetActive(true);
			}

			// After two draw offers of its own, the draw button stops taking clicks because its
			// collider is disabled. Nothing in this class enables it again.
			if( SessionManager.GetDrawOfferCount(false)>=2 ){
				button_offerDraw.GetComponent<Collider>().enabled = false;
			}

			gamePause.gameObject.SetActive(true);

			AdManager.instance.AdsBannerShow( true );

			chessManager.PauseGame();

		}
		dragMauseOrbit.CamDemo(true);
		CytarenSdk.Instance.ShowInterstitial();
	}

	/// <summary>
	/// Closes the draw panels, settings and pause panel, then shows the PGN player in replay mode
	/// or the game panel otherwise. It hides the banner, resumes ChessManager and ends the demo
	/// camera. OnGameOver, OnSwitchViewMode and the draw reject and cancel paths reuse it to return
	/// to play.
	/// </summary>
	public void OnButtonResume()
	{
		gamePause_DrawRequest_out.gameObject.SetActive(false);
		gamePause_DrawRequest_in.gameObject.SetActive(false);
		gamePause_DrawRequest_reject.gameObject.SetActive(false);

		panelSettings.gameObject.SetActive(false);

		gamePause.gameObject.SetActive(false);

		if( SessionManager.GetGameMode() == SessionManager.GameMode.PGN_replay ){
			pgn_Player.gameObject.SetActive(true);
		}else{
			panel_game.gameObject.SetActive(true);
		}

		AdManager.instance.AdsBannerShow( false );

		chessManager.ResumeGame();

		dragMauseOrbit.CamDemo(false);

	}

	/// <summary>
	/// Swaps sides for the next game by negating the stored side, so side values are expected to be
	/// symmetric around zero. Two players start from white's side again, as their side follows the
	/// side to move. The scene is then reloaded through the ad flow.
	/// </summary>
	public void OnButtonRestart()
	{
		SessionManager.SetSide(SessionManager.GetGameMode()==SessionManager.GameMode.TwoP ? 1 : -SessionManager.GetSide());
		// Must be set before OnButtonExit, so that Update reloads this scene after the ad wait
		// rather than loading scene 1.
		restart_pending = true;
		OnButtonExit();
	}


	/// <summary>
	/// Shows the pause icon while autoplay runs and the play icon otherwise. Both arrays are
	/// indexed up to the play array's length.
	/// </summary>
	public void PgnPlayerIcons( bool autoplay)
	{
		for(int i=0;i<pgnPlayer_icon_play.Length;i++){
			pgnPlayer_icon_play[i].gameObject.SetActive(!autoplay);
			pgnPlayer_icon_pause[i].gameObject.SetActive(autoplay);
		}
	}

	public void OnButtonPgnPlayerExit()
	{
		pgn_Player.gameObject.SetActive(false);
		chessManager.PauseGame();
	}

	public void OnButton2PcamMode()
	{
	}

	/// <summary>
	/// Toggles camera drag, then reads drag_enabled back to set the lock sprites.
	/// </summary>
	public void OnButtonViewLock()
	{
		dragMauseOrbit.CamEnable( ! dragMauseOrbit.drag_enabled );
		sprite_lockView_Locked.SetActive( dragMauseOrbit.drag_enabled == false );
		sprite_lockView_Unlocked.SetActive( dragMauseOrbit.drag_enabled == true );
	}

	public void OnButtonViewReset()
	{
		dragMauseOrbit.ResetView();
	}

	/// <summary>
	/// Saves before starting the ad and scene change. Unlike OnButtonExit, it reports no outcome to
	/// SessionManager.
	/// </summary>
	public void OnButtonSaveAndExit()
	{
		chessManager.SaveGame();
		AdsShowFullScreen();
	}

	/// <summary>
	/// Reports the current outcome to SessionManager and leaves through the ad flow.
	/// restart_pending then decides which scene Update loads.
	/// </summary>
	public void OnButtonExit()
	{
		SessionManager.OnGameDone(chessManager.game_outcome);
		AdsShowFullScreen();
	}

	/// <summary>
	/// Online, it first sends the message draw_forced. The game is resumed before the resignation.
	/// In two-player mode the stored side is reset to 1 and the side to move resigns. Side 1 uses
	/// GameResign(false), and the other side uses GameResign(true), the call used for an opponent's
	/// resignation. Other modes always use GameResign(false).
	/// </summary>
	public void OnButtonResign()
	{
		if( SessionManager.GetGameMode () == SessionManager.GameMode.Online )
		{
			NetConnector.instance.TxMessage( "draw_forced" );
		}

		gamePause.gameObject.SetActive(false);
		chessManager.ResumeGame();

		if(SessionManager.GetGameMode()==SessionManager.GameMode.TwoP){
			SessionManager.SetSide(1);
			if(chessManager.active_side==1){
				chessManager.GameResign(false);
			}else{
				chessManager.GameResign(true);
			}
		}else{
			chessManager.GameResign(false);
		}
	}

	/// <summary>
	/// Acts only online and only while fewer than two draw offers have been sent. It shows the
	/// outgoing request panel, hides pause and game, sends draw_request, counts the offer, pauses
	/// and starts the demo camera. Offline, or on a third try, nothing happens.
	/// </summary>
	public void OnButtonOfferDraw()
	{
		if(chessManager.GetVisualsState()==false){ return; }

		if( SessionManager.GetGameMode () == SessionManager.GameMode.Online  )
		{
			if( SessionManager.GetDrawOfferCount(false)<2 )
			{
				gamePause_DrawRequest_out.gameObject.SetActive(true);
				gamePause.gameObject.SetActive(false);
				panel_game.gameObject.SetActive(false);

				NetConnector.instance.TxMessage( "draw_request" );
				SessionManager.AddDrawOffer(false);
				chessManager.PauseGame();
				dragMauseOrbit.CamDemo(true);
			}
		}
	}

	/// <summary>
	/// Records a draw without any network message. The game is resumed before GameDrawAgreement,
	/// the same order every draw path here uses.
	/// </summary>
	public void OnButtonDraw()
	{
		gamePause.gameObject.SetActive(false);

		chessManager.ResumeGame();
		chessManager.GameDrawAgreement();
	}

	/// <summary>
	/// Handles a draw request from the network and ignores a repeat while the incoming panel is
	/// already open. Other overlays close and the banner shows. The first two incoming requests
	/// open the incoming panel and pause the game. Any later request is answered with draw_rejected
	/// at once.
	/// </summary>
	public void OnDrawRequestIncome()
	{
		if(chessManager.GetVisualsState()==false){ return; }

		if(gamePause_DrawRequest_in.gameObject.activeSelf ){ return; }

		gamePause_DrawRequest_out.gameObject.SetActive(false);
		gamePause_DrawRequest_in.gameObject.SetActive(false);
		gamePause_DrawRequest_reject.gameObject.SetActive(false);

		panelSettings.gameObject.SetActive(false);

		gamePause.gameObject.SetActive(false);

		AdManager.instance.AdsBannerShow( true );

		if( SessionManager.GetDrawOfferCount(true)<2 )
		{
			gamePause_DrawRequest_in.gameObject.SetActive(true);
			panel_game.gameObject.SetActive(false);
			
			SessionManager.AddDrawOffer(true);
			chessManager.PauseGame();
			
			dragMauseOrbit.CamDemo(true);

		}else{
			NetConnector.instance.TxMessage("draw_rejected");
		}
	}
	

	/// <summary>
	/// Answers this side's own offer. A rejection replaces the outgoing panel with the reject
	/// panel, and acceptance resumes the game and records the draw.
	/// </summary>
	public void OnDrawRequestAnswer(bool accepted)
	{
		gamePause_DrawRequest_out.gameObject.SetActive(false);

		if(accepted==false)
		{
			gamePause_DrawRequest_reject.gameObject.SetActive(true);
		}else{
			chessManager.ResumeGame();
			chessManager.GameDrawAgreement();
		}
	}

	public void OnButtonDrawAccept()
	{
		NetConnector.instance.TxMessage("draw_accepted");
		gamePause_DrawRequest_in.gameObject.SetActive(false);
		chessManager.ResumeGame();
		chessManager.GameDrawAgreement();
	}
	public void OnButtonDrawReject()
	{
		NetConnector.instance.TxMessage("draw_rejected");
		gamePause_DrawRequest_in.gameObject.SetActive(false);
		OnButtonResume();
	}
	/// <summary>
	/// Withdraws this side's offer and returns to play. The offer still counts toward the limit of
	/// two.
	/// </summary>
	public void OnButtonDrawCancel()
	{
		NetConnector.instance.TxMessage("draw_cancelled");
		gamePause_DrawRequest_out.gameObject.SetActive(false);
		OnButtonResume();
	}
	/// <summary>
	/// The opponent withdrew, so this acts only while the incoming request panel is visible in the
	/// hierarchy.
	/// </summary>
	public void OnDrawCancell()
	{
		if( gamePause_DrawRequest_in.gameObject.activeInHierarchy ){
			OnButtonResume();}
	}


	/// <summary>
	/// Swaps the game panel for the promotion chooser. Each OnButtonProm handler passes Q, N, R or
	/// B to BoardVisual and swaps the panels back.
	/// </summary>
	public void OnPromotion()
	{
		panel_Promotion.gameObject.SetActive(true);
		panel_game.gameObject.SetActive(false);
	}

	public void OnButtonPromQ()
	{
		boardVisual.OnPromotionSelected("Q");
		panel_Promotion.gameObject.SetActive(false);
		panel_game.gameObject.SetActive(true);
	}
	public void OnButtonPromN()
	{
		boardVisual.OnPromotionSelected("N");
		panel_Promotion.gameObject.SetActive(false);
		panel_game.gameObject.SetActive(true);
	}
	public void OnButtonPromR()
	{
		boardVisual.OnPromotionSelected("R");
		panel_Promotion.gameObject.SetActive(false);
		panel_game.gameObject.SetActive(true);
	}
	public void OnButtonPromB()
	{
		boardVisual.OnPromotionSelected("B");
		panel_Promotion.gameObject.SetActive(false);
		panel_game.gameObject.SetActive(true);
	}

	/// <summary>
	/// Reports the outcome, switches to the PGN player UI, starts the replay and lays out the stats
	/// for the banner state.
	/// </summary>
	public void OnPGN_Replay()
	{
		SessionManager.OnGameDone(chessManager.game_outcome);

		PgnUIMode();
		chessManager.PGN_Replay_Start();
		
		AdsBannerUI( AdManager.instance.AdsBannerShow(false) );
	}

	public void PgnUIMode()
	{
		panel_gameOver.gameObject.SetActive(false);
		panel_game.gameObject.SetActive(false);
		
		pgn_Player.gameObject.SetActive(true);
		dragMauseOrbit.CamDemo(false);
	}

	public void OnButtonMakeMove()
	{
		boardVisual.OnMakeMove();
	}



	/// <summary>
	/// Shows or hides both make-move buttons together. SwitchOrient decides which one is visible
	/// through their parents.
	/// </summary>
	public void ActivateMakeMoveBtn(bool enabled)
	{
		button_MakeMove[0].SetActive( enabled);
		button_MakeMove[1].SetActive( enabled);
	}


	/// <summary>
	/// Settings replace the pause panel, and MenuSettings is told after the panel opens.
	/// </summary>
	public void OnButtonSettings()
	{
		panelSettings.gameObject.SetActive(true);
		gamePause.SetActive(false);

		menuSettings.OnMenuOpened();
	}

	/// <summary>
	/// MenuSettings is told before the panel closes, and the pause panel then returns.
	/// </summary>
	public void OnButtonSettingsBack()
	{
		menuSettings.OnMenuClosed();

		panelSettings.gameObject.SetActive(false);
		gamePause.SetActive(true);
	}


	/// <summary>
	/// Toggles the chat box, and opening it clears the new-message icons.
	/// </summary>
	public void OnButtonChatBox()
	{
		chatBox.SetActive( ! chatBox.activeInHierarchy );

		if(chatBox.activeInHierarchy){
			foreach(GameObject go in chatbox_newMessageIcon){go.SetActive(false);}
		}
	}

	/// <summary>
	/// Hides the game-over panel while the request waits. OnButtonRematchCancel brings it back, and
	/// an accepted answer leaves the scene instead.
	/// </summary>
	public void OnButtonRematchOffer()
	{
		panel_gameOver.gameObject.SetActive(false);
		gamePause_RematchRequest_out.gameObject.SetActive(true);
		
		NetConnector.instance.TxMessage("rematch_request");
		SessionManager.SetLogScreen ("rematch_request");
	}


	public void OnButtonRematchCancel()
	{
		NetConnector.instance.TxMessage("rematch_cancelled");
		gamePause_RematchRequest_reject.gameObject.SetActive(false);
		gamePause_RematchRequest_out.gameObject.SetActive(false);
		gamePause_RematchRequest_in.gameObject.SetActive(false);
		panel_gameOver.gameObject.SetActive(true);
		SessionManager.SetLogScreen("rematch_cancelled");
	}

	/// <summary>
	/// The opponent withdrew their request. This is ignored unless the incoming panel is open.
	/// </summary>
	public void OnRematchCancel()
	{
		if(	gamePause_RematchRequest_in.gameObject.activeSelf==false ){
			return;}

		gamePause_RematchRequest_in.gameObject.SetActive(false);
		panel_gameOver.gameObject.SetActive(true);

	}

	/// <summary>
	/// Negates the side as a restart does, sets restart_pending and leaves through the ad flow, so
	/// Update reloads this scene.
	/// </summary>
	public void OnButtonRematchAccept()
	{
		NetConnector.instance.TxMessage("rematch_accepted");
		gamePause_RematchRequest_in.gameObject.SetActive(false);
		SessionManager.SetSide(-SessionManager.GetSide());
		restart_pending = true;
		SessionManager.SetLogScreen("rematch_accepted");
		OnButtonExit();
	}
	/// <summary>
	/// Sends the rejection, brings back the game-over panel and calls DisableRematchButton on it.
	/// </summary>
	public void OnButtonRematchReject()
	{
		NetConnector.instance.TxMessage("rematch_rejected");
		gamePause_RematchRequest_in.gameObject.SetActive(false);
		panel_gameOver.gameObject.SetActive(true);
		panel_gameOver.DisableRematchButton();
		SessionManager.SetLogScreen("rematch_rejected");
	}


	public void OnRematchRequestIncome()
	{
		// If both players request at the same time, each takes the other's request as the answer
		// and accepts it.
		if(gamePause_RematchRequest_out.gameObject.activeSelf){ OnButtonRematchAccept(); return; }

		gamePause_RematchRequest_in.gameObject.SetActive(true);
		panel_gameOver.gameObject.SetActive(false);

	}
	/// <summary>
	/// Ignored unless this side's request panel is still open. It is also ignored once a restart is
	/// pending, so an accepted answer arriving after OnRematchRequestIncome already accepted cannot
	/// negate the side a second time.
	/// </summary>
	public void OnRematchRequestAnswer(bool accepted)
	{
		if(gamePause_RematchRequest_out.gameObject.activeSelf==false){ return; }

		if(restart_pending){ return; }

		gamePause_RematchRequest_out.gameObject.SetActive(false);
		SessionManager.SetLogScreen("OnRematchRequestAnswer_"+accepted);

		if(accepted==false)
		{
			gamePause_RematchRequest_reject.gameObject.SetActive(true);
			panel_gameOver.DisableRematchButton();
		}else{
			SessionManager.SetSide(-SessionManager.GetSide());
			restart_pending = true;
			OnButtonExit();
		}
	}


	/// <summary>
	/// Adds a message to the chat list. For online opponents below game version 3, NGUI symbols are
	/// stripped and the text is wrapped in a [ffffcc] colour tag closed by [-]. A sound plays
	/// through the AudioSource on this object, which must exist. The new-message icons show when
	/// the chat box is hidden.
	/// </summary>
	public void ChatBoxMessage(string message){

		Debug.Log("ChatBoxMessage"+message);
		if( SessionManager.GetGameMode()==SessionManager.GameMode.Online ){
			if(SessionManager.opponent_gamever<3){
				message = "[ffffcc]"+NGUIText.StripSymbols(message)+"[-]";
			}
		}

		chatbox_textList.Add(message);

		AudioSource audio = GetComponent<AudioSource>();
		audio.PlayOneShot(sound_chatMessage,1f);


		if(chatBox.activeInHierarchy == false )
		{
			foreach(GameObject go in chatbox_newMessageIcon){go.SetActive(true);}

		
		}

	}
}
