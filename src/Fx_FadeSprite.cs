/*
 * Fades a sprite's alpha from 0 to 1, or from 1 to 0 when reversed, at speed alpha units per
 * second. When the fade finishes, it tells the menu manager whether the sprite ended visible.
 */
using UnityEngine;

public class Fx_FadeSprite : MonoBehaviour
{
    public MenuManager menuManager;
    public UISprite sprite;
    public float alpha_dump;
    private float alpha_trg;
    private bool animation;

    public void Fade(bool reverse, float speed)
    {
        if (!reverse)
        {
            sprite.alpha = 0;
            alpha_trg = 1;
        }
        else
        {
            sprite.alpha = 1;
            alpha_trg = 0;
        }
        alpha_dump = speed;
        animation = true;
        // Activating the object lets Update run, even for a fade out of a hidden sprite.
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (animation)
        {
            sprite.alpha = Mathf.MoveTowards(sprite.alpha, alpha_trg, Time.deltaTime * alpha_dump);
            // MoveTowards returns the target exactly once within one step, so this equality ends
            // the fade.
            if (sprite.alpha == alpha_trg)
            {
                animation = false;
                if (alpha_trg == 0)
                {
                    gameObject.SetActive(false);
                }
                menuManager.OnFadeScreen(alpha_trg != 0);
            }
        }
    }
}
