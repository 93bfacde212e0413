// Stand-in for TNet's TNBehaviour: a script that knows its object's TNObject (adding one adds the TNObject).
using UnityEngine;

[RequireComponent(typeof(TNObject))]
public class TNBehaviour : MonoBehaviour
{
	TNObject mTNO;

	public TNObject tno { get { if (mTNO == null) mTNO = GetComponent<TNObject>(); return mTNO; } }

	/// <summary>Outside a channel the object goes here only; in a channel the server removes it on every client.</summary>
	public void DestroySelf ()
	{
		if (TNManager.channelID != 0) TNManager.Destroy(tno);
		else Destroy(gameObject);
	}
}
