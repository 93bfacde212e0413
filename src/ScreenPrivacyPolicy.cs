/*
 * Handles the privacy-policy consent screen. Any non-empty stored consent string skips straight to
 * scene index 1 behind the load screen. Otherwise the buttons decide: Accept stores the current
 * time as consent and loads the same scene, Reject shows the not-accepted screen, Back hides it,
 * and Exit quits.
 */
using UnityEngine;

public class ScreenPrivacyPolicy : MonoBehaviour {

	public GameObject load_screen;
	public GameObject pp_screen;
	public GameObject notaccepted_screen;

	void Start () {

		notaccepted_screen.SetActive(false);
		notaccepted_screen.SetActive(false);

		// Only whether a consent string is present matters here; its content is never parsed.
		if(!string.IsNullOrEmpty(PlayerPrefs.GetString("user_consent_acceptance")))
		{
			load_screen.SetActive(true);

			// Loads the scene at build index 1.
			Application.LoadLevel(1);

			return;
		}
	}
	
	void Awake () 
	{
	}

	public void OnBtnReject()
	{
		pp_screen.SetActive(false);
		notaccepted_screen.SetActive(true);
	}

	public void OnBtnBack()
	{
		notaccepted_screen.SetActive(false);
	}

	public void OnBtnExit()
	{
		Application.Quit();
	}

	public void OnBtnAccept()
	{
		// The stored value is the absolute time as text. Any non-empty value later counts as
		// consent in Start.
		PlayerPrefs.SetString("user_consent_acceptance", SessionManager.GetAbsoluteTime().ToString());
		// Saving right away keeps the consent even if the app exits before PlayerPrefs would be
		// written on its own.
		PlayerPrefs.Save();

		load_screen.SetActive(true);
		pp_screen.SetActive(false);

		Application.LoadLevel(1);
	}
}
