// Stand-in for PUN's demo OnClickDestroy: a click removes the object, for everyone by a buffered RPC when DestroyByRpc is set.
using UnityEngine;

public class OnClickDestroy : Photon.MonoBehaviour
{
	public bool DestroyByRpc;

	void OnClick ()
	{
		if (DestroyByRpc) photonView.RPC("DestroyRpc", PhotonTargets.AllBuffered);
		else Destroy(gameObject);
	}

	[PunRPC]
	void DestroyRpc ()
	{
		Destroy(gameObject);
	}
}
