// Stand-in for PUN's demo RPGCamera: keeps the camera behind and above its Target.
using UnityEngine;

public class RPGCamera : MonoBehaviour
{
	public Transform Target;

	static readonly Vector3 offset = new Vector3(0f, 3f, -6f);

	void LateUpdate ()
	{
		if (Target != null) transform.position = Target.position + Target.rotation * offset;
	}
}
