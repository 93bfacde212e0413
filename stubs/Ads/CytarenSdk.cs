// Stand-in for the Cytaren ad SDK: no ads here, so no video is ever ready and an interstitial shows nothing.
using UnityEngine;

public class CytarenSdk
{
	static CytarenSdk instance;

	public static CytarenSdk Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CytarenSdk();
			}
			return instance;
		}
	}

	public static bool IsVideoReady()
	{
		return false;
	}

	/// <summary>
	/// No video is played: the callback, if any, hears at once that it was not watched.
	/// </summary>
	public static void PlayVideo(System.Action<bool> onDone)
	{
		Debug.Log("CytarenSdk: no rewarded video to play");
		if (onDone != null)
		{
			onDone(false);
		}
	}

	public void ShowInterstitial()
	{
		Debug.Log("CytarenSdk: interstitial (none shown)");
	}
}
