/*
 * Spins its object about the Y axis, easing the spin toward rot_speed while online and toward zero
 * while offline.
 */
using UnityEngine;

public class fx_globe_rotation : MonoBehaviour
{
	private float rot_speed_mod;

	public float rot_speed = 10f;

	private void Start()
	{
	}

	private void Update()
	{
		if (!NetworkManager.instance.status_online)
		{
			rot_speed_mod = Mathf.Lerp(rot_speed_mod, 0f, Time.deltaTime);
		}
		else
		{
			rot_speed_mod = Mathf.Lerp(rot_speed_mod, rot_speed, Time.deltaTime);
		}
		transform.Rotate(0f, Time.deltaTime * rot_speed_mod, 0f);
	}
}
