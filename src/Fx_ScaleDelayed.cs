/*
 * Plays a staggered intro. At start it records the current scale and up to two sprite alphas as
 * targets, zeroes them and disables the button. It schedules its start later for a higher id.
 * Update waits for that time, then grows the scale and fades sprite1 in, with sprite2 starting
 * after an extra time_offset2. Once the scale and each assigned sprite reach their targets, the
 * animation stops and the button is re-enabled.
 */
using UnityEngine;

public class Fx_ScaleDelayed : MonoBehaviour
{
    public int id;

    public UISprite sprite1;
    public UISprite sprite2;

    public UIButton button_component;
    public float scale_dump, alpha_dump, alpha_dump2;
    public float time_offset_initial, time_offset, time_offset2;
    private float start_time, start_time2;
    private bool animation;
    private Vector3 scale_trg;
    private float alpha_trg1, alpha_trg2;

	void Start ()
    {
        StartAnimation();
	}

    void StartAnimation()
    {
        if (button_component != null) { button_component.enabled = false; }

        gameObject.SetActive(true);
        // The current scale and alphas become the targets, so they must hold their final values
        // before Start.
        scale_trg = transform.localScale;
        transform.localScale = Vector3.zero;

        if (sprite1 != null)
        {
            alpha_trg1 = sprite1.alpha;
            sprite1.alpha = 0;
        }

        if (sprite2 != null)
        {
            alpha_trg2 = sprite2.alpha;
            sprite2.alpha = 0;
        }

        // E.g. time_offset_initial 0.2, time_offset 0.1 and id 3 start 0.5 s after this call;
        // sprite2 waits time_offset2 more.
        start_time = Time.time + time_offset_initial + time_offset * id;
        start_time2 = start_time + time_offset2;
        animation = true;
    }

    void Update()
    {
        if (animation)
        {
            if (Time.time > start_time)
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, scale_trg, Time.deltaTime * scale_dump);

                if (sprite1 != null)
                {
                    sprite1.alpha = Mathf.MoveTowards(sprite1.alpha, alpha_trg1, Time.deltaTime * alpha_dump);
                }

                if (sprite2 != null)
                {
                    // Sprite2 keeps alpha 0 until its own later start time.
                    if (Time.time > start_time2)
                    {
                        sprite2.alpha = Mathf.MoveTowards(sprite2.alpha, alpha_trg2, Time.deltaTime * alpha_dump2);
                    }
                }

                // An unassigned sprite never blocks completion; only the scale and the assigned
                // sprites are checked.
                bool animation_end = true;

                if (transform.localScale != scale_trg)
                {
                    animation_end = false;
                }

                if (sprite1 != null)
                {
                    if (sprite1.alpha != alpha_trg1)
                    {
                        animation_end = false;
                    }
                }

                if (sprite2 != null)
                {
                    if (sprite2.alpha != alpha_trg2)
                    {
                        animation_end = false;
                    }
                }

                if (animation_end)
                {
                    animation = false;
                    if (button_component != null) { button_component.enabled = true; }
                }
            }
        }
    }
}
