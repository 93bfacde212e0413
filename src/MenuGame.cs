/*
 * Keeps the game-options screen's toggles and SessionManager's side and style settings in step.
 * OnMenuOpened copies the saved side (PlayerPrefs "opt_side") and the style, board and pieces
 * values into their toggle groups. It then locks the colour toggles for online play when
 * GetPuser() is not 1, and for two-player games. The *Changed handlers write each toggle choice
 * back to SessionManager, and OnMenuClosed applies and saves what they set.
 */
using UnityEngine;

public class MenuGame : MonoBehaviour {

	/// <summary>
	/// Read only by Button_Frw, which returns at once while it is true.
	/// </summary>
	bool panel_animation=false;
	public GameObject[] style_promo_mesh;
	public Material[] style_white;
	public Material[] style_black;
	bool menu_opened=false;

	/// <summary>
	/// Index 0, 1 and 2 stand for side values 0, 1 and -1, in the same order as in OnMenuOpened and
	/// ColorChanged.
	/// </summary>
	public UIToggle[] opt_color = new UIToggle[3];
	public UISprite[] opt_color_sprite = new UISprite[3];
	public UIToggle[] opt_style = new UIToggle[3];
	public UIToggle[] opt_style_board = new UIToggle[2];
	public UIToggle[] opt_style_pieces = new UIToggle[2];


	// Update is called once per frame
	void Update () {
	}

	public void OnMenuOpened()
	{
		// The saved side is shown when playing offline, or online when GetPuser() is 1. Otherwise
		// the first toggle is forced on.
		if(  (SessionManager.GetGameMode()!=SessionManager.GameMode.Online )
			|| (SessionManager.GetPuser()==1)  )
		{
			// Maps 0 to toggle 0, 1 to toggle 1 and -1 to toggle 2. Any other stored value turns
			// no toggle on.
			switch(PlayerPrefs.GetInt("opt_side"))
			{
			case(0):
				opt_color[0].value=true;
				break;
			case(1):
				opt_color[1].value=true;
				break;
			case(-1):
				opt_color[2].value=true;
				break;
			}

		}
		else
		{
			opt_color[0].value=true; //from this player's POV
		}

		switch(SessionManager.style)
		{
		case(0):
			opt_style[0].value=true;
			break;
		case(1):
			opt_style[1].value=true;
			break;
		case(2):
			opt_style[2].value=true;
			break;
		}

		switch(SessionManager.style_board)
		{
		case(0):
			opt_style_board[0].value=true;
			break;
		case(1):
			opt_style_board[1].value=true;
			break;
		}

		Debug.Log (SessionManager.style_pieces);
		switch(SessionManager.style_pieces)
		{
		case(0):
			opt_style_pieces[0].value=true;
			break;
		case(1):
			opt_style_pieces[1].value=true;
			break;
		}


		// Runs after the switches above, so for these two modes it overrides the side shown.
		// Disabled colliders block taps, and an alpha of 0.5 dims the options that cannot be
		// picked.
		if(  (SessionManager.GetGameMode()==SessionManager.GameMode.Online )
			&& (SessionManager.GetPuser()!=1)  )
		{
			opt_color[1].GetComponent<Collider>().enabled=false;
			opt_color[0].GetComponent<Collider>().enabled=false;
			opt_color[2].GetComponent<Collider>().enabled=false;
			opt_color[1].value=false;
			opt_color[0].value=true; //from this player's POV
			opt_color[2].value=false;

			opt_color_sprite[1].alpha=0.5f;
			opt_color_sprite[0].alpha=1f;
			opt_color_sprite[2].alpha=0.5f;
		}
		else if(SessionManager.GetGameMode()==SessionManager.GameMode.TwoP)
		{
			opt_color[1].GetComponent<Collider>().enabled=false;
			opt_color[0].GetComponent<Collider>().enabled=false;
			opt_color[2].GetComponent<Collider>().enabled=false;
			opt_color[1].value=true;
			opt_color[0].value=false; //from this player's POV
			opt_color[2].value=false;
			opt_color_sprite[1].alpha=1f;
			opt_color_sprite[0].alpha=0.5f;
			opt_color_sprite[2].alpha=0.5f;
		}
		else
		{
			// Colliders and alphas are restored here because an earlier opening in another mode
			// may have disabled or dimmed them.
			opt_color[0].GetComponent<Collider>().enabled=true;
			opt_color[1].GetComponent<Collider>().enabled=true;
			opt_color[2].GetComponent<Collider>().enabled=true;
			opt_color_sprite[0].alpha=1f;
			opt_color_sprite[1].alpha=1f;
			opt_color_sprite[2].alpha=1f;
		}
		
		menu_opened=true;
	}
	
	public void OnMenuClosed()
	{
		menu_opened=false;
		// Options are applied before the side is saved.
		SessionManager.ApplyGameOptions();
		SessionManager.SaveOptSide();
	}

	public void Button_Frw()
	{
		if(panel_animation)return;

	}

	public void ColorChanged()
	{
		// Checks run in index order, so if more than one toggle is on the last one wins. For
		// example, toggles 0 and 2 both on gives opt_side -1.
		if(opt_color[0].value)
			SessionManager.opt_side=0;
		
		if(opt_color[1].value)
			SessionManager.opt_side=1;

		if(opt_color[2].value)
			SessionManager.opt_side=-1;
	}

	public void StyleChanged()
	{
		// Same rule as ColorChanged. Toggle i sets style i, and the highest toggle that is on
		// wins.
		if(opt_style[0].value)
			SessionManager.style=0;
	
		if(opt_style[1].value)
			SessionManager.style=1;

		if(opt_style[2].value)
			SessionManager.style=2;	
	}

	public void StyleBoardChanged()
	{
		if(opt_style_board[0].value)
			SessionManager.style_board=0;
		
		if(opt_style_board[1].value)
			SessionManager.style_board=1;	
	}

	public void StylePiecesChanged()
	{
		if(opt_style_pieces[0].value)
			SessionManager.style_pieces=0;
		
		if(opt_style_pieces[1].value)
			SessionManager.style_pieces=1;	
	}

}
