/*
 * Fades a panel in or out: Fade sets the start alpha, the target and the speed, then activates the
 * object. Update moves the alpha every frame, but all further work depends on panel_to_disable
 * being set. In that case it can mirror the host panel's alpha and activates the host only while
 * its alpha is above zero. It hides the host's back button while the host is not fully opaque. At
 * the end it clears the menu manager's animation flag and restores the back button if the host is
 * fully visible.
 */
using UnityEngine;

public class Fx_PanelAlpha : MonoBehaviour
{
    public MenuManager menuShared;
    public UIPanel panel;
    public float alpha_dump;
    private float alpha_trg;
    private bool animation;

    //extras
    public UIPanel panel_to_disable;
    /// <summary>
    /// Fetched from panel_to_disable on the first animated frame, then reused.
    /// </summary>
    private MenuScreen menuScreen_to_disable;
    /// <summary>
    /// Set by each Fade call and read every frame by Update.
    /// </summary>
    private bool affect_host_panel;

    public void Fade(bool reverse, float speed, bool _enable_host_panel)
    {
        if (!reverse)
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

        affect_host_panel = _enable_host_panel;
    }

    void Update()
    {
        if (animation)
        {
            panel.alpha = Mathf.MoveTowards(panel.alpha, alpha_trg, Time.deltaTime * alpha_dump);
            if (panel_to_disable != null)
            {
                if (menuScreen_to_disable == null)
                {
                    menuScreen_to_disable = panel_to_disable.GetComponent<MenuScreen>();
                }
                if (affect_host_panel)
                {
                    // Cross-fade: this panel at 0.3 puts the host at 0.7.
                    panel_to_disable.alpha = 1- panel.alpha;
                }
                if (panel_to_disable.alpha == 0)
                {
                    panel_to_disable.gameObject.SetActive(false);
                }
                else
                {
                    panel_to_disable.gameObject.SetActive(true);
                }
                if (panel.alpha == alpha_trg)
                {
                    //allow simulate back
                    menuShared.animation_in_progress = false;
                    // The back button returns only if the host ended fully opaque, e.g. after this
                    // panel faded out to 0.
                    if (panel_to_disable.alpha == 1)
                    {
                        if (menuScreen_to_disable.button_back_available)
                        {
                            menuScreen_to_disable.button_back.SetActive(true);
                        }
                    }

                    animation = false;
                    if (alpha_trg == 0)
                    {
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    // The button is hidden on every mid-fade frame where the host is not fully
                    // opaque.
                    if (panel_to_disable.alpha != 1)
                    {
                        if (menuScreen_to_disable.button_back_available)
                        {
                            menuScreen_to_disable.button_back.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
