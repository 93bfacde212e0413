// Stand-in for the Google Analytics Unity plugin's GoogleAnalytics component: screen hits are only logged.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance;

	void Awake()
	{
		if (instance)
		{
			DestroyImmediate(this);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics: screen " + title);
	}
}
