/*
 * Drives the AI options menu. While the menu is open, each frame reads the level slider or the Elo
 * slider, shows the value and writes it to SessionManager, and follows the mode toggles between
 * the default AI and the online AI. Online mode is locked out while
 * SessionManager.engine_shredder_ok is 0. OnMenuOpened loads the sliders from SessionManager, and
 * OnMenuClosed applies the chosen options.
 */
using UnityEngine;

public class MenuAI : MonoBehaviour
{
    public UISlider opt_ai_default;
    public UISlider opt_ai_online;
    public UILabel lable_opt_ai_default;
    public UILabel lable_opt_opt_ai_online;
    /// <summary>
    /// Index 0 selects the default AI and index 1 the online AI.
    /// </summary>
    public UIToggle[] opt_aiMode = new UIToggle[2];

    public GameObject optBox_ai_default;
    public GameObject optBox_ai_online;
    public GameObject optBox_ai_online_pending;
    public UISprite opt_aiMode_online_sprite;

    bool menu_opened;
    public UILabel stats_name;
    public UILabel stats_elo;
    public UILabel stats_games;

    /// <summary>
    /// The online options are rebuilt once if SessionManager.registered turns true while the menu
    /// is open.
    /// </summary>
    bool status_opening_registered;

    float opt_ai_default_valueDelta = 0.1f;
    float opt_ai_online_valueDelta = 0.003225f;

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
       
        if (!menu_opened) return;


        if (SessionManager.registered && !status_opening_registered)
        {
            status_opening_registered = true;
            SetOnlineOptions();
        }

        if (SessionManager.use_ai_online == false)
        {
            // Maps the 0 to 1 slider to levels 0 to 9; for example, 0.5 gives 4, and only 1.0
            // gives 9.
            int ai_level = Mathf.FloorToInt(opt_ai_default.value * 9);
            lable_opt_ai_default.text = ai_level.ToString();
            SessionManager.defauilt_ai_level = ai_level;
            
        }
        else
        {
            // Maps the slider to 850 to 2400 Elo; for example, 0.5 gives 1625.
            int ai_elo = Mathf.FloorToInt(opt_ai_online.value * 1550) + 850;
            lable_opt_opt_ai_online.text = ai_elo.ToString() + " elo";
            SessionManager.ai_elo = ai_elo;
            
        }

        // Called every frame so that the visible option box follows the toggle.
        OnSwitch_AI();
    }

    public void OnSwitch_AI()
    {
        int side = 0;

        if (opt_aiMode[1].value) side = 1;

        if (side == 0)
        {
            SessionManager.use_ai_online = false;
        }
        else
        {
            SessionManager.use_ai_online = true;
        }

        optBox_ai_default.SetActive(!SessionManager.use_ai_online);
        optBox_ai_online.SetActive(SessionManager.use_ai_online);
    }

    public void OnButton_eloPlus10()

    {
        // Each button press moves the slider by 10 Elo within the 1550-wide range.
        opt_ai_online.value += 10f / 1550f;
    }

    public void OnButton_eloMinus10()
    {

        opt_ai_online.value -= 10f / 1550f;
    }

    public void OnMenuOpened()
    {

      

        // Inverse of the mappings in Update; for example, level 4 gives 0.444 and 1625 Elo gives
        // 0.5.
        opt_ai_default.value = SessionManager.defauilt_ai_level/9f;
        opt_ai_online.value = (SessionManager.ai_elo-850f) / 1550f;

        SetOnlineOptions();
        menu_opened = true;
        // Set after SetOnlineOptions, so Update rebuilds the options only if registration happens
        // later.
        status_opening_registered = SessionManager.registered;
    }

    void SetOnlineOptions()
    {
        // While the engine is unavailable, online mode is forced off, its toggle is made
        // unclickable and dimmed, and OnSwitch_AI then syncs SessionManager.use_ai_online.
        if (SessionManager.engine_shredder_ok == 0)
        {

            opt_aiMode[0].value = true;
            opt_aiMode[1].value = false;
            opt_aiMode[1].gameObject.GetComponent<Collider>().enabled = false;
            optBox_ai_online_pending.SetActive(true);
            opt_aiMode_online_sprite.alpha = 0.5f;
            OnSwitch_AI();
            Debug.Log(opt_aiMode_online_sprite.alpha);
        }
        else
        {
            opt_aiMode[1].gameObject.GetComponent<Collider>().enabled = true;
            opt_aiMode_online_sprite.alpha = 1f;
            optBox_ai_online_pending.SetActive(false);
            // Once the engine is available, the toggles restore the stored mode.
            if (SessionManager.use_ai_online)
            {
                opt_aiMode[0].value = false;
                opt_aiMode[1].value = true;
            }
            else
            {
                opt_aiMode[0].value = true;
                opt_aiMode[1].value = false;
            }
        }
    }

    public void OnMenuClosed()
    {
        menu_opened = false;
        // Applies the chosen options once, when the menu closes.
        SessionManager.ApplyGameOptions();
    }
}
