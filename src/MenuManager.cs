/*
 * Moves the player between the menu screens and starts the game scene. Each screen has a
 * MenuScreen entry in menuScreen plus a controller script. Navigation happens in two steps: a
 * button handler sets button_action_next and target_menu, then calls CloseMenu, which records the
 * screen in prev_menu_opened and closes its MenuScreen. OnMenuClosed then calls the closed
 * screen's controller and uses the game mode and those two flags to choose the next screen for
 * OpenMenu, or calls LoadLevel. LoadLevel shows the loading screen and may show a fullscreen ad,
 * and Update loads scene 2 once the ad time has run out.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {

	/// <summary>
	/// Index is MenuName minus one, for example ProfileMenue (6) is menuScreen[5]. Start touches
	/// indexes 0 to 10, so at least 11 entries are needed.
	/// </summary>
	public MenuScreen[] menuScreen;
	public UIPanel fade_bg;
	public MenuMain menuMain;
	public MenuGame menuGame;
	public MenuTimeControl menuTimeControl;
	public MenuOnline menuOnline;
	public MenuSettings menuSettings;
	public MenuUserInfo menuUserInfo;
	public MenuInitialSettings menuLang;
	public MenuAutomatch menuAutomatch1;
	public MenuAutomatch2 menuAutomatch2;
	public MenuReplay menuReplay;
	public GameObject panel_LangSelect;
	public GameObject panel_RateGame;
	public MenuAI menuAi;
	public UIButton back_button;
	/// <summary>
	/// Static, so it lasts across scene loads. Once TapToPlayPanel sets it to 1, the tap-to-play
	/// panel stays hidden whenever Start runs again.
	/// </summary>
	public static int tapToPlayCount = 0;

	/// <summary>
	/// NONE means the usual flow. Automatch1, Automatch2 and ProfileMenue send OnMenuClosed to
	/// those screens instead.
	/// </summary>
	private MenuName target_menu;
	public enum MenuName //always should be 1 higher than menuName array of each menu
	{

		NONE=0,

		MainMenu,
		GameMenu,
		AIMenue,
		OnlineMenu,
		SettingsMenue,
		ProfileMenue,
		InitialSettingsMenue,
		TimeControlMenue,
		Automatch1,
		Automatch2,
		MenuReplay,
	};

	private MenuName current_menu_opened=MenuName.MainMenu;
	private MenuName prev_menu_opened=MenuName.MainMenu;

	/// <summary>
	/// True after Next, Ok, a replay pick or profile edit, and false after Back. OnMenuClosed reads
	/// it to go forward or back.
	/// </summary>
	private bool button_action_next;
	/// <summary>
	/// Set by each navigation button and cleared in OnMenuOpened once the next screen reports it is
	/// open.
	/// </summary>
	public bool terminate_user_input;

	private float fade_speed_fast=6;

	public GameObject load_level_screen;

	public enum PopUpMenu{NONE,BuyPremium,RequsetPlay_Rx,RequsetPlay_Tx};
	public PopUpMenu popup_opened;

	public Fx_PanelAlpha requsetPlay_Rx;
	public Fx_PanelAlpha requsetPlay_Tx;

	public bool animation_in_progress=false;
	public Fx_FadeSprite fx_fade;
	/// <summary>
	/// Set by LoadLevel. Update then waits screen_ads_timer up to SessionManager.ads_screen_timeMax
	/// before loading the game scene.
	/// </summary>
	bool screen_ads_pending=false;
	float screen_ads_timer;

	bool loadgame_pending=false;
	/// <summary>
	/// Update loads once this is above 1, so starting at 0 waits just over 1 second, and
	/// AutomachStartGame's -1 waits just over 2.
	/// </summary>
	float loadgame_pending_time;
	public GameObject ExitPanel;
	public GameObject tapToPlay;
	
	// Use this for initialization
	void Start () {
		
		// Each screen is hidden first, so only the screen that OpenMenu picks below ends up shown.
		fx_fade.Fade(true,fade_speed_fast);
		
		menuScreen[0].gameObject.SetActive(false);
		menuScreen[1].gameObject.SetActive(false);
		menuScreen[2].gameObject.SetActive(false);
		menuScreen[3].gameObject.SetActive(false);
		menuScreen[4].gameObject.SetActive(false);
		menuScreen[5].gameObject.SetActive(false);
		menuScreen[6].gameObject.SetActive(false);
		menuScreen[7].gameObject.SetActive(false);       
		menuScreen[8].gameObject.SetActive(false);
		menuScreen[9].gameObject.SetActive(false);
		menuScreen[10].gameObject.SetActive(false);
		
		//after first-time language selected
		if(SessionManager.IsLangNeedChange() 
			|| (!SessionManager.IsLocAvailable()&&!SessionManager.IsLocationRequestTried()) )
		{
			OpenMenu(MenuName.InitialSettingsMenue);
		}
		else
		{
			// When the rate prompt is due, the main menu opens only after one of the
			// OnButtonRateGame_* handlers.
			if(!SessionManager.GetRateNotificationState())
			{
				OpenMenu(MenuName.MainMenu);
			}
			else
			{
				panel_RateGame.SetActive(true);
			}
			LangInternational.instance.TranslateItems(SessionManager.GetLangSelected());
		}

		if(tapToPlayCount==0)
		{
			tapToPlay.SetActive(true);
		}
		else
		    tapToPlay.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(loadgame_pending)
		{
			loadgame_pending_time+=Time.deltaTime;
			if(loadgame_pending_time>1)
			{
				loadgame_pending=false;
				LoadLevel();
			}
		}

		if(screen_ads_pending)
		{
			screen_ads_timer+=Time.deltaTime;
			// A GetPuser() of 1 skips the ad wait. When no ad was shown, the timer starts at 9999,
			// so the load happens on the next frame unless ads_screen_timeMax is larger.
			if( (screen_ads_timer>=SessionManager.ads_screen_timeMax)
			    ||(SessionManager.GetPuser()==1)  )
			{
				screen_ads_pending=false;
				// Loads the scene at build index 2.
				Application.LoadLevel(2);
			}
		}
	}
	
	public void OnFadeScreen(bool state)
	{
		// Only a false state clears the flag.
		if(!state)
			animation_in_progress  =false;
	}
	
	public void OpenPopup(PopUpMenu type)
	{
		popup_opened=type;
		animation_in_progress=true;
		
		fx_fade.Fade(false,fade_speed_fast);
		
		// BuyPremium and NONE only fade the background.
		switch(type)
		{

		case(PopUpMenu.RequsetPlay_Rx):
			requsetPlay_Rx.Fade(false,fade_speed_fast,true);
			break;
		case(PopUpMenu.RequsetPlay_Tx):
			requsetPlay_Tx.Fade(false,fade_speed_fast,true);
			break;
		}
	}
	
	public void ClosePopup(PopUpMenu type)
	{
		// A close for a popup that is not the open one is ignored.
		if(popup_opened!=type)return;
		
		popup_opened=PopUpMenu.NONE;
		animation_in_progress=true;
		
		fx_fade.Fade(true,fade_speed_fast);
		
		switch(type)
		{
			
		case(PopUpMenu.RequsetPlay_Rx):
			requsetPlay_Rx.Fade(true,fade_speed_fast,true);
			break;
		case(PopUpMenu.RequsetPlay_Tx):
			requsetPlay_Tx.Fade(true,fade_speed_fast,true);
			break;
		}
	}
	
	/// <summary>
	/// Hides the request popup and starts the game, either after the 1-second wait or at once,
	/// without calling ClosePopup. The lobby time is then logged in whole minutes, for example 125
	/// seconds gives "LOBBY_2".
	/// </summary>
	public void PopupOnlineToPlay(PopUpMenu type,bool delay)
	{
		if(popup_opened!=type)return;
		
		switch(type)
		{
			
		case(PopUpMenu.RequsetPlay_Rx):
			requsetPlay_Rx.Fade(true,fade_speed_fast,false);
			break;
		case(PopUpMenu.RequsetPlay_Tx):
			requsetPlay_Tx.Fade(true,fade_speed_fast,false);
			break;
		}

		menuOnline.ReadyToGame();
		if(delay)
		{
			loadgame_pending=true;
			loadgame_pending_time=0;
		}
		else
		{
			LoadLevel();
		}
		
		int minute = Mathf.FloorToInt(menuOnline.tLogSpentInLobby/60f);
		SessionManager.SetLogScreen("LOBBY_"+minute);
	}
	
	public void AutomachStartGame(float time)
	{
		loadgame_pending=true;
		loadgame_pending_time=-1;
		
		// For example, 59 seconds logs "AUTOMATCH_0".
		int minute = Mathf.FloorToInt(time/60f);
		SessionManager.SetLogScreen("AUTOMATCH_"+minute);
	}
	
	public void OnMenuOpened(MenuName menu_id)
	{
		terminate_user_input=false;
		// Later button handlers close whichever screen is recorded here.
		current_menu_opened=menu_id;
	}
	
	void LoadLevel()
	{
		Debug.Log("LoadLevel");
		load_level_screen.SetActive(true);
		screen_ads_pending=true;
		// The timer starts at 0 only when an ad is shown, so Update waits the ad time. Otherwise
		// 9999 makes it load at once.
		if(AdManager.instance.AdShowFullscreen(AdTag.HomeTransition))
		{
			screen_ads_timer=0;
		}
		else
		{
			screen_ads_timer=9999;
		}
		
		if(NetConnector.instance!=null)
			NetConnector.instance.PrepareTimers();
	}
	
	public void OnMenuClosed(MenuName menu_id)		//current menu
	{
		switch(menu_id)
		{
		case(MenuName.MainMenu):
			menuMain.OnMenuClosed();
			// The mode set by OnButton_1P, 2P, Online, Replays, Settings or Yes decides the next
			// step. Loaded goes straight to the game, and EXIT quits.
			switch(SessionManager.GetGameMode())
			{
			case(SessionManager.GameMode.Online):
				OpenMenu(MenuName.GameMenu);
				break;
				
			case(SessionManager.GameMode.OneP):
				OpenMenu(MenuName.GameMenu);
				break;
				
			case(SessionManager.GameMode.TwoP):
				OpenMenu(MenuName.GameMenu);
				break;
				
			case(SessionManager.GameMode.Loaded):
				LoadLevel();
				break;
			case(SessionManager.GameMode.Settings):
				OpenMenu(MenuName.SettingsMenue);
				break;
			case(SessionManager.GameMode.EXIT):
				Application.Quit();
				break;
			case(SessionManager.GameMode.PGNPLAYER):
				OpenMenu(MenuName.MenuReplay);
				break;
			}
			break;
			
		case(MenuName.GameMenu):
			menuGame.OnMenuClosed();
			
			// Next leads to the AI screen for one player, or to time control for two-player and
			// online. Back saves the options, passing true unless the mode is OneP, and returns to
			// the main menu.
			if(button_action_next)
			{
				switch(SessionManager.GetGameMode())
				{
				case(SessionManager.GameMode.OneP):
					OpenMenu(MenuName.AIMenue);
					break;
				case(SessionManager.GameMode.TwoP):
					OpenMenu(MenuName.TimeControlMenue);
					break;
				case(SessionManager.GameMode.Online):
					OpenMenu(MenuName.TimeControlMenue);
					break;
				}
			}
			else
			{
				SessionManager.SaveGameOptions(SessionManager.GetGameMode()!=SessionManager.GameMode.OneP);
				OpenMenu(MenuName.MainMenu);
			}
			break;
		case(MenuName.AIMenue):
			menuAi.OnMenuClosed();
			
			// Options are saved with false on both paths. Next starts the game, and Back returns
			// to the game menu.
			if(button_action_next)
			{
				SessionManager.SaveGameOptions(false);
				LoadLevel();
			}
			else
			{
				SessionManager.SaveGameOptions(false);
				OpenMenu(MenuName.GameMenu);
			}
			break;
		case(MenuName.OnlineMenu):
			menuOnline.OnMenuClosed();
			
			// Automatch1 as the target wins. Back goes to time control, and Next with no target
			// opens no screen from here.
			if(target_menu==MenuName.Automatch1)
			{
				OpenMenu(MenuName.Automatch1);
			}
			else if(!button_action_next)
			{
				OpenMenu(MenuName.TimeControlMenue);
			}
			break;
		case(MenuName.SettingsMenue):
			menuSettings.OnMenuClosed();
			// Reached through OnButtonProfileEdit. The profile screen shows forward only, with no
			// back and no ok/cancel.
			if(target_menu==MenuName.ProfileMenue)
			{
				menuScreen[5].use_ok_cancell=false;
				menuScreen[5].button_forward_available=true;
				menuScreen[5].button_back_available=false;
				OpenMenu(MenuName.ProfileMenue);
			}
			else
				OpenMenu(MenuName.MainMenu);
			break;
		case(MenuName.ProfileMenue):
			// On Next, each mode check is separate. Online saves and opens the lobby, OneP and
			// TwoP open the AI screen, and Settings returns to settings.
			if(button_action_next)
			{
				menuUserInfo.OnMenuClosed(true);
				if(SessionManager.GetGameMode()==SessionManager.GameMode.Online)
				{
					// Arriving from time control: its choice becomes the game's, as when the profile is done.
					SessionManager.SaveGameOptions(true);
					OpenMenu(MenuName.OnlineMenu);
				}
				if(SessionManager.GetGameMode()==SessionManager.GameMode.OneP
					|| SessionManager.GetGameMode()==SessionManager.GameMode.TwoP)
				{
					OpenMenu(MenuName.AIMenue);
				}
				if(SessionManager.GetGameMode()==SessionManager.GameMode.Settings)
				{
					OpenMenu(MenuName.SettingsMenue);
				}
			}
			else
			{
			    menuUserInfo.OnMenuClosed(true);
				// prev_menu_opened comes from CloseMenu. A profile screen opened from settings
				// goes back there, and any other returns to time control.
				if(prev_menu_opened==MenuName.SettingsMenue)
				{
					menuUserInfo.OnMenuClosed(true);
					OpenMenu(MenuName.SettingsMenue);	
				}
				else
				{
					menuUserInfo.OnMenuClosed(false);
					OpenMenu(MenuName.TimeControlMenue);
				}
			}
			break;
		case(MenuName.InitialSettingsMenue):
			menuLang.OnMenuClosed();
			OpenMenu(MenuName.MainMenu);
			break;
		case(MenuName.TimeControlMenue):
			menuTimeControl.OnMenuClosed();
			
			if(button_action_next)
			{
				switch(SessionManager.GetGameMode())
				{
				case(SessionManager.GameMode.TwoP):
				{
					SessionManager.SaveGameOptions(true);
					LoadLevel();
				}
				break;
				case(SessionManager.GameMode.Online):
				{
					// Online play needs userInfo_done to be 1. Otherwise the profile screen opens
					// with both forward and back, and its Next branch saves and enters the lobby.
					if(SessionManager.userInfo_done==1)
					{
						SessionManager.SaveGameOptions(true);
						OpenMenu(MenuName.OnlineMenu);
					}
					else
					{
						menuScreen[5].use_ok_cancell=false;
						menuScreen[5].button_forward_available=true;
						menuScreen[5].button_back_available=true;
						OpenMenu(MenuName.ProfileMenue);
					}
				}
				break;
				}
			}
			else
			{
				OpenMenu(MenuName.GameMenu);
			}
			
			break;
			
		case (MenuName.Automatch1):
			// Goes forward to Automatch2 only when OnButton_Next set that target. Every other
			// close returns to the online lobby.
			if(target_menu != MenuName.Automatch2)
			{
				menuAutomatch1.OnMenuClosed(false);
				OpenMenu(MenuName.OnlineMenu);
			}
			else
			{
				menuAutomatch1.OnMenuClosed(true);
				OpenMenu(MenuName.Automatch2);
			}
			break;
		case (MenuName.Automatch2):
			menuAutomatch2.OnMenuClosed();
			// Closing Automatch2 always leads back to Automatch1.
			OpenMenu (MenuName.Automatch1);
			break;
		case (MenuName.MenuReplay):
			menuReplay.OnMenuClosed();
			if(button_action_next)
			{
				LoadLevel();
			}
			else
			{
				OpenMenu(MenuName.MainMenu);
			}
			break;
		}
		
	}
	
	void OpenMenu(MenuName id)		//target menu
	{
		// Shows the MenuScreen at index id minus one, then lets its controller refresh. NONE
		// matches no case and opens nothing.
		switch(id)
		{
		case(MenuName.MainMenu):
			menuScreen[0].OpenMenu();
			menuMain.OnMenuOpened();
			break;
		case(MenuName.GameMenu):
			menuScreen[1].OpenMenu();
			menuGame.OnMenuOpened();
			break;
		case(MenuName.AIMenue):
			menuScreen[2].OpenMenu();
			menuAi.OnMenuOpened();
			break;
		case(MenuName.OnlineMenu):
			menuScreen[3].OpenMenu();
			menuOnline.OnMenuOpened();
			break;
		case(MenuName.SettingsMenue):
			menuScreen[4].OpenMenu();
			menuSettings.OnMenuOpened();
			break;
		case(MenuName.ProfileMenue):
			menuScreen[5].OpenMenu();
			menuUserInfo.OnMenuOpened();
			break;
		case(MenuName.InitialSettingsMenue):
			menuScreen[6].OpenMenu();
			menuLang.OnMenuOpened();
			break;
		case(MenuName.TimeControlMenue):
			menuScreen[7].OpenMenu();
			menuTimeControl.OnMenuOpened();
			break;				
		case(MenuName.Automatch1):
			menuScreen[8].OpenMenu();
			menuAutomatch1.OnMenuOpened();
			break;
		case(MenuName.Automatch2):
			menuScreen[9].OpenMenu();
			menuAutomatch2.OnMenuOpened();
			break;
		case (MenuName.MenuReplay):
			menuScreen[10].OpenMenu();
			menuReplay.OnMenuOpened();
			break;
		}
	}
	
	void CloseMenu(MenuName id)		//current menu
	{
		switch(id)
		{
		case(MenuName.MainMenu):
			menuScreen[0].CloseMenu();
			break;
		case(MenuName.GameMenu):
			menuScreen[1].CloseMenu();
			break;
		case(MenuName.AIMenue):
			menuScreen[2].CloseMenu();
			break;
		case(MenuName.OnlineMenu):
			menuScreen[3].CloseMenu();
			break;
		case(MenuName.SettingsMenue):
			menuScreen[4].CloseMenu();
			break;
		case(MenuName.ProfileMenue):
			menuScreen[5].CloseMenu();
			break;
		case(MenuName.InitialSettingsMenue):
			menuScreen[6].CloseMenu();
			break;
		case(MenuName.TimeControlMenue):
			menuScreen[7].CloseMenu();
			break;				
		case(MenuName.Automatch1):
			menuScreen[8].CloseMenu();
			break;
		case(MenuName.Automatch2):
			menuScreen[9].CloseMenu();
			break;	
		case (MenuName.MenuReplay):
			menuScreen[10].CloseMenu();
			break;
		}
		// Saved so the profile screen's Back path can tell whether it came from settings.
		prev_menu_opened=id;
	}
	
	public void OnReplaySelected()
	{
		button_action_next=true;
		terminate_user_input=true;
		target_menu=MenuName.NONE;
		CloseMenu(current_menu_opened);
	}
	
	public void OnButtonAutomatch()
	{
		if(!SessionManager.registered)return;
		
		target_menu=MenuName.Automatch1;
		CloseMenu(current_menu_opened);
	}
	
	public void OnButton_Back()
	{
		button_action_next=false;
		terminate_user_input=true;
		target_menu=MenuName.NONE;
		CloseMenu(current_menu_opened);
	}
	
	public void OnButton_Next()
	{
		terminate_user_input=true;
		button_action_next=true;
		target_menu=MenuName.NONE;
		// From Automatch1, Next goes to Automatch2 rather than the usual flow.
		if(current_menu_opened == MenuName.Automatch1)
		{
			target_menu = MenuName.Automatch2;
		}
		CloseMenu(current_menu_opened);
	}
	
	public void OnButton_Ok()
	{
		terminate_user_input=true;
		button_action_next=true;
		target_menu=MenuName.NONE;
		CloseMenu(current_menu_opened);
	}
	
	public void OnButton_1P()
	{
		// A saved one-player game switches to Loaded mode, so closing the main menu starts the
		// game directly.
		if(PlayerPrefs.GetString("savegame_mode")=="OneP")
		{
			SessionManager.SetGameMode(SessionManager.GameMode.Loaded);
		}
		else
		{
			SessionManager.SetGameMode(SessionManager.GameMode.OneP);
		}
		
		CloseMenu(MenuName.MainMenu);
	}
	
	public void OnButton_2P()
	{
		if(PlayerPrefs.GetString("savegame_mode")=="TwoP")
		{
			SessionManager.SetGameMode(SessionManager.GameMode.Loaded);
		}
		else
		{
			SessionManager.SetGameMode(SessionManager.GameMode.TwoP);
		}
		CloseMenu(MenuName.MainMenu);
	}
	
	public void OnButton_Online()
	{
		SessionManager.SetGameMode(SessionManager.GameMode.Online);
		CloseMenu(MenuName.MainMenu);
	}
	
	public void OnButton_Replays()
	{
		SessionManager.SetGameMode(SessionManager.GameMode.PGNPLAYER);
		CloseMenu(MenuName.MainMenu);
	}
	
	public void OnButton_Settings()
	{
		SessionManager.SetGameMode(SessionManager.GameMode.Settings);
		// Closes the current screen rather than always the main menu, then asks the SDK to show an
		// interstitial.
		CloseMenu(current_menu_opened);
		CytarenSdk.Instance.ShowInterstitial();
	}
	
	public void OnButton_Exit()
	{
		ExitPanel.SetActive(true); 
	}
	
	public void OnButton_Yes()
	{
		// EXIT mode makes OnMenuClosed for the main menu quit the application.
		SessionManager.SetGameMode(SessionManager.GameMode.EXIT);
		CloseMenu(MenuName.MainMenu);
	}
	
	public void TapToPlayPanel()
	{
		tapToPlay.SetActive(false);
		tapToPlayCount = 1;
	}

	public void OnButton_No()
	{
		ExitPanel.SetActive(false);
	}
	
	public void OnButtonProfileEdit()
	{
		button_action_next=true;
		// Consumed by the SettingsMenue branch of OnMenuClosed, which opens the profile screen.
		target_menu = MenuName.ProfileMenue;
		CloseMenu(MenuName.SettingsMenue);
	}
	
	public void OnButtonRateGame_Rate()
	{
		// Rate and Skip both pass -1, and Later passes 2. Each one then opens the main menu that
		// Start held back.
		SessionManager.OnRateNotification(-1);
		panel_RateGame.SetActive(false);
		OpenMenu(MenuName.MainMenu);
		if(GoogleAnalytics.instance)
		{
			GoogleAnalytics.instance.LogScreen("RATEGAME: RATED");
		}
	}
	
	public void OnButtonRateGame_Skip()
	{
		SessionManager.OnRateNotification(-1);
		panel_RateGame.SetActive(false);
		OpenMenu(MenuName.MainMenu);
		if(GoogleAnalytics.instance)
		{
			GoogleAnalytics.instance.LogScreen("RATEGAME: SKIPPED");
		}
	}
	
	public void OnButtonRateGame_Later()
	{
		SessionManager.OnRateNotification(2);
		panel_RateGame.SetActive(false);
		OpenMenu(MenuName.MainMenu);
		if(GoogleAnalytics.instance)
		{
			GoogleAnalytics.instance.LogScreen("RATEGAME: LATER");
		}
	}
	
	public void OnButtonPrivacyPolicy()
	{
		// Clears the stored consent, records when it was revoked, saves, and reloads scene 0.
		PlayerPrefs.SetString("user_consent_acceptance",string.Empty);
		PlayerPrefs.SetString("user_consent_revoked",SessionManager.GetAbsoluteTime().ToString());
		PlayerPrefs.Save();
		SessionManager.SetLogScreen("OnButtonPrivacyPolicy");
		Application.LoadLevel(0);
	}

	public void SetBackButtonState(bool state)
	{
	}

	public void OnButtonGames()
	{
	}

}
