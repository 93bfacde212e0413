/*
 * Fills the end-of-game panel when a game finishes. Init writes the names, flags and clock times,
 * hides every result and reason marker, then shows the ones that match the end condition and the
 * local side. It also sets which buttons work, based on game mode and end condition. Outside
 * two-player mode it shows the rating change, reusing a stored delta once the outcome is saved.
 * OnBtnSaveReplay passes the game record and the game_outcome kept by Init to the replay manager,
 * so Init must run first.
 */
using UnityEngine;

public class ElementGameOver : MonoBehaviour {

	public ColorManager colorManager;
	public PlayerTimeManager pTime;
	public GameObject set_elo_rating;
	
	public UIButton btn_retake;
	public UIButton btn_offerRematch;
	public UIButton[] btn_undo;
	public UIButton btn_saveReplay;
	public Transform buttons_group;
	public GameObject[] info_Wins;
	public GameObject[] info_Looses;
	public GameObject[] info_Draw;
	
	public GameObject[] info2_Checkmated;
	public GameObject[] info2_RESIGNED;
	public GameObject[] info2_DISCONNECTED;
	public GameObject[] info2_TimeOver;
	public GameObject info2_DrawByAgreement;
	public GameObject[] info2_DrawByStalemate;
	public GameObject info2_DrawBy50;
	public GameObject info2_DrawByThreeFold;
	public GameObject info2_DrawByInsufficient;
	
	public UILabel elo_value;
	public GameObject elo_fx_green;
	public GameObject elo_fx_red;
	
	public UISprite[] flag;
	public UILabel[] info_playername;
	public GameObject[] set_timer;
	public UILabel[] info_timer;
	
	/// <summary>
	/// Outcome code passed to Init and kept so OnBtnSaveReplay can pass it on with the replay.
	/// </summary>
	private int game_outcome;
	
	public LangItem infResigPanlty;
	
	public void DisableRematchButton()
	{	
		Debug.Log("btn_offerRematch");
		// Disabling the collider stops clicks from reaching the button, and the halved alpha shows
		// it as greyed out. Init sets the collider back on and the alpha back to 1 when a rematch
		// is allowed.
		btn_offerRematch.GetComponent<Collider>().enabled = false;
		btn_offerRematch.defaultColor = new Color(btn_offerRematch.defaultColor.r,btn_offerRematch.defaultColor.g,btn_offerRematch.defaultColor.b,0.5f);
	}
	
	public void Init(int _game_outcome, ChessManager.GameCondition game_cond)
	{
		Debug.Log(game_cond);
		game_outcome = _game_outcome;
		
		info_playername[0].text = PlayMenuManager.player1_name;
		info_playername[1].text = PlayMenuManager.player2_name;
		
		flag[0].spriteName = SessionManager.GetFlagCode(false).ToLower();
		if (SessionManager.GetGameMode()==SessionManager.GameMode.Online)
			flag[1].spriteName = SessionManager.GetFlagCode(true).ToLower();
		else
			flag[1].spriteName = SessionManager.flag_rand;
		
		if (SessionManager.GetGameMode()==SessionManager.GameMode.TwoP)
			flag[1].spriteName = SessionManager.GetFlagCode(false).ToLower();
			
		for (int p=0; p<2; p++)
		{
			// Example: 125.7 seconds gives min = 2 and sec = floor(125.7 - 120) = 5, shown as
			// "02:05".
			int min = Mathf.FloorToInt(pTime.GetPlayerTimePassed(p) / 60f);
			int sec = Mathf.FloorToInt(pTime.GetPlayerTimePassed(p) - (min * 60));
			
			// A single "0" is added before values under 10 so each field has at least two digits;
			// 100 or more minutes just makes the field wider.
			string min_txt = string.Empty;
			if (min < 10)
				min_txt = "0";
			string sec_txt = string.Empty;
			if (sec < 10)
				sec_txt = "0";
		
			info_timer[p].text = min_txt + min.ToString() + ":" + sec_txt + sec.ToString();
		}
		
		infResigPanlty.gameObject.SetActive(false);
		
		// All markers are hidden first, so only the ones the switch below turns on stay visible,
		// whatever an earlier call left showing.
		info_Wins[0].SetActive(false);
		info_Wins[1].SetActive(false);
		info_Looses[0].SetActive(false);
		info_Looses[1].SetActive(false);
		info_Draw[0].SetActive(false);
		info_Draw[1].SetActive(false);
		
		info2_Checkmated[0].SetActive(false);
		info2_Checkmated[1].SetActive(false);
		info2_RESIGNED[0].SetActive(false);
		info2_RESIGNED[1].SetActive(false);
		info2_DISCONNECTED[0].SetActive(false);
		info2_DISCONNECTED[1].SetActive(false);
		info2_TimeOver[0].SetActive(false);
		info2_TimeOver[1].SetActive(false);
		info2_DrawByStalemate[0].SetActive(false);
		info2_DrawByStalemate[1].SetActive(false);
		info2_DrawByAgreement.SetActive(false);
		info2_DrawBy50.SetActive(false);
		info2_DrawByThreeFold.SetActive(false);
		info2_DrawByInsufficient.SetActive(false);
		
		// Undo is locked for online games and for resignations and time-outs; every other ending
		// allows it.
		if (SessionManager.GetGameMode() == SessionManager.GameMode.Online || game_cond == ChessManager.GameCondition.PLAYER_RESIGNED || game_cond == ChessManager.GameCondition.OPPONENT_RESIGNED || game_cond == ChessManager.GameCondition.B_TIMEOVER || game_cond == ChessManager.GameCondition.W_TIMEOVER)
		{
			btn_undo[0].GetComponent<Collider>().enabled = false;
			btn_undo[1].GetComponent<Collider>().enabled = false;
		}
		else
		{
			btn_undo[0].GetComponent<Collider>().enabled = true;
			btn_undo[1].GetComponent<Collider>().enabled = true;
		}
		
		Vector3 pos = buttons_group.localPosition;
		// The buttons group is centred (x = 0) in portrait and moved to x = 260 in any other
		// orientation.
		if (Screen.orientation == ScreenOrientation.Portrait)
			pos.x = 0;
		else
			pos.x = 260;
		buttons_group.localPosition = pos;
		
			if (SessionManager.GetGameMode()==SessionManager.GameMode.Online)
			{
				btn_retake.gameObject.SetActive(false);
				btn_offerRematch.gameObject.SetActive(true);
				// Rematch is greyed out when the opponent's gameversion is below 6 or either side
				// disconnected. Otherwise it is switched back on at full alpha, undoing any
				// earlier DisableRematchButton.
				if (SessionManager.instance.GetOnlineGameInfo().player_opponent.gameversion < 6 || game_cond == ChessManager.GameCondition.OPPONENT_DISCONNECTED || game_cond == ChessManager.GameCondition.PLAYER_DISCONNECTED)
					DisableRematchButton();
				else
				{
					btn_offerRematch.GetComponent<Collider>().enabled = true;
					btn_offerRematch.defaultColor = new Color(btn_offerRematch.defaultColor.r,btn_offerRematch.defaultColor.g,btn_offerRematch.defaultColor.b,1f);
				}
			}
			else
			{
				btn_retake.gameObject.SetActive(true);
				btn_offerRematch.gameObject.SetActive(false);
				Debug.Log("btn_offerRematch");
			}
		
		if (SessionManager.GetGameMode()!=SessionManager.GameMode.TwoP)
		{
			int game_rating_delta=0;
			
			// When gmaeOutcome_saved is set, the stored elo_delta is shown instead of calling
			// RatingStats again.
			if (SessionManager.gmaeOutcome_saved) // do not calculate again
				game_rating_delta=SessionManager.elo_delta;
			else
				game_rating_delta = SessionManager.RatingStats(game_outcome, SessionManager.PenaltyCondition());
			
			// The penalty line appears only when PenaltyCondition holds and penalty_points is
			// positive. It is prefixed in the red colour tag, for example "-15".
			if (SessionManager.PenaltyCondition() && SessionManager.penalty_points > 0)
			{
				infResigPanlty.gameObject.SetActive(true);
				infResigPanlty.ApplyPrefix("[-][A32900]-" + SessionManager.penalty_points + "[-] ", true, -1);
			}	
			
			set_elo_rating.SetActive(true);
			
			elo_fx_red.SetActive(false);
			elo_fx_green.SetActive(false);
			
			string elo_prefix = string.Empty;
			
			// A positive delta gets a green "+" and the green effect, and a negative one gets red.
			// Zero gets neither. Example: elo 1500 and delta 12 show "1500 ([99CC00] +12[-])".
			if (game_rating_delta>0)
			{
				elo_prefix="[99CC00] +";
				elo_fx_green.SetActive(true);
			}
			if (game_rating_delta<0)
			{
				elo_prefix="[A32900]";
				elo_fx_red.SetActive(true);
			}
			
			elo_value.text = SessionManager.elo.ToString() + " ("+elo_prefix+ game_rating_delta.ToString() + "[-])";
		}
		else
		{
			set_elo_rating.SetActive(false);
			infResigPanlty.gameObject.SetActive(false);
		}
		
		// Win and loss markers use slot 0 for the local player and slot 1 for the opponent,
		// matching the name labels. Checkmate, time-over and stalemate reasons are indexed by the
		// colour in the condition name. Resign and disconnect reasons choose their slot from
		// GetSide. Any condition not listed leaves every marker hidden.
		switch (game_cond)
		{
		case ChessManager.GameCondition.FIFTYMOVES:
			info2_DrawBy50.SetActive(true);
			info_Draw[1].SetActive(true);
			info_Draw[0].SetActive(true);
			break;
		case ChessManager.GameCondition.THREEFOLD:
			info2_DrawByThreeFold.SetActive(true);
			info_Draw[1].SetActive(true);
			info_Draw[0].SetActive(true);
			break;
		case ChessManager.GameCondition.PLAYER_RESIGNED:
			// With side 1, the local player's resignation is marked in slot 0, otherwise in slot
			// 1. Either way the local player gets the loss.
			if (SessionManager.GetSide()==1)
				info2_RESIGNED[0].SetActive(true);
			else
				info2_RESIGNED[1].SetActive(true);
			
			info_Wins[1].SetActive(true);
			info_Looses[0].SetActive(true);
			break;
		case ChessManager.GameCondition.PLAYER_DISCONNECTED:
			if (SessionManager.GetSide()==1)
				info2_DISCONNECTED[0].SetActive(true);
			else
				info2_DISCONNECTED[1].SetActive(true);
			
			info_Wins[1].SetActive(true);
			info_Looses[0].SetActive(true);
			break;
		case ChessManager.GameCondition.OPPONENT_RESIGNED:
			// The opponent's resignation uses the slot opposite to the local player's, and the
			// local player gets the win.
			if (SessionManager.GetSide()==1)
				info2_RESIGNED[1].SetActive(true);
			else
				info2_RESIGNED[0].SetActive(true);
			
			info_Wins[0].SetActive(true);
			info_Looses[1].SetActive(true);
			break;
		case ChessManager.GameCondition.OPPONENT_DISCONNECTED:
			if (SessionManager.GetSide()==1)
				info2_DISCONNECTED[1].SetActive(true);
			else
				info2_DISCONNECTED[0].SetActive(true);
			
			info_Wins[0].SetActive(true);
			info_Looses[1].SetActive(true);
			break;
		case ChessManager.GameCondition.DRAW_AGREEMENT:
			info2_DrawByAgreement.SetActive(true);
			info_Draw[1].SetActive(true);
			info_Draw[0].SetActive(true);
			break;
		case ChessManager.GameCondition.STALEMATE_W:
			info2_DrawByStalemate[0].SetActive(true);
			info_Draw[1].SetActive(true);
			info_Draw[0].SetActive(true);
			break;
		case ChessManager.GameCondition.STALEMATE_B:
			info2_DrawByStalemate[1].SetActive(true);
			info_Draw[1].SetActive(true);
			info_Draw[0].SetActive(true);
			break;
		case ChessManager.GameCondition.W_CHECKMATE:
			info2_Checkmated[0].SetActive(true);
			// With side 1, a W_CHECKMATE is a loss for the local player; any other side value
			// makes it a win.
			if (SessionManager.GetSide()==1)
			{
				info_Wins[1].SetActive(true);
				info_Looses[0].SetActive(true);
			}
			else
			{
				info_Wins[0].SetActive(true);
				info_Looses[1].SetActive(true);
			}
			break;
		case ChessManager.GameCondition.B_CHECKMATE:
			info2_Checkmated[1].SetActive(true);
			// B_CHECKMATE mirrors W_CHECKMATE: with side 1 it is a win for the local player.
			if (SessionManager.GetSide()==1)
			{
				info_Wins[0].SetActive(true);
				info_Looses[1].SetActive(true);
			}
			else
			{
				info_Wins[1].SetActive(true);
				info_Looses[0].SetActive(true);
			}
			break;
		case ChessManager.GameCondition.W_TIMEOVER:			
			info2_TimeOver[0].SetActive(true);
			// Time-over follows the same side mapping as checkmate: W_TIMEOVER with side 1 is a
			// loss.
			if (SessionManager.GetSide()==1)
			{
				info_Looses[0].SetActive(true);
				info_Wins[1].SetActive(true);
			}
			else
			{
				info_Wins[0].SetActive(true);
				info_Looses[1].SetActive(true);
			}
			break;
		case ChessManager.GameCondition.B_TIMEOVER:
			info2_TimeOver[1].SetActive(true);
			if (SessionManager.GetSide()==1)
			{
				info_Wins[0].SetActive(true);
				info_Looses[1].SetActive(true);
			}
			else
			{
				info_Looses[0].SetActive(true);
				info_Wins[1].SetActive(true);
			}
			break;
		case ChessManager.GameCondition.INSUFFICIENT:
			info2_DrawByInsufficient.SetActive(true);
			info_Draw[1].SetActive(true);
			info_Draw[0].SetActive(true);
			break;
		}
		
		// Saving a replay is offered only when ChessManager.isGameContinued is false.
		btn_saveReplay.isEnabled = !ChessManager.isGameContinued;
		
		NetConnector.instance.LogEndgame(game_cond);
	}
	
	
	public void OnBtnSaveReplay () 
	{
		// Clock times are rounded up to whole seconds and passed as strings. The rating delta is
		// passed as its absolute value, so its sign is not included.
		ReplayManager.instance.SavePgnReplay(SessionManager.player_raw,SessionManager.opponent_raw, 
			ChessManager.fen,
			SessionManager.GetAbsoluteTime(),
			PlayMenuManager.instance.chessManager.GetPGNRecord(),
			ChessManager.GetGameConditions().ToString(),
			PlayMenuManager.player2_name,
			SessionManager.GetFlagCode(true),
			SessionManager.opponent_loc,
			Mathf.CeilToInt(PlayerTimeManager.instance.GetPlayerTimePassed(0)).ToString(),
			Mathf.CeilToInt(PlayerTimeManager.instance.GetPlayerTimePassed(1)).ToString(),
			SessionManager.GetGameMode(),
			SessionManager.GetSide(),
			game_outcome,
			Mathf.Abs(SessionManager.elo_delta));
		
		// After a save, both undo buttons and the save button are switched off through isEnabled.
		// Init only sets the undo colliders and resets the save button.
		btn_undo[0].isEnabled = false;
		btn_undo[1].isEnabled = false;
		btn_saveReplay.isEnabled = false;
	}
}
