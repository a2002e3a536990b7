/*
 * Localizes UI text. Locale holds a static table of descriptions keyed by code, plus the current
 * language. DescriptionLoader components look up their code and write the translated string into a
 * Text. Locale.Init picks the language from PlayerPrefs, or from the system language when none is
 * stored. Until LoadLocalDescriptionData fills the table, every lookup returns the code itself.
 * ReloadLang switches the language and runs Init again on every DescriptionLoader.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DescriptionsData
{
    public Description[] descriptions;
}

[System.Serializable]
public class Description
{
    public string descriptionCode;
    public DescriptionItem[] descriptionItems;
}

[System.Serializable]
public class DescriptionItem
{
    /// <summary>
    /// This must equal a Lang name such as "EN" exactly, because GetDescription compares it with
    /// currentLanguage.ToString().
    /// </summary>
    public string language;
    public string descriptionItem;
}

public class DescriptionLoader : MonoBehaviour
{
    public UnityEngine.UI.Text currentText;
    public string descriptionCode;
    public string description { get; protected set; }
    public bool upper;
    public void Awake()
    {
        if (!currentText)
        {
            currentText = GetComponent<UnityEngine.UI.Text>();
        }
    }
    // Use this for initialization
    public void Start()
    {
        Init();
    }

    public virtual void Init()
    {
        // Awake also fills this, but Init repeats the check because ReloadLang can call Init on
        // inactive objects whose Awake has not run.
        if (currentText == null)
        {
            currentText = gameObject.GetComponent<UnityEngine.UI.Text>();
        }
        description = Locale.GetDescription(descriptionCode);
        currentText.text = upper ? description.ToUpper() : description;
    }
}

public class Locale
{
    public enum Lang
    {
        RU,
        EN,
        DE,
        FR,
        IT,
        ES
    }

    /// <summary>
    /// Maps descriptionCode to Description, and it stays empty until LoadLocalDescriptionData runs.
    /// </summary>
    private static Hashtable m_descriptions = new Hashtable();
    public static Lang currentLanguage { get; private set; }

    public static void Init()
    {
        // Only an empty stored string takes the first-run branch. Any other stored value outside
        // the six codes leaves currentLanguage at its default, RU, the first enum value.
        string lng = PlayerPrefs.GetString("Lang", null);

        if (lng == "")
        {
            // On first run this maps the system language to a Lang and defaults to EN. It saves
            // the choice so later runs take the else branch.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    SetLocale(Lang.RU);
                    PlayerPrefs.SetString("Lang", "RU");
                    break;
                case SystemLanguage.German:
                    SetLocale(Lang.DE);
                    PlayerPrefs.SetString("Lang", "DE");
                    break;
                case SystemLanguage.French:
                    SetLocale(Lang.FR);
                    PlayerPrefs.SetString("Lang", "FR");
                    break;
                case SystemLanguage.Italian:
                    SetLocale(Lang.IT);
                    PlayerPrefs.SetString("Lang", "IT");
                    break;
                case SystemLanguage.Spanish:
                    SetLocale(Lang.ES);
                    PlayerPrefs.SetString("Lang", "ES");
                    break;
                default:
                    SetLocale(Lang.EN);
                    PlayerPrefs.SetString("Lang", "EN");
                    break;
            }
            PlayerPrefs.Save();
        }
        else
        {
            switch (lng)
            {
                case "RU":
                    SetLocale(Lang.RU);
                    break;
                case "DE":
                    SetLocale(Lang.DE);
                    break;
                case "FR":
                    SetLocale(Lang.FR);
                    break;
                case "IT":
                    SetLocale(Lang.IT);
                    break;
                case "ES":
                    SetLocale(Lang.ES);
                    break;
                case "EN":
                    SetLocale(Lang.EN);
                    break;
            }
        }
    }

    public static void SetLocale(Lang inputLanguage)
    {
        currentLanguage = inputLanguage;
    }

    public static void LoadLocalDescriptionData(DescriptionsData inputDescriptionData)
    {
        // This replaces the whole table. Hashtable.Add throws on a duplicate or null
        // descriptionCode, so codes must be unique and non-null.
        m_descriptions = new Hashtable();
        foreach (Description itemDescription in inputDescriptionData.descriptions)
        {
            m_descriptions.Add(itemDescription.descriptionCode, itemDescription);
        }
    }

    public static string GetDescription(string descriptionCode)
    {
        // The first item matching the current language wins. An unknown code, or a code with no
        // item in that language, returns the code itself. For example, a code with only an EN item
        // returns the code under DE.
        string retStr = descriptionCode;
        if (m_descriptions.Contains(descriptionCode))
        {
            Description descr = (Description)m_descriptions[descriptionCode];
            foreach (DescriptionItem descrItem in descr.descriptionItems)
            {
                if (descrItem.language == currentLanguage.ToString())
                {
                    retStr = descrItem.descriptionItem;
                    break;
                }
            }
            return retStr;
        }
        else
        {
            return descriptionCode;
        }
    }

    public static void ReloadLang(Lang lng)
    {
        // This sets the language without writing PlayerPrefs, so the next Init restores the stored
        // choice.
        currentLanguage = lng;

        // FindObjectsOfTypeAll also returns inactive objects, so hidden texts are refreshed too.
        DescriptionLoader[] descrLoaders = Resources.FindObjectsOfTypeAll<DescriptionLoader>();
        foreach (DescriptionLoader loader in descrLoaders)
        {
            loader.Init();
        }
    }
}
