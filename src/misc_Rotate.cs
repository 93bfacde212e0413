/*
 * Spins its object about its local up axis at speed degrees per second.
 */
using UnityEngine;

public class misc_Rotate : MonoBehaviour
{
	public float speed = 1f;

	private void Start()
	{
	}

	private void Update()
	{
		transform.Rotate(Vector3.up, Time.deltaTime * speed);
	}
}
