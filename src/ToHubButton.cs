/*
 * Shows a texture button in the bottom-right corner of every scene except scene 0; clicking it
 * disconnects from Photon and loads scene 0. Awake destroys duplicate copies, and the surviving
 * one persists across scene loads.
 */
using UnityEngine;

public class ToHubButton : MonoBehaviour {

	public Texture2D ButtonTexture;
	private Rect ButtonRect;
	#region Singleton
	private static ToHubButton instance;
	public static ToHubButton Instance{
		get{
			if(instance==null)instance = GameObject.FindObjectOfType(typeof(ToHubButton)) as ToHubButton;
			return instance;
		}
	}
	#endregion //end singleton

	void Awake(){

		if(Instance!= null && Instance!= this){
			Destroy (this.gameObject);
		}
	}
				
	// Use this for initialization
	void Start () {

		if (ButtonTexture == null) {
			this.gameObject.SetActive(false);
			return;
		}

		DontDestroyOnLoad (this.gameObject);

	}

	public void OnGUI(){

		if(Application.loadedLevel!=0){
			// The 4-pixel padding sets the rect size, e.g. a 64x64 texture gives a 68x68 rect at
			// (Screen.width-68, Screen.height-68).
			int w = ButtonTexture.width + 4;
			int h = ButtonTexture.height + 4;
			ButtonRect = new Rect(Screen.width - w, Screen.height - h, w, h);
	
		if (GUI.Button (ButtonRect, ButtonTexture, GUIStyle.none)) {
				PhotonNetwork.Disconnect();
                Application.LoadLevel(0);
			}
		}
	}

}
