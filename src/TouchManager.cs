/*
 * Turns left clicks on the board into square selections. Update ignores clicks while the game is
 * paused, replaying, animating or over, or when it is the other side's turn, and TouchUpd raycasts
 * onto a touch plane whose object name is the square id. With the double-click preference on and
 * move checking off, a square is selected only by two clicks on it within touchMaxInterval.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour {

	public BoardVisual boardVisual;
	public ChessManager chessManager;
	float touchTimePassed = 0;
	int touchSquarePrevious = -1;
	float touchMaxInterval = 0.6f;
	
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Accumulated before the click check so the double-click interval keeps counting on frames
		// without clicks.
		touchTimePassed += Time.deltaTime;
		
		if (!Input.GetMouseButtonDown(0))return;
		
		if(chessManager.game_paused || SessionManager.GetGameMode() == SessionManager.GameMode.PGN_replay || SessionManager.GetGameMode() == SessionManager.GameMode.Invalid)return;
		if (boardVisual.piece_movement || boardVisual.piece_animation_pending || chessManager.active_side!= SessionManager.GetSide() || chessManager.GetGameOver() || chessManager.terminate_user_interaction)return;
		TouchUpd();	
	}
	
	void TouchUpd()
	{
		
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000))
		{
			if (hit.transform.tag != "touch_plane")return;

			int id = -1;
			int.TryParse(hit.transform.name, out id);
			if (id == -1)return;

			if (SessionManager.pref_doubleCklick == 1 && SessionManager.pref_checkMoves != 1)
			{
				// Example: clicks on square 12 at 0s and 0.4s select it; a second click at 0.7s
				// does not, but it resets the timer so a third click within 0.6s does.
				if (touchTimePassed < touchMaxInterval && touchSquarePrevious == id)
					boardVisual.ChangeSelected (id);

				touchTimePassed = 0;
				touchSquarePrevious = id;
				return;
			}
			
			boardVisual.ChangeSelected (id);
		}
	}
}
