/*
 * On start it scales the placed local scale by scale_initial, then moves it back toward the placed
 * scale at scale_dump per second.
 */
using UnityEngine;

public class Fx_ScaleAnim : MonoBehaviour
{
    public float scale_initial;
    public float scale_dump;

    private bool animation;
    private Vector3 scale_trg;

	void Start ()
    {
        animation = true;
        scale_trg = transform.localScale;
        // E.g. a placed scale (2,2,2) with scale_initial 0.5 starts at (1,1,1).
        transform.localScale *= scale_initial;
	}

    void Update ()
    {
        if (!animation)
        {
            return;
        }
        transform.localScale = Vector3.MoveTowards(transform.localScale, scale_trg, Time.deltaTime * scale_dump);

        if (transform.localScale == scale_trg)
        {
            animation = false;
        }
    }
}
