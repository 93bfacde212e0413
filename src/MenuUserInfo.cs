using UnityEngine;

/// <summary>
/// Profile screen: player name, gender, flag and whether the city is shown to other players.
/// The values are written back only when MenuManager closes the screen with save; that also
/// marks the profile as done, which online play asks for.
/// </summary>
public class MenuUserInfo : MonoBehaviour
{
	public UIInput input_name;
	public UIToggle[] opt_gender = new UIToggle[2];
	public UISprite flag;
	public UIPopupList opt_flag;
	public UIToggle opt_city;
	public UILabel lbl_city;

	bool menu_opened;

	// The online profile carries the name in a 20-character field.
	int name_length_max = 20;

	void Update()
	{
		if (!menu_opened) return;

		// The flag sprite follows the popup while the screen is open.
		flag.spriteName = opt_flag.value.ToLower();
	}

	public void OnMenuOpened()
	{
		input_name.value = SessionManager.GetPlayerName(false);

		// Gender 0 and 1 map to toggles 0 and 1; any other value, such as -1 for not given, leaves
		// both off.
		int gender = SessionManager.GetPlayerGender(false);
		opt_gender[0].value = (gender == 0);
		opt_gender[1].value = (gender == 1);

		// The popup lists flag codes; the current code is added when it is not among them, so the
		// screen always shows the flag in use.
		string flagCode = SessionManager.GetFlagCode(false);
		if (flagCode != string.Empty && !opt_flag.items.Contains(flagCode))
		{
			opt_flag.AddItem(flagCode);
		}
		opt_flag.value = flagCode;
		flag.spriteName = flagCode.ToLower();

		opt_city.value = SessionManager.GetCityState();
		lbl_city.text = SessionManager.GetLocCity();

		menu_opened = true;
	}

	/// <summary>
	/// An empty name keeps the previous one, and a longer one is cut to name_length_max characters.
	/// Without save the edits are dropped and the next opening shows the stored profile again.
	/// </summary>
	public void OnMenuClosed(bool save)
	{
		menu_opened = false;
		if (!save) return;

		string name = input_name.value.Trim();
		if (name.Length > name_length_max)
		{
			name = name.Substring(0, name_length_max).Trim();
		}
		if (name != string.Empty)
		{
			SessionManager.SetPlayerName(name);
		}

		if (opt_gender[0].value)
		{
			SessionManager.SetPlayerGender(0);
		}
		if (opt_gender[1].value)
		{
			SessionManager.SetPlayerGender(1);
		}

		SessionManager.SetFlagCode(opt_flag.value);
		SessionManager.SetCityState(opt_city.value);

		SessionManager.userInfo_done = 1;
		SessionManager.SaveSettings();
	}
}
