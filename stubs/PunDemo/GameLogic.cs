// Stand-in for PUN's demo GameLogic (the tag game): who is "it", set for everyone by an RPC on this object's PhotonView.
// The first player in the room is "it"; the master client tells those who join, and takes over from an "it" who leaves.
using UnityEngine;

public class GameLogic : MonoBehaviour
{
	public static int playerWhoIsIt;

	static PhotonView ScenePhotonView;

	void Start ()
	{
		ScenePhotonView = GetComponent<PhotonView>();
	}

	void OnJoinedRoom ()
	{
		if (PhotonNetwork.playerList.Length == 1) playerWhoIsIt = PhotonNetwork.player.ID;
	}

	void OnPhotonPlayerConnected (PhotonPlayer player)
	{
		if (PhotonNetwork.isMasterClient) TagPlayer(playerWhoIsIt);
	}

	void OnPhotonPlayerDisconnected (PhotonPlayer player)
	{
		if (PhotonNetwork.isMasterClient && player.ID == playerWhoIsIt) TagPlayer(PhotonNetwork.player.ID);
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
