/*
 * Mirrors SessionManager preferences into NGUI widgets when the menu opens. While open, it applies
 * volume and language live each frame, and on close it writes every slider and toggle back and
 * saves. The language popup holds the descriptions of languages 0 to 2, and Update maps the chosen
 * entry back to an index. Instances with main false skip Start's popup setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuSettings : MonoBehaviour
{
	public UISprite flag;
	public UISlider opt_soundVolume;
	public UISlider opt_piecesSpeed;
	public UIToggle opt_ShowMoves;
	public UIToggle opt_CheckMoves;
	public UIToggle opt_DoubleCklick;
	public UILabel lbl_playerName;
	public UIPanel spr_DoubleCklick;
	public UIPopupList opt_Lang;
	private bool menu_opened;
	public	bool main = true;
	/// <summary>
	/// Static, so shared by every instance; set once the player is signed in and not read in this
	/// code.
	/// </summary>
	private static bool signed_processed;
	
	private void Start()
	{
		if (!main)
		{
			return;
		}
		this.opt_Lang.items = new List<string>();
		this.opt_Lang.AddItem(LangInternational.instance.GetLangDescription(0));
		this.opt_Lang.AddItem(LangInternational.instance.GetLangDescription(1));
		this.opt_Lang.AddItem(LangInternational.instance.GetLangDescription(2));
		// Only languages 0 and 1 are preselected here; OnMenuOpened later sets the value from the
		// current language.
		if (SessionManager.GetLangSelected() == 0)
		{
			this.opt_Lang.value = this.opt_Lang.items[0];
		}
		else if (SessionManager.GetLangSelected() == 1)
		{
			this.opt_Lang.value = this.opt_Lang.items[1];
		}
		if (SessionManager.GetSignedIn() == 1 && !MenuSettings.signed_processed)
		{
			MenuSettings.signed_processed = true;
		}
	}
	
	private void Update()
	{
		if (!this.menu_opened)
		{
			return;
		}
		SessionManager.pref_soundVolume = this.opt_soundVolume.value;
		AudioListener.volume = SessionManager.pref_soundVolume;
		// With move checking on, the double-click option is dimmed to half alpha and its collider
		// disabled. The alpha test makes this run only on a change, not every frame.
		if (this.opt_CheckMoves.value)
		{
			if (this.spr_DoubleCklick.alpha != 0.5f)
			{
				this.spr_DoubleCklick.alpha = 0.5f;
				this.opt_DoubleCklick.GetComponent<Collider>().enabled = false;
			}
		}
		else if (this.spr_DoubleCklick.alpha != 1f)
		{
			this.spr_DoubleCklick.alpha = 1f;
			this.opt_DoubleCklick.GetComponent<Collider>().enabled = true;
		}
		int lang_id = 0;
		// The chosen popup entry maps to language 0, 1 or 2; any other value counts as 0.
		if (this.opt_Lang.value == this.opt_Lang.items[0])
		{
			lang_id = 0;
		}
		if (this.opt_Lang.value == this.opt_Lang.items[1])
		{
			lang_id = 1;
		}
		if (this.opt_Lang.value == this.opt_Lang.items[2])
		{
			lang_id = 2;
		}
		// Retranslation and saving happen only when the chosen language differs from the current
		// one.
		if ((int)LangInternational.instance.GetLangCurrent() != lang_id)
		{
			LangInternational.instance.TranslateItems(lang_id);
			SessionManager.SetLangSelected(lang_id);
		}
	}
	
	/// <summary>
	/// Deletes every PlayerPrefs key, not only these settings.
	/// </summary>
	public void ResetSettings()
	{
		PlayerPrefs.DeleteAll();
	}
	
	/// <summary>
	/// Stored flags are ints, 1 meaning on; anything else shows as off.
	/// </summary>
	public void OnMenuOpened()
	{
		this.opt_soundVolume.value = SessionManager.pref_soundVolume;
		this.opt_piecesSpeed.value = SessionManager.pref_pieces_speed;
		this.opt_ShowMoves.value = (SessionManager.pref_pieces_showMoves == 1);
		this.opt_DoubleCklick.value = (SessionManager.pref_doubleCklick == 1);
		this.opt_CheckMoves.value = (SessionManager.pref_checkMoves == 1);
		this.lbl_playerName.text = SessionManager.GetPlayerName(false);
		this.opt_Lang.value = LangInternational.instance.GetLangDescription((int)LangInternational.instance.GetLangCurrent());
		this.flag.spriteName = SessionManager.GetFlagCode(false).ToLower();
		this.flag.spriteName = SessionManager.GetFlagCode(false).ToLower();
		this.menu_opened = true;
	}
	
	/// <summary>
	/// Writes widget state back as 1/0 flags, applies the volume and persists everything with
	/// SaveSettings.
	/// </summary>
	public void OnMenuClosed()
	{
		SessionManager.pref_pieces_speed = this.opt_piecesSpeed.value;
		SessionManager.pref_soundVolume = this.opt_soundVolume.value;
		if (this.opt_CheckMoves.value)
		{
			SessionManager.pref_checkMoves = 1;
		}
		else
		{
			SessionManager.pref_checkMoves = 0;
		}
		if (this.opt_DoubleCklick.value)
		{
			SessionManager.pref_doubleCklick = 1;
		}
		else
		{
			SessionManager.pref_doubleCklick = 0;
		}
		AudioListener.volume = SessionManager.pref_soundVolume;
		if (this.opt_ShowMoves.value)
		{
			SessionManager.pref_pieces_showMoves = 1;
		}
		else
		{
			SessionManager.pref_pieces_showMoves = 0;
		}
		SessionManager.SaveSettings();
		this.menu_opened = false;
	}
	
	/// <summary>
	/// Does nothing unless the platform social user is signed in; submits to leaderboards 0 and 1.
	/// </summary>
	public void OnButton_LederBoard()
	{
		if (!Social.localUser.authenticated)
		{
			return;
		}
		SessionManager.LeaderboardScore(0, false);
		SessionManager.LeaderboardScore(1, false);
	}
}
