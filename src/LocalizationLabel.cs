/*
 * Scales the attached UILabel per language: on enable and on each OnLocalize message it looks up
 * the current language in labelInfos and applies that entry's fontSize as the label's x and y
 * scale, falling back to DefaultInfo.
 */
using UnityEngine;

public class LocalizationLabel : MonoBehaviour {
    [System.Serializable]
    public class LabelInfo
    {
        public string language;
        public float fontSize;
    }
    public LabelInfo DefaultInfo;
    public LabelInfo[] labelInfos;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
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
        // A null labelInfos skips everything, including DefaultInfo.
        if (labelInfos != null)
        {
            UILabel label = gameObject.GetComponent<UILabel>();
            if (label != null)
            {
                string thisLanguage = Localization.instance.currentLanguage;

                LabelInfo info = null;
                for (int i = 0; i < labelInfos.Length; i++)
                {
                    // The loop doesn't break, so if several entries match the language, the last
                    // one wins.
                    if (labelInfos[i].language == thisLanguage)
                        info = labelInfos[i];
                }

                if (info == null)
                {
                    info = DefaultInfo;
                }

                if (info != null)
                {
                    label.transform.localScale = new Vector3(info.fontSize, info.fontSize, 1);
                }
            }
        }
    }
}
