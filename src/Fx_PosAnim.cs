/*
 * On start it shifts the object by pos_offset from its placed local position, then slides it back
 * at pos_dump units per second.
 */
using UnityEngine;

public class Fx_PosAnim : MonoBehaviour
{
    public Vector3 pos_offset;
    public float pos_dump;

    private bool animation;
    private Vector3 pos_trg;


	void Start ()
    {
        animation = true;
        pos_trg = transform.localPosition;
        transform.localPosition += pos_offset;
	}

    void Update ()
    {
        if (animation)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, pos_trg, Time.deltaTime * pos_dump);

            // MoveTowards lands exactly on the target once within one step, so this check ends the
            // slide.
            if (transform.localPosition == pos_trg)
            {
                animation = false;
            }
        }
    }
}
