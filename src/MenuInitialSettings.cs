/*
 * Language picker shown at first start-up. When opened without a known location, it shows a
 * pending panel and asks SessionManager for the location. Update then waits until the location
 * arrives or 6 seconds pass. After that it either builds the language buttons, or closes the menu
 * when SessionManager says no language change is needed. InitButtons chooses a default language
 * and moves it to the first button. It stores language ids as button names, and OnButtonLang reads
 * them back.
 */
using UnityEngine;
using System;

public class MenuInitialSettings : MonoBehaviour {

	public MenuScreen menuScreen;
	public GameObject[] buttons;
	public GameObject root_Pending;
	public GameObject root_LangSelect;

	/// <summary>
	/// Seconds spent waiting for the location. Update adds to it only while pending is true.
	/// </summary>
	public float pending_time;
	bool pending;

	string[] langs;

	// Use this for initialization
	void Awake () {

		// Names of every LangInternational.LangID member.
		langs = Enum.GetNames (typeof(LangInternational.LangID));


	}
	
	// Update is called once per frame
	void Update () {
		if (pending) {
			pending_time += Time.deltaTime;

			// The wait ends after more than 6 seconds, or as soon as a location is available.
			if (pending_time > 6f || SessionManager.IsLocAvailable ()) {
				pending = false;
				root_Pending.gameObject.SetActive (false);
				root_LangSelect.gameObject.SetActive (true);

				if (SessionManager.IsLangNeedChange ()) {
					InitButtons ();
				} else {
					menuScreen.CloseMenu ();
				}

			}
		}
	}

	public void OnMenuOpened()
	{
		if (!SessionManager.IsLocAvailable ()) {
			pending = true;
			SessionManager.OnLocationRequest ();
			root_Pending.gameObject.SetActive (true);
			root_LangSelect.gameObject.SetActive (false);

		} else {
			pending = false;
			root_Pending.gameObject.SetActive (false);
			root_LangSelect.gameObject.SetActive (true);

			InitButtons();
		}
	}

	void InitButtons()
	{
		int def_lang = 0;

		// With a location, its country code chooses the language if LangInternational has one for
		// it; otherwise it stays 0.
		if(SessionManager.IsLocAvailable())
		{
			if(LangInternational.instance.IsCountryCodeHasLang(SessionManager.GetLocationCode()))
			{
				def_lang = LangInternational.instance.CountryCodeToLangId(SessionManager.GetLocationCode());
			}
		}
		else
		{
			// Takes the first three letters of Unity's SystemLanguage name, so Chinese gives "CHI"
			// and Russian gives "RUS".
			string lang = Application.systemLanguage.ToString().Substring(0,3).ToUpper();
			if(lang=="CHI")
			{
				def_lang = 2;
			}
			else if( (lang=="RUS") || (lang=="BEL") || (lang=="BUL"))
			{
				def_lang = 1;
			}
			else
			{
				def_lang = 0;
			}
		}

		// Names the buttons "0" to "n-1", so each name is a language id.
		for(int i=0;i<buttons.Length;i++)
		{
			buttons[i].name = i.ToString();
		}

		int location_index = 0;
		// Finds the button named after def_lang. If no name matches, location_index stays 0 and no
		// swap happens.
		for(int i=0;i<buttons.Length;i++)
		{
			if( buttons[i].name == def_lang.ToString() )
				location_index=i;
		}

		// Swaps names so the first button carries the default. For example, def_lang 2 with three
		// buttons gives the names "2", "1", "0".
		if(location_index!=0)
		{
			string tmpname = buttons[0].name;
			buttons[0].name =def_lang.ToString();
			buttons[location_index].name =tmpname;
		}

		for(int i=0;i<buttons.Length;i++)
		{
			// A name that does not parse gives id 0.
			int id = 0;
			int.TryParse(buttons[i].name,out id);

			LangInternational.instance.GetLangDescription(id,buttons[i].transform.Find("lang_lable").GetComponent<UILabel>());
		}
		SessionManager.CountryLangExistence();
		LangInternational.instance.TranslateItems(def_lang);
	}

	public void OnButtonLang(GameObject btn)
	{
		int key_id = 0;
		// The name set by InitButtons is the language id that gets stored and applied.
		int.TryParse(btn.name,out key_id);
		SessionManager.SetLangSelected(key_id);
		LangInternational.instance.TranslateItems(key_id);
		menuScreen.CloseMenu();
	}

	public void OnMenuClosed()
	{
		
	}
}
