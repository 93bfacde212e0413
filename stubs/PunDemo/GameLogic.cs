// Stand-in for PUN's demo GameLogic (the tag game): who is "it", set for everyone by an RPC on this object's PhotonView.
using UnityEngine;

public class GameLogic : MonoBehaviour
{
	public static int playerWhoIsIt;

	static PhotonView ScenePhotonView;

	void Start ()
	{
		ScenePhotonView = GetComponent<PhotonView>();
	}

	public static void TagPlayer (int playerID)
	{
		if (ScenePhotonView != null) ScenePhotonView.RPC("TaggedPlayer", PhotonTargets.All, playerID);
	}

	[PunRPC]
	void TaggedPlayer (int playerID)
	{
		playerWhoIsIt = playerID;
	}
}
