/*
 * Each frame it pins the object to its parent's origin and spins it about its own up axis at
 * rotation_speed degrees per second.
 */
using UnityEngine;

public class Fx_AxisRotate : MonoBehaviour
{
    public float rotation_speed = 90f;

    void Start()
    {
    }

    void Update()
    {
        transform.localPosition = Vector3.zero;
        transform.RotateAround(transform.position, transform.up, Time.deltaTime * rotation_speed);
    }
}
