using UnityEngine;

/// <summary>
/// Given a localization, this object becomes active or inactive.
/// </summary>
public class LocalizationObject : MonoBehaviour
{
    public string[] availableLocalizations;
    public bool invert;

    // Use this for initialization
    void Start()
    {
        Localize();
    }

    /// <summary>
    /// True when the current language is listed. invert flips this so listed languages hide the
    /// object, and an empty list shows it only when inverted.
    /// </summary>
    bool isAvailable
    {
        get
        {
            bool b = false;
            var language = Localization.instance.currentLanguage;
            foreach (var localization in availableLocalizations)
            {
                if (language == localization)
                {
                    b = true;
                    break;
                }
            }

            return invert ? !b : b;
        }
    }

    void OnEnable()
    {
        Localize();
    }

    void OnLocalize(Localization loc)
    {
        Localize();
    }

    void Localize()
    {
        // Runs on Start and OnEnable as well as on each language change.
        UIHelper.ShowByLayer(gameObject, isAvailable);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
