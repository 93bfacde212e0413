/*
 * Edits the automatch filters: minimum and maximum sliders for time per move and total time, an
 * Elo range, and a network-stability level. Slider positions are converted to numbers through
 * MenuTimeControl and the Elo mapping and kept in the public fields. Those fields are saved to
 * PlayerPrefs when the menu closes and loaded back from them when it opens. The change handlers
 * keep each minimum slider at or below its maximum before refreshing the labels and values.
 * Opening the menu calls NetConnector.InitAutomach in mode 1, and closing it without going forward
 * calls it in mode 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAutomatch : MonoBehaviour
{
    public MenuTimeControl timeControl;
    /// <summary>
    /// Index 0 is the time-per-move range and index 1 the total-time range; the slider arrays use
    /// the same indices.
    /// </summary>
    public LangItem[] lbl_time_vaue;

    public UISlider[] time_slider_min;
    public UISlider[] time_slider_max;

    public LangItem lbl_elo;
    public UISlider elo_slider_min;
    public UISlider elo_slider_max;

    public LangItem lbl_lanStability;
    public UISlider lanStability_slider;

    bool menu_opened;

    /// <summary>
    /// Set from the sliders by UpdateValues and written to PlayerPrefs by SaveValues.
    /// </summary>
    public int tMovemax_min;
    public int tMovemax_max;
    public int tTotal_min;
    public int tTotal_max;
    public int tEloMin;
    public int tEloMax;
    public int tLan;

    // Use this for initialization
    void Start()
    {
    }




    void SaveValues()
    {
        PlayerPrefs.SetInt("opt_automatch_tMovemax_min", tMovemax_min);
        PlayerPrefs.SetInt("opt_automatch_tMovemax_max", tMovemax_max);
        PlayerPrefs.SetInt("opt_automatch_tLimit_min", tTotal_min);
        PlayerPrefs.SetInt("opt_automatch_tLimit_max", tTotal_max);
        PlayerPrefs.SetInt("opt_automatch_tElo_min", tEloMin);
        PlayerPrefs.SetInt("opt_automatch_tElo_max", tEloMax);
        PlayerPrefs.SetInt("opt_automatch_tLanStability", tLan);
        PlayerPrefs.Save();

      

    }

    void UpdateValues()
    {
        tMovemax_min = timeControl.GetTimeMovemaxOption(time_slider_min[0].value);
        tMovemax_max = timeControl.GetTimeMovemaxOption(time_slider_max[0].value);
        tTotal_min = timeControl.GetTimeLimitOption(time_slider_min[1].value);
        tTotal_max = timeControl.GetTimeLimitOption(time_slider_max[1].value);
        tEloMin = GetEloOption(elo_slider_min.value);
        tEloMax = GetEloOption(elo_slider_max.value);
   
        // Stability slider: 0 gives tLan 0, 1 gives 2, and any position in between gives 1.
        if (lanStability_slider.value == 1)
        { tLan = 2; }
        if (lanStability_slider.value == 0)
        { tLan = 0; }
        if (lanStability_slider.value != 0 && lanStability_slider.value != 1)
        { tLan = 1; }
    }



    void UpdateLabels(bool dir_max)
    {

        // Equal minimum and maximum show one value, the full 0 to 1 range shows the translated
        // "<any>" text with no body, a minimum at 0 shows "<" plus the maximum, and anything else
        // shows "min-max".
        if (time_slider_min[0].value == time_slider_max[0].value)
        {
            lbl_time_vaue[0].ApplyPrefix(timeControl.GetTimeMovemaxOption(time_slider_min[0].value) + " ",true,-1);
        }
        else
        {
            if (time_slider_min[0].value == 0 && time_slider_max[0].value == 1)
            {
                lbl_time_vaue[0].ApplyPrefix(LangInternational.instance.TranslateItemValue("<any>"),false, -1);
            }
            else
            {
                if (time_slider_min[0].value == 0&&time_slider_max[0].value<1)
                {
                    lbl_time_vaue[0].ApplyPrefix("<"+timeControl.GetTimeMovemaxOption(time_slider_max[0].value) + " ",true, -1);
                }
                else
                {
                  lbl_time_vaue[0].ApplyPrefix(timeControl.GetTimeMovemaxOption(time_slider_min[0].value) + "-" + timeControl.GetTimeMovemaxOption(time_slider_max[0].value) + " ",true, -1);
                }

            }
            
        }

        if (time_slider_min[1].value == time_slider_max[1].value)
        {
            lbl_time_vaue[1].ApplyPrefix(timeControl.GetTimeLimitOption(time_slider_min[1].value)+ " ", true, -1);

        }

        else
        {
            lbl_time_vaue[1].ApplyPrefix(timeControl.GetTimeLimitOption(time_slider_min[1].value) + "-" + timeControl.GetTimeLimitOption(time_slider_max[1].value) + " ", true, -1);
        }

         // Elo labels pass use_body false, so only the number or the range is shown.
         if (elo_slider_min.value == elo_slider_max.value)
        {
            lbl_elo.ApplyPrefix(GetEloOption(elo_slider_min.value) + "", false, -1);
        }
        else
        {
            if (elo_slider_min.value == 0 && elo_slider_max.value == 1)
            {
                lbl_elo.ApplyPrefix(LangInternational.instance.TranslateItemValue("<any2>"), false, -1);
            }
            else
            {
                lbl_elo.ApplyPrefix(GetEloOption(elo_slider_min.value) + "-" + GetEloOption(elo_slider_max.value), false, -1);
            }
        }

        // The third argument picks color_3Def index 2, 0 or 1 to tint the stability label.
        if(lanStability_slider.value == 1)
        {
            lbl_lanStability.ApplyPrefix(LangInternational.instance.TranslateItemValue("<lan_only_good>"), false, 2);
        }
        if (lanStability_slider.value == 0)
        {
            lbl_lanStability.ApplyPrefix(LangInternational.instance.TranslateItemValue("<any3>"), false, 0);
        }
        if (lanStability_slider.value !=0 && lanStability_slider.value!=1)
        {
            lbl_lanStability.ApplyPrefix(LangInternational.instance.TranslateItemValue("<lan_above_medium>"), false, 1);
        }
    }




    public void OnValueChangeMin()
    {
        // Moving a minimum slider pushes each maximum up to at least that value; for example, a
        // minimum of 0.6 over a maximum of 0.4 makes the maximum 0.6.
        time_slider_max[0].value = Mathf.Max(time_slider_min[0].value, time_slider_max[0].value);
        time_slider_max[1].value = Mathf.Max(time_slider_min[1].value, time_slider_max[1].value);
        elo_slider_max.value = Mathf.Max(elo_slider_min.value, elo_slider_max.value);

        UpdateLabels(false);
        UpdateValues();
    }

    public void OnValueChangeMax()
    {
        // The mirror rule applies here: moving a maximum pulls each minimum down to at most that
        // value.
        time_slider_min[0].value = Mathf.Min(time_slider_min[0].value, time_slider_max[0].value);
        time_slider_min[1].value = Mathf.Min(time_slider_min[1].value, time_slider_max[1].value);

        elo_slider_min.value = Mathf.Min(elo_slider_min.value, elo_slider_max.value);
        UpdateLabels(true);
        UpdateValues();
    }

    public void OnMenuOpened()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so the first opening feeds 0 through
        // each inverse mapping.
        time_slider_min[0].value = timeControl.SetTimeMovemaxOption(PlayerPrefs.GetInt("opt_automatch_tMovemax_min"));
        time_slider_max[0].value = timeControl.SetTimeMovemaxOption(PlayerPrefs.GetInt("opt_automatch_tMovemax_max"));
        time_slider_min[1].value = timeControl.SetTimeLimitOption(PlayerPrefs.GetInt("opt_automatch_tLimit_min"));
        time_slider_max[1].value = timeControl.SetTimeLimitOption(PlayerPrefs.GetInt("opt_automatch_tLimit_max"));
        elo_slider_min.value=SetEloOption(PlayerPrefs.GetInt("opt_automatch_tElo_min"));
        elo_slider_max.value = SetEloOption(PlayerPrefs.GetInt("opt_automatch_tElo_max"));
        lanStability_slider.value = SetLanStabilityOption(PlayerPrefs.GetInt("opt_automatch_tLanStability"));

        UpdateLabels(false);
        UpdateValues();
        // Mode 1 registers this menu with NetConnector.
        NetConnector.instance.InitAutomach(this, null, 1);
        menu_opened = true;
    }

    public void OnMenuClosed(bool forward)
    {
        
        UpdateValues();
        SaveValues();
        // When forward is true, the mode-0 call is skipped.
        if (!forward)
        {
        NetConnector.instance.InitAutomach(this, null, 0);

        }
        menu_opened = false;
    }

    float SetEloOption(int _val)
    {
        // Inverse of GetEloOption: 850 gives 0 and 2800 gives 1; for example, 1825 gives 0.5.
        return ((_val-850) / 1950f);
    }

    int GetEloOption(float _val)
    {
        float el = ((_val * 1950f) + 850);
        // The slider spans 850 to 2800 and the result is floored to a multiple of 10; for example,
        // 0.3 gives 1435, which becomes 1430.
        return Mathf.FloorToInt(el)/10*10;
    }

    float SetLanStabilityOption(int tLan)
    {
        // Returns 1 for 2, 0.5 for 1, and 0 for any other value.
        float t_ret = 0;
        if (tLan==2)
        {t_ret = 1;}
        if (tLan==0)
        { tLan = 0; }
        if (tLan==1)
        { t_ret = 0.5f; }

        return t_ret;
    }
}
