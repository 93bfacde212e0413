using UnityEngine;

/// <summary>
/// Example script showing how to create scene objects that are then synchronized over the network.
/// </summary>

public class ExampleCreate : MonoBehaviour
{
	public GameObject objectToCreate;

	/// <summary>
	/// Every click spawns another object; there is no limit.
	/// </summary>
	void OnClick()
	{
		// Arbitrary focal position -- whatever is hit, plus a little bit in the 3rd dimension
		Vector3 pos = TouchHandler.worldPos; pos.y += 3f;

		// Create the object and have neighboring game clients create it as well
		Quaternion rot = Quaternion.Euler( Random.value * 180f, Random.value * 180f, Random.value * 180f );
		// Random.value is in 0..1, so each Euler angle falls between 0 and 180 degrees.
		TNManager.Create(objectToCreate, pos, rot, true);
	}
}
