/*
 * Loads a translation table from an XML text asset and applies it to the labels that register with
 * it. A single instance survives scene loads. LangItem components register themselves into a
 * static list and are translated again whenever TranslateItems sets a language. Each
 * TranslationItem holds one string per language, indexed by the LangID value, so the order of the
 * enum must match the order of the translations in the XML. The bitmap font is switched together
 * with the text so that each language renders with its own font.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class LangInternational : MonoBehaviour
{
    /// <summary>
    /// One XML entry: word_id matches a label's GameObject name or a key passed to
    /// TranslateItemValue, and translation is indexed by (int)LangID.
    /// </summary>
    public class TranslationItem
    {
        public string word_id;
        public List<string> translation;
    }

    public enum LangID
    {
        NONE = -1,
        ENG_US = 0,
        RU_RU = 1,
        CN_CN = 2
    }


    public static LangInternational instance;


    /// <summary>
    /// Static, so registrations are shared by the class as a whole and persist across scenes.
    /// </summary>
    private static List<LangItem> lItems = new List<LangItem>();

    /// <summary>
    /// Stays NONE until TranslateItems runs; while it is NONE, registered items are queued but not
    /// translated.
    /// </summary>
    private LangID lang_current = LangID.NONE;

    public TextAsset strings_xml;

    private List<TranslationItem> translationItems;

    public UIFont font_eng_us;
    public UIFont font_ru_ru;
    public Color[] color_3Def;
    public UIFont font_cn_cn;

    private void Awake()
    {
        // A second copy, for example from a reloaded scene, destroys itself so that only the first
        // instance and its loaded table remain.
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            Init();

          

        }
    }

    public int CountryCodeToLangId(string c_code)
    {
        // Only US and RU are mapped; any other code, CN included, gives -1. c_code must not be
        // null because ToUpper is called on it.
        int k = -1;
        switch (c_code.ToUpper())
        {
            case "US": k = 0; break;
            case "RU": k = 1; break;
        }

        return k;
    }

    public bool IsCountryCodeHasLang(string c_code)
    {
        return CountryCodeToLangId(c_code) != -1;
    }

    public LangID GetLangCurrent()
    {
        return lang_current;
    }

    public void RegisterItem(LangItem it)
    {
        // Before a language is set the item is only queued; afterwards it is translated
        // immediately too. Kept once, so a later language change reaches it.
        if (!lItems.Contains(it)) { lItems.Add(it); }
        if (lang_current != LangID.NONE)
        {
            TranslateLableItem(it);
        }
    }

    public void UnregisterItem(LangItem l_item)
    {
        lItems.Remove(lItems.Find(item => item == l_item));
    }

    public void TranslateItemValue(string word_id, string value, UILabel lbl_item)
    {
        // The word_id must exist in the XML, because Find returns null for an unknown key. A
        // language must also be set, because NONE (-1) is not a valid index.
        string v = translationItems.Find(item => word_id == item.word_id).translation[(int)lang_current];
        // The translation is appended after the caller's value; for example, the value "5" and the
        // translation "min" give "5 min".
        lbl_item.text = value + " " + v;
        switch (lang_current)
        {
            case LangID.ENG_US: lbl_item.bitmapFont = font_eng_us; break;
            case LangID.RU_RU: lbl_item.bitmapFont = font_ru_ru; break;
            case LangID.CN_CN: lbl_item.bitmapFont = font_cn_cn; break;
        }
    }

    public string TranslateItemValue(string word_id)
    {
        return translationItems.Find(item => word_id == item.word_id).translation[(int)lang_current];
    }

    public void GetLangDescription(int lang_id, UILabel lbl_item)
    {
        // Sets the language's native name and matching font; values other than 0 to 2 leave the
        // label unchanged.
        if (lang_id == 0) { lbl_item.text = "English"; lbl_item.bitmapFont = font_eng_us; }
        if (lang_id == 1) { lbl_item.text = "Русский"; lbl_item.bitmapFont = font_ru_ru; }
        if (lang_id == 2) { lbl_item.text = "中文"; lbl_item.bitmapFont = font_cn_cn; }
    }

    public string GetLangDescription(int lang_id)
    {
        // Values other than 0 to 2 return an empty string.
        string ret_str = string.Empty;
        if (lang_id == 0) { ret_str = "English"; }
        if (lang_id == 1) { ret_str = "RUSSIAN"; }
        if (lang_id == 2) { ret_str = "Chinese"; }
        return ret_str;
    }

    public void TranslateItems(int lang_id)
    {
        // The language is set before the loop, so each item and every later RegisterItem call use
        // the new index.
        lang_current = (LangID)lang_id;
        foreach (LangItem it in lItems)
        {
            // An exception from one item is swallowed so that the remaining items are still
            // translated.
            try
            {
                TranslateLableItem(it);
            }
            catch (System.Exception)
            {
            }
        }
    }

    private void TranslateLableItem(LangItem it)
    {

        // The lookup key is the GameObject name, so a label is translated only if its name equals
        // a word_id; unmatched items keep their text and font.
        TranslationItem ti = translationItems.Find(item => it.transform.name == item.word_id);
        if (ti != null)
        {
            // Items with dynamic_prefix keep their prefix: the translation becomes text_body, and
            // UpdateText rebuilds the label from the prefix and body.
            if (!it.dynamic_prefix)
            {
                if (it.use_asterics)
                {
                    it.lbl.text = "*** " + ti.translation[(int)lang_current] + " ***";
                }
                else
                {
                    it.lbl.text = ti.translation[(int)lang_current];
                }
            }
            else
            {
                it.text_body = ti.translation[(int)lang_current];
                it.UpdateText();
            }
            switch (lang_current)
            {
                case LangID.ENG_US: it.lbl.bitmapFont = font_eng_us; break;
                case LangID.RU_RU: it.lbl.bitmapFont = font_ru_ru; break;
                case LangID.CN_CN: it.lbl.bitmapFont = font_cn_cn; break;
            }
        }
    }

    private void Init()
    {
          // Runs once, from Awake of the instance that survives.
          translationItems = DeserializeFromXML();
    }

    public void SerializeToXML(List<TranslationItem> _settings)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(List<TranslationItem>));
        TextWriter textWriter = new StreamWriter(@"C:\Settings.xml");
        serializer.Serialize(textWriter, _settings);
        textWriter.Close();
    }

    private List<TranslationItem> DeserializeFromXML()
    {
        XmlSerializer deserializer = new XmlSerializer(typeof(List<TranslationItem>));
        TextReader textReader = new StringReader(strings_xml.text);
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // DTDs are rejected and no resolver is set, so the XML cannot pull in external entities.
        readerSettings.DtdProcessing = DtdProcessing.Prohibit;
        readerSettings.XmlResolver = null;
        XmlReader xmlReader = XmlReader.Create(textReader, readerSettings);
        List<TranslationItem> settings;
        settings = (List<TranslationItem>)deserializer.Deserialize(xmlReader);
        xmlReader.Close();
        textReader.Close();
        return settings;
    }
}
