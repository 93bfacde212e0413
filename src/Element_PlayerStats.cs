/*
 * Holds the name label, timer objects and menu reference for one stats panel; opponent marks
 * whether it belongs to the opponent.
 */
using UnityEngine;

public class Element_PlayerStats : MonoBehaviour {

	public PlayMenuManager playMenuManager;
	
	public bool opponent; // false - player, true - opponent
	
	public UILabel info_playername;
	public GameObject set_timer;
	public UILabel info_timer;
	private float timer_disconnect_blink = 0.5f;
	
	public void SetPlayerInfo(string lang, int side, string playerName, bool show_timer)
	{
	}
}
