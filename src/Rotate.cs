using UnityEngine;

public class Rotate : MonoBehaviour {

	public Vector3 axis;
	public float speed = 1.0f;

	// Update is called once per frame
	void Update () {
		// Scaling by deltaTime keeps the turn rate independent of frame rate.
		transform.RotateAroundLocal(axis, Time.deltaTime * speed);
	}
}
