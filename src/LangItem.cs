/*
 * Marks a UILabel for translation: it registers with LangInternational when enabled and
 * unregisters when destroyed. Its shown text is built from a prefix plus the translated body.
 */
using UnityEngine;

public class LangItem : MonoBehaviour {

   public bool use_body = true;
    public bool use_asterics;
    public bool dynamic_prefix;
    public string text_prefix;
    public string text_body;
    public UILabel lbl;

	void OnEnable () {
        // The label is fetched before registering, because registration may translate it straight
        // away.
        lbl=GetComponent<UILabel>();
        if (LangInternational.instance != null)
        {
            LangInternational.instance.RegisterItem(this);
        }
    }

    void OnDestroy()
    {
        if(LangInternational.instance!=null)
        LangInternational.instance.UnregisterItem(this);
    }

    /// <summary>
    /// A color_override of -1 keeps the current color; any other value indexes LangInternational's
    /// color_3Def.
    /// </summary>
    public void ApplyPrefix(string prefix, bool _use_body,int color_override)

    {
        text_prefix = prefix;
        use_body = _use_body;
        UpdateText();
        if (color_override != -1)
            lbl.color = LangInternational.instance.color_3Def[color_override];
    }

    public void UpdateText()
    {
        // With use_body false only the prefix is shown, so a caller can replace the whole text,
        // for example with a translated "any" value.
        if (use_body)
        { lbl.text = text_prefix + text_body; }
        else
        {
            lbl.text = text_prefix;
        }
    }
    
}
