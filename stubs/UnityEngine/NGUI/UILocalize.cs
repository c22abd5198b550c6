// Stands in for the NGUI toolkit: sets its label's text to the text of its key in the current language.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted = false;

	void Start()
	{
		mStarted = true;
		Localize();
	}

	void OnEnable()
	{
		if (mStarted) Localize();
	}

	void OnLocalize(Localization loc)
	{
		Localize();
	}

	/// <summary>
	/// With no key, the label's own text is taken as the key.
	/// </summary>
	public void Localize()
	{
		UILabel lbl = GetComponent<UILabel>();
		if (lbl == null) return;

		if (string.IsNullOrEmpty(key)) key = lbl.text;
		lbl.text = string.IsNullOrEmpty(key) ? "" : Localization.instance.Get(key);
	}
}
