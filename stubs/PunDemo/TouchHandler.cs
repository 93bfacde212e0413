// Stand-in for TNet's example TouchHandler: on its camera, sends OnClick to the object clicked and keeps the point hit.
using UnityEngine;

public class TouchHandler : MonoBehaviour
{
	public static Vector3 worldPos;

	GameObject mPressed;

	void Update ()
	{
		if (Input.GetMouseButtonDown(0)) mPressed = RaycastObject();
		else if (Input.GetMouseButtonUp(0))
		{
			if (mPressed != null && RaycastObject() == mPressed) mPressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			mPressed = null;
		}
	}

	GameObject RaycastObject ()
	{
		Camera cam = GetComponent<Camera>();
		RaycastHit hit;
		if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, 1000f))
		{
			worldPos = hit.point;
			return hit.collider.gameObject;
		}
		return null;
	}
}
