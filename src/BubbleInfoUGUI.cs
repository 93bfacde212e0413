using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Floating feedback overlay: one text line or one reward icon rises 80 units and fades, then is
/// hidden. Only the first instance to wake becomes Instance, until it is destroyed.
/// </summary>
public class BubbleInfoUGUI : MonoBehaviour {
    
    public Text m_Text;
    public GameObject[] m_TextAndIcons;

    public static BubbleInfoUGUI Instance = null;

    /// <summary>
    /// Cleared when that instance is destroyed, so the next copy to wake registers.
    /// </summary>
    private static bool bInit = false;

    // The pending hide of each icon shown.
    private Dictionary<GameObject, Coroutine> iconHides = new Dictionary<GameObject, Coroutine>();

	void Awake () {
        if (!bInit)
        {
            Instance = this;
            bInit = true;
        }
	}

    void OnDestroy() {
        if (Instance != null && Instance == this)
        {
            Instance = null;
            bInit = false;
        }     
    }

    public void ShowText(string str)
    {
        m_Text.transform.localPosition = Vector3.zero;
        m_Text.gameObject.SetActive(true);

        // Cancels a pending hide from an earlier message so it cannot switch off this new one
        // mid-animation.
        StopCoroutine("_DelayHideText");

        // show
        m_Text.text = str;
        // Alpha is reset because the previous FadeTo left it at 0.
        Color c = m_Text.color;
        c.a = 1;
        m_Text.color = c;

        float delay = 1;
        // Uses unscaled time so the message still animates while the game is paused.
        iTween.MoveTo(m_Text.gameObject, iTween.Hash("position", new Vector3(0, 80, 0), "time", delay, "easetype", iTween.EaseType.easeInCubic, "looptype", iTween.LoopType.none, "islocal", true, "ignoretimescale", true));
        iTween.FadeTo(m_Text.gameObject, 0, delay);

        // hide
        StartCoroutine("_DelayHideText", delay);        
    }

    IEnumerator _DelayHideText(float t)
    {
        // Hides 0.05 s after the 1 s tween ends so the fade finishes before the object turns off.
        float endTime = Time.realtimeSinceStartup + t + 0.05f;
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
        }

        m_Text.gameObject.SetActive(false);
    }

    /// <summary>
    /// coins is indexed in step with m_TextAndIcons and must be at least as long. Only the first
    /// positive entry is shown, so with {0, 5, 3} only index 1 shows "+5".
    /// </summary>
    public void ShowTextAndIcon(int[] coins)
    {
        for (int n = 0; n < m_TextAndIcons.Length; n++)
        {
            int amount = coins[n];
            if (amount > 0)
            {
                GameObject icon = m_TextAndIcons[n];
                icon.transform.localPosition = Vector3.zero;
                icon.SetActive(true);
                icon.GetComponent<CanvasGroup>().alpha = 1;
                icon.GetComponentInChildren<Text>().text = "+" + amount.ToString();

                float delay = 2;
                iTween.MoveTo(icon, iTween.Hash("position", new Vector3(0, 80, 0), "time", delay, "easetype", iTween.EaseType.easeInCubic, "looptype", iTween.LoopType.none, "islocal", true, "ignoretimescale", true));
                iTween.FadeTo(icon, 0, delay);

                // Cancels an earlier hide of the same icon so it cannot fire during this animation.
                if (iconHides.ContainsKey(icon))
                {
                    StopCoroutine(iconHides[icon]);
                }
                iconHides[icon] = StartCoroutine(_DelayHideTextAndIcon(delay, icon));
                break;
            }
        }
    }

    IEnumerator _DelayHideTextAndIcon(float t, GameObject go)
    {
        float endTime = Time.realtimeSinceStartup + t + 0.05f;
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
        }

        go.SetActive(false);
    }

    public static void s_ShowText(string str)
    {
        if (Instance != null)
        {
            Instance.ShowText(str);
        }
    }
}
