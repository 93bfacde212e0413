/*
 * Main menu panel. Awake publishes the instance, and Start tells SessionManager the main menu is
 * up, forces landscape-left and shows the version. Start also hides the privacy shortcut and sets
 * whether the buy button shows, which appears only when purchases are available and GetPuser() is
 * 0. OnMenuOpened shows the load-game icon that matches the saved game's mode, and
 * OnClientRegister re-checks the buy button.
 */
using UnityEngine;

public class MenuMain : MonoBehaviour {

	public static MenuMain instance;
	public UIPanel panel_root;
	public UISprite button_online_sprite;
	public UIButton button_online;
	public GameObject button_buy;
	public UIButton button_leaderboards;
	public UISprite button_leaderboards_sprite;

	public GameObject loadGameIcon_1p;
	public GameObject loadGameIcon_2p;

	public UILabel lbl_gameversion;

	// Use this for initialization
	void Awake () 
	{
		instance = this;
	}
	
	void Start () 
	{
		SessionManager.OnMainMenu();
		if(Screen.orientation != ScreenOrientation.LandscapeLeft)
		{
			Screen.orientation=ScreenOrientation.LandscapeLeft;
		}
		lbl_gameversion.text = SessionManager.GetGameVersionCurrentFormatted(true);

		UpdateButtons();

		// Transform.Find returns null when the path is absent, so the shortcut is hidden only if
		// it exists.
		Transform policy_consent_shortcut = panel_root.transform.Find("top_left/button_PrivacyPolicy");
		if(policy_consent_shortcut!=null)policy_consent_shortcut.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () 
	{

	}

	public void OnMenuOpened()
	{
		// At most one icon shows, because the saved mode string is either "OneP" or "TwoP" or
		// neither.
		loadGameIcon_1p.SetActive(PlayerPrefs.GetString("savegame_mode")=="OneP");
		loadGameIcon_2p.SetActive(PlayerPrefs.GetString("savegame_mode")=="TwoP");
	}

	public void OnMenuClosed()
	{
		
	}

	public void OnClientRegister()
	{
		UpdateButtons();
	}

	void UpdateButtons()
	{
		button_buy.gameObject.SetActive(SessionManager.instance.IsPurchasesAvailable() && (SessionManager.GetPuser()==0));
	}
}
