using UnityEngine;

/// <summary>
/// Example script showing how to destroy remote objects (created locally or by other game clients).
/// </summary>

public class ExampleDestroy : TNBehaviour
{
	float mDestroyTime;

	/// <summary>
	/// The object destroys itself five seconds after Awake unless it is clicked first.
	/// </summary>
	void Awake() { mDestroyTime = Time.time + 5f; }

	void Update() { if (mDestroyTime < Time.time) DestroySelf(); }

	void OnClick() { DestroySelf(); }
}
