// Stand-in for PUN's demo InputToEvent: on its camera, sends OnPress, OnRelease and OnClick to the object under the mouse, and tracks the pointed object and drags.
using UnityEngine;

public class InputToEvent : MonoBehaviour
{
	public static GameObject goPointedAt;
	public static Vector3 inputHitPos;

	GameObject mPressedGo;
	Vector2 mPressedPos;
	Vector2 mCurrentPos;

	public bool Dragging { get; private set; }
	/// <summary>The mouse's move since the press, while dragging.</summary>
	public Vector2 DragVector { get { return Dragging ? mCurrentPos - mPressedPos : Vector2.zero; } }

	void Update ()
	{
		mCurrentPos = Input.mousePosition;
		goPointedAt = RaycastObject(mCurrentPos);

		if (Input.GetMouseButtonDown(0))
		{
			mPressedPos = mCurrentPos;
			mPressedGo = goPointedAt;
			if (mPressedGo != null) mPressedGo.SendMessage("OnPress", SendMessageOptions.DontRequireReceiver);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			if (mPressedGo != null)
			{
				if (goPointedAt == mPressedGo) mPressedGo.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				mPressedGo.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
			}
			mPressedGo = null;
			Dragging = false;
		}
		else if (Input.GetMouseButton(0) && !Dragging)
		{
			// A held press becomes a drag once the mouse has moved a few pixels.
			Dragging = Vector2.Distance(mCurrentPos, mPressedPos) > 5f;
		}
	}

	GameObject RaycastObject (Vector2 screenPos)
	{
		Camera cam = GetComponent<Camera>();
		RaycastHit hit;
		if (cam != null && Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, 200f))
		{
			inputHitPos = hit.point;
			return hit.collider.gameObject;
		}
		return null;
	}
}
