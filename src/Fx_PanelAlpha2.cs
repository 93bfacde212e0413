/*
 * Fades a panel in or out after a delay. Fade stores the delay, the start and target alpha and the
 * speed, then activates the object. Update counts the delay down by frame time, then moves the
 * alpha toward the target. It stops on the target and deactivates the object after a fade out.
 */
using UnityEngine;

public class Fx_PanelAlpha2 : MonoBehaviour
{
    public MenuManager menuShared;
    public UIPanel panel;
    public float alpha_dump;
    private float alpha_trg;
    private bool animation;
    private float delay;

    public void Fade(bool reverse, float _delay, float speed)
    {
        delay = _delay;
        if(!reverse)
        {
            panel.alpha = 0;
            alpha_trg = 1;
        }
        else
        {
            panel.alpha = 1;
            alpha_trg = 0;
        }
        alpha_dump = speed;
        animation = true;
        gameObject.SetActive(true);
    }

	void Update ()
    {
        if (animation)
        {
            if (delay > 0)
            {
                // Frames spent counting down do not fade; with a delay of 0 the fade starts on the
                // first frame.
                delay -= Time.deltaTime;
            }
            else
            {
                panel.alpha = Mathf.MoveTowards(panel.alpha, alpha_trg, Time.deltaTime * alpha_dump);
                if (panel.alpha == alpha_trg)
                {
                    animation = false;
                    if (alpha_trg == 0)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }
	}
}
