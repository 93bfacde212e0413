// Stand-in for PUN's PhotonHandler: the hidden object ("PhotonMono") that PhotonNetwork makes when it first connects; ten
// times a second it sends the state of the views the local player controls to the room's others.
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
	float mNextSend;

	void Update ()
	{
		if (Time.time < mNextSend) return;
		mNextSend = Time.time + 0.1f;
		PhotonNetwork.SerializeViews();
	}
}
