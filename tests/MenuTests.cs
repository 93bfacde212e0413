/*
 * Drives the whole menu program through HostProgram text commands and checks the printed screen
 * dumps, PlayerPrefs and SessionManager statics. Start seeds a fresh temp data folder with a
 * PlayerPrefs.txt that always accepts consent, plus optional extra lines, before booting the
 * program. Run joins commands split by ';' and turns bare button names into MenuManager calls, so
 * a test reads like a sequence of taps. Persistence is tested by calling Quit and then
 * HostProgram.Start again on the same folder. Each test ends with Quit so the next one starts from
 * a clean program.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Program")]
public class MenuTests
{
	/// <summary>
	/// PlayerPrefs lines made of a tag, a key and a value, separated by tabs: a chosen language 0
	/// and a tried location request. With these the program opens on the main menu rather than the
	/// first-run pending screen that a null prefs argument gives.
	/// </summary>
	const string Chosen = "i\tlang_selected\t0\ni\tloc_request_tried\t1\n";

	// A fresh program on a new data folder holding these PlayerPrefs (null: a first start).
	static HostProgram Start(out string data, string prefs = Chosen)
	{
		// A new GUID folder per call keeps saved prefs and files from leaking between tests.
		data = Path.Combine(Path.GetTempPath(), "chess_menu_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		// When prefs is null the concatenation adds nothing, so only the consent line is written.
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "s\tuser_consent_acceptance\t1\n" + prefs);
		return HostProgram.Start(data);
	}

	// Runs commands split by ';' (a bare word is a MenuManager button) and returns what show printed.
	static string Run(HostProgram h, string commands)
	{
		string shown = "";
		// A command containing a space, or the word show, is passed through unchanged; any other
		// word becomes a MenuManager call, so "OnButton_Settings" runs "call MenuManager
		// OnButton_Settings". All outputs are concatenated, but only show prints a screen.
		foreach (string c in commands.Split(';')) shown += h.Run(c.Contains(" ") || c == "show" ? c : "call MenuManager " + c);
		return shown;
	}

	static string Open()
	{
		// The open screen's menu_id is read through the first MenuScreen that Commands.Find
		// returns.
		return ((MenuScreen)Commands.Find("MenuScreen")).menu_id.ToString();
	}

	[Fact]
	public void PrivacyButtonRevokesConsentAndAsksAgain()
	{
		HostProgram h = Start(out _);
		// Opening the privacy policy from the menu revokes consent: the revoked key gets a value,
		// the acceptance key is cleared, and no scene is loaded yet.
		Assert.Contains("pp_screen/btn_accept", Run(h, "OnButtonPrivacyPolicy;show"));
		Assert.Equal(0, Application.loadedLevel);
		Assert.NotEmpty(PlayerPrefs.GetString("user_consent_revoked"));
		Assert.Empty(PlayerPrefs.GetString("user_consent_acceptance"));
		// Reject replaces the policy screen with the not-accepted screen, Back leaves it, and
		// Accept shows loading until scene 1 is loaded after a short wait.
		Commands.Apply(h, "call ScreenPrivacyPolicy OnBtnReject");
		string screen = Commands.Show();
		Assert.Contains("notaccepted_screen/btn_exit", screen);
		Assert.DoesNotContain("pp_screen", screen);
		Commands.Apply(h, "call ScreenPrivacyPolicy OnBtnBack");
		Assert.DoesNotContain("notaccepted_screen", Commands.Show());
		Commands.Apply(h, "call ScreenPrivacyPolicy OnBtnAccept");
		Assert.Contains("load_screen/<loading>", Commands.Show());
		h.Run("wait 0.2");
		Assert.Equal(1, Application.loadedLevel);
		// Going back to scene 0 makes the policy screen's Exit button reachable, and pressing it
		// sets the quit request.
		StandInPlayer.LoadSceneNow(0);
		Commands.Apply(h, "call ScreenPrivacyPolicy OnBtnExit");
		Assert.True(StandInPlayer.quitRequested);
		h.Quit();
	}

	[Fact]
	public void FirstRunLanguageButtonStoresTheChoice()
	{
		HostProgram h = Start(out _, null);
		Assert.Contains("root_Pending/<please_wait>", h.Run("show"));
		// With no stored language the program first shows a pending screen, and six frames let it
		// reach the language list.
		h.Frames(6);
		// Choosing entry 2 relabels the menus in Chinese at once and stores 2 under lang_selected.
		string screen = Run(h, "show;call MenuInitialSettings OnButtonLang 2;show");
		Assert.Contains("root_LangSelect/0/lang_lable: English", screen);
		Assert.Contains("root_LangSelect/2/lang_lable: 中文", screen);
		Assert.Contains("btn_1P/<play_1p>: 单人游戏", screen);
		Assert.Equal(2, PlayerPrefs.GetInt("lang_selected"));
		h.Quit();
	}

	[Fact]
	public void SecondLanguageRelabelsTheMenusAlsoAfterASceneReload()
	{
		HostProgram h = Start(out _);
		string screen = Run(h, "OnButton_Settings;set MenuSettings.opt_Lang RUSSIAN;show");
		Assert.Contains("SettingsMenue/<settings>: Настройки", screen);
		Assert.Contains("btn_reset/<reset_settings>: Сбросить настройки", screen);
		// Accepting the policy again reloads the scene, so switching back to English afterwards
		// must relabel everything without leftover Russian text.
		screen = Run(h, "OnButton_Back;OnButtonPrivacyPolicy;call ScreenPrivacyPolicy OnBtnAccept;OnButton_Settings;set MenuSettings.opt_Lang English;show");
		Assert.Contains("SettingsMenue/<settings>: Settings", screen);
		Assert.DoesNotContain("Назад", screen);
		h.Quit();
	}

	[Fact]
	public void MainMenuSavedGameIconVersionAndExitQuestion()
	{
		HostProgram h = Start(out _);
		// A one-player game started, paused and left with save-and-exit leaves a continue icon for
		// 1P only on the main menu.
		string screen = Run(h, "OnButton_1P;OnButton_Next;OnButton_Next;call PlayMenuManager OnButtonPause;call PlayMenuManager OnButtonSaveAndExit;show");
		Assert.Contains("MainMenu/loadGameIcon_1p/<continue_game>: Continue", screen);
		Assert.DoesNotContain("loadGameIcon_2p", screen);
		Assert.Contains("MainMenu/lbl_gameversion: v9.0", screen);
		// Exit opens the question panel, No closes it, and Yes sets the quit request.
		Assert.Contains("ExitPanel/btn_no", Run(h, "OnButton_Exit;show"));
		Assert.DoesNotContain("ExitPanel", Run(h, "OnButton_No;show"));
		Run(h, "OnButton_Exit;OnButton_Yes");
		Assert.True(StandInPlayer.quitRequested);
		h.Quit();
	}

	[Theory]
	[InlineData("Rate", -1)]
	[InlineData("Later", 2)]
	[InlineData("Skip", -1)]
	public void RatePromptWhenDueThenTheMainMenu(string button, int periods)
	{
		// With this stored rate time the rate prompt opens at start instead of the main menu.
		HostProgram h = Start(out _, Chosen + "s\trate_notification_time\t1\n");
		string screen = h.Run("show");
		Assert.Contains("panel_RateGame/btn_" + button.ToLower(), screen);
		Assert.DoesNotContain("MainMenu/<main_menu>", screen);
		// The due time is taken before the press: periods of three days in seconds, so Later gives
		// 2 * 3 * 24 * 3600 = 518400 seconds ahead. Rate and Skip store -1.
		long due = SessionManager.GetAbsoluteTime() + periods * 3 * 24 * 3600L;
		screen = Run(h, "OnButtonRateGame_" + button + ";show");
		Assert.Contains("MainMenu/<main_menu>", screen);
		Assert.DoesNotContain("panel_RateGame", screen);
		// For -1 the range is exactly -1; otherwise it allows up to 5 seconds between computing
		// due and the press.
		Assert.InRange(long.Parse(PlayerPrefs.GetString("rate_notification_time")), periods < 0 ? -1 : due, periods < 0 ? -1 : due + 5);
		h.Quit();
	}

	[Fact]
	public void SettingsPersistAcrossAFreshStartAndResetKeepsOnlyThem()
	{
		HostProgram h = Start(out string data);
		// Leaving settings with Back stores the chosen values, so they survive the Quit and
		// restart below.
		Run(h, "OnButton_Settings;set MenuSettings.opt_soundVolume 0.3;set MenuSettings.opt_piecesSpeed 0.8;set MenuSettings.opt_ShowMoves 0;"
			+ "set MenuSettings.opt_DoubleCklick 1;set MenuSettings.opt_CheckMoves 1;set MenuSettings.opt_Lang Chinese;OnButton_Back");
		h.Quit();
		h = HostProgram.Start(data);
		string screen = Run(h, "OnButton_Settings;show");
		// Each entry is "kind value|name", and Replace expands it, so "slider 0.30|soundVolume"
		// becomes "[slider 0.30] UI Root/Menus/SettingsMenue/opt_soundVolume".
		foreach (string s in "slider 0.30|soundVolume,slider 0.80|piecesSpeed,toggle off|ShowMoves,toggle on|DoubleCklick,toggle on|CheckMoves,popup Chinese|Lang".Split(','))
			Assert.Contains("[" + s.Replace("|", "] UI Root/Menus/SettingsMenue/opt_"), screen);
		Assert.Contains("<settings>: 设置", screen);
		Assert.Equal(0.5f, ((MenuSettings)Commands.Find("MenuSettings")).spr_DoubleCklick.alpha);
		// Reset deletes every stored preference; closing the screen writes its own values back.
		Run(h, "call MenuSettings ResetSettings;OnButton_Back");
		// After a reset idxuser is gone, while the sound volume of 0.3 was written back when the
		// screen closed.
		Assert.False(PlayerPrefs.HasKey("idxuser"));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("pref_soundVolume"));
		h.Quit();
	}

	[Fact]
	public void ProfileEditedFromSettingsIsSavedAndMarkedDone()
	{
		HostProgram h = Start(out string data);
		// Reached from settings, the profile screen offers only a forward button, no back.
		string screen = Run(h, "OnButton_Settings;OnButtonProfileEdit;show");
		Assert.Contains("ProfileMenue/button_forward", screen);
		Assert.DoesNotContain("ProfileMenue/button_back", screen);
		screen = Run(h, "type MenuUserInfo.input_name Alexandria Montgomery-Smith;set MenuUserInfo.opt_gender[1] 1;set MenuUserInfo.opt_flag DE;"
			+ "set MenuUserInfo.opt_city 1;OnButton_Next;show");
		// The typed name is cut to its first 20 characters, "Alexandria Montgomer", and the
		// trailing newline checks that nothing follows on the label.
		Assert.Contains("SettingsMenue/lbl_playerName: Alexandria Montgomer\n", screen);
		h.Quit();
		h = HostProgram.Start(data);
		// Saving the profile marks it done, and the mark survives a restart.
		Assert.Equal(1, SessionManager.userInfo_done);
		screen = Run(h, "OnButton_Settings;OnButtonProfileEdit;show");
		// The stored profile reappears in its controls: gender toggle 1 on and 0 off, flag DE and
		// the city toggle on.
		foreach (string s in "input Alexandria Montgomer|input_name,toggle off|opt_gender_0,toggle on|opt_gender_1,popup DE|opt_flag,toggle on|opt_city".Split(','))
			Assert.Contains("[" + s.Replace("|", "] UI Root/Menus/ProfileMenue/"), screen);
		h.Quit();
	}

	[Fact]
	public void MenuFlowWithFadesDressingAndEscape()
	{
		HostProgram h = Start(out _);
		MenuManager mm = (MenuManager)Commands.Find("MenuManager");
		ColorManager cm = (ColorManager)Commands.Find("ColorManager");
		Assert.False(mm.fx_fade.gameObject.activeSelf);
		// The main menu title takes the first white or black label colour, depending on the side
		// SessionManager reports.
		Assert.Equal(SessionManager.GetSide() == 1 ? cm.white_lable[0] : cm.black_lable[0], GameObject.Find("<main_menu>").GetComponent<UILabel>().color);
		Assert.Equal(Vector3.one, GameObject.Find("btn_privacy").transform.localScale);
		Vector3 cam = Camera.main.transform.position;
		// Opening settings moves the camera; Escape then goes back, so the dump after the last
		// "==" separator shows the main menu again.
		string screen = Run(h, "OnButton_Settings;show;key Escape;show");
		Assert.NotEqual(cam, Camera.main.transform.position);
		Assert.Contains("SettingsMenue/<settings>", screen);
		Assert.Contains("MainMenu/btn_1P", screen.Substring(screen.LastIndexOf("==")));
		Assert.False(mm.fade_bg.gameObject.activeSelf);
		// The online path with three Next presses reaches the searching screen, where the ring
		// turns and dots appear over 0.7 seconds.
		Run(h, "OnButton_Online;OnButton_Next;OnButton_Next;OnButton_Next");
		Transform ring = GameObject.Find("ring").transform;
		Quaternion turn = ring.rotation;
		screen = Run(h, "wait 0.7;show");
		Assert.NotEqual(turn, ring.rotation);
		Assert.Matches("OnlineMenu/status_searching/dots: \\.", screen);
		// Three Escapes step back to the main menu; the fourth opens the exit question, and the
		// fifth quits.
		Run(h, "key Escape;key Escape;key Escape");
		Assert.Equal("MainMenu", Open());
		Assert.Contains("ExitPanel/<exit_question>", Run(h, "key Escape;show"));
		h.Run("key Escape");
		Assert.True(StandInPlayer.quitRequested);
		h.Quit();
	}

	[Fact]
	public void OkCancelScreenShowsOkAndCancel()
	{
		HostProgram h = Start(out _);
		((MenuManager)Commands.Find("MenuManager")).menuScreen[4].use_ok_cancell = true;
		string screen = Run(h, "OnButton_Settings;show");
		Assert.Contains("SettingsMenue/button_ok/", screen);
		Assert.Contains("SettingsMenue/button_cancell/", screen);
		Assert.DoesNotContain("SettingsMenue/button_forward", screen);
		Run(h, "OnButton_Ok");
		Assert.Equal("MainMenu", Open());
		h.Quit();
	}

	[Fact]
	public void AdManagerShowsNothingSoTheGameLoadsWithoutTheAdWait()
	{
		HostProgram h = Start(out _);
		Run(h, "OnButton_2P;OnButton_Next");
		Assert.Equal(0, SessionManager.GetPuser());
		// No full-screen ad is shown, so the next Next loads scene 2 straight away.
		Assert.False(AdManager.instance.AdShowFullscreen(AdTag.HomeTransition));
		h.Run("call MenuManager OnButton_Next");
		Assert.Equal(2, Application.loadedLevel);
		h.Quit();
	}

	// ------------------------------------------------------------ rules
	[Fact]
	public void SessionManagerSettingsDefaultsAndStoredValues()
	{
		// With no stored prefs every setting has its default; the expected values follow the order
		// of the getters below.
		HostProgram h = Start(out string data, null);
		Assert.Equal(new object[] { 1f, 0.5f, 1, 0, 0, 0, true, 0, -1, "_u", false, false },
			new object[] { SessionManager.pref_soundVolume, SessionManager.pref_pieces_speed, SessionManager.pref_pieces_showMoves, SessionManager.pref_doubleCklick,
				SessionManager.pref_checkMoves, SessionManager.GetLangSelected(), SessionManager.IsLangNeedChange(), SessionManager.userInfo_done,
				SessionManager.GetPlayerGender(false), SessionManager.GetFlagCode(false), SessionManager.GetCityState(), SessionManager.GetRateNotificationState() });
		// The default player name is "Player " followed by id_uniq.
		Assert.Equal("Player " + SessionManager.id_uniq, SessionManager.GetPlayerName(false));
		SessionManager.pref_soundVolume = 0.25f;
		SessionManager.pref_checkMoves = 1;
		SessionManager.userInfo_done = 1;
		SessionManager.SetLangSelected(1);
		SessionManager.SetPlayerName("Bob");
		// OnRateNotification(0) turns the rate prompt on, which the restart shows as true; -1
		// turns it off.
		SessionManager.OnRateNotification(0);
		SessionManager.SaveSettings();
		h.Quit();
		h = HostProgram.Start(data);
		// After the restart language 1 no longer needs a change, and lang reads "RUS".
		Assert.Equal(new object[] { 0.25f, 1, 1, 1, false, "RUS", "Bob", true },
			new object[] { SessionManager.pref_soundVolume, SessionManager.pref_checkMoves, SessionManager.userInfo_done, SessionManager.GetLangSelected(),
				SessionManager.IsLangNeedChange(), SessionManager.lang, SessionManager.GetPlayerName(false), SessionManager.GetRateNotificationState() });
		SessionManager.OnRateNotification(-1);
		Assert.False(SessionManager.GetRateNotificationState());
		h.Quit();
	}

	[Fact]
	public void MenuFlowNextAndBackByGameMode()
	{
		HostProgram h = Start(out _);
		SessionManager.registered = true;
		// Each step is "button screen"; the loop presses the button and expects that screen next,
		// covering the next and back order for each game mode.
		string path = "OnButton_1P GameMenu,OnButton_Next AIMenue,OnButton_Back GameMenu,OnButton_Back MainMenu,"
			+ "OnButton_2P GameMenu,OnButton_Next TimeControlMenue,OnButton_Back GameMenu,OnButton_Back MainMenu,"
			+ "OnButton_Online GameMenu,OnButton_Next TimeControlMenue,OnButton_Next ProfileMenue,OnButton_Back TimeControlMenue,"
			+ "OnButton_Next OnlineMenu,OnButtonAutomatch Automatch1,OnButton_Next Automatch2,OnButton_Back Automatch1,OnButton_Back OnlineMenu,"
			+ "OnButton_Back TimeControlMenue,OnButton_Back GameMenu,OnButton_Back MainMenu,OnButton_Replays MenuReplay,OnButton_Back MainMenu,"
			+ "OnButton_Settings SettingsMenue,OnButtonProfileEdit ProfileMenue,OnButton_Next SettingsMenue,OnButton_Ok MainMenu";
		foreach (string step in path.Split(','))
		{
			string[] w = step.Split(' ');
			h.Run("call MenuManager " + w[0]);
			// The whole step string is compared, so a failure shows which button led to the wrong
			// screen.
			Assert.Equal(step, w[0] + " " + Open());
		}
		h.Quit();
	}

	[Fact]
	public void TranslationLookupByWordId()
	{
		HostProgram h = Start(out _);
		LangInternational li = LangInternational.instance;
		// The loop counts down and ends on language 0, so the "<minutes>" check below reads the
		// language-0 text.
		for (int l = 2; l >= 0; l--)
		{
			li.TranslateItems(l);
			foreach (string id in new[] { "<any>", "<any2>", "<any3>", "<lan_only_good>", "<lan_above_medium>", "<chat_banned_message>" })
				Assert.NotEmpty(li.TranslateItemValue(id));
			foreach (GameObject go in StandInPlayer.AllObjects())
			{
				LangItem it = go.GetComponent<LangItem>();
				// Each active translated label ends with its translation; EndsWith allows text
				// placed before it.
				if (it != null && go.activeInHierarchy) Assert.EndsWith(li.TranslateItemValue(go.name), it.lbl.text);
			}
		}
		UILabel lbl = GameObject.Find("lbl_gameversion").GetComponent<UILabel>();
		li.TranslateItemValue("<minutes>", "5", lbl);
		Assert.Equal("5 min", lbl.text);
		// Country codes are matched regardless of case for "us" and "RU", and "CN" gives -1.
		Assert.Equal(new[] { 0, 1, -1 }, new[] { li.CountryCodeToLangId("us"), li.CountryCodeToLangId("RU"), li.CountryCodeToLangId("CN") });
		h.Quit();
	}
}
