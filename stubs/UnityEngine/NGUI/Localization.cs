// Stands in for the NGUI toolkit: the text of each key in the current language, read from 'key = value' text assets.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;

	/// <summary>
	/// The one Localization, made on a kept object the first time it is asked for.
	/// </summary>
	public static Localization instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInst == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInst = go.AddComponent<Localization>();
				}
			}
			return mInst;
		}
	}

	/// <summary>
	/// The language assets, each named after its language.
	/// </summary>
	public TextAsset[] languages;

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	/// <summary>
	/// Setting it loads the asset of that name from languages, else from Resources, and keeps the
	/// name in PlayerPrefs "Language"; with no such asset the texts are cleared and it stays as it was.
	/// </summary>
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;

			TextAsset asset = Find(value);
			if (asset != null) Load(asset);
			else mDictionary.Clear();
		}
	}

	void Awake()
	{
		if (mInst == null)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);
			currentLanguage = PlayerPrefs.GetString("Language", "");
		}
		else if (mInst != this)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (mInst == this) mInst = null;
	}

	TextAsset Find(string language)
	{
		if (string.IsNullOrEmpty(language)) return null;
		if (languages != null)
		{
			foreach (TextAsset asset in languages)
			{
				if (asset != null && asset.name == language) return asset;
			}
		}
		return Resources.Load(language, typeof(TextAsset)) as TextAsset;
	}

	void Load(TextAsset asset)
	{
		mLanguage = asset.name;
		PlayerPrefs.SetString("Language", mLanguage);
		mDictionary = new ByteReader(asset).ReadDictionary();
	}

	/// <summary>
	/// The text for key, or the key itself when there is none.
	/// </summary>
	public string Get(string key)
	{
		string val;
		return (key != null && mDictionary.TryGetValue(key, out val)) ? val : key;
	}

	public bool Has(string key)
	{
		return key != null && mDictionary.ContainsKey(key);
	}

	/// <summary>
	/// Sets the text of one key, over what the language asset says.
	/// </summary>
	public void UpdateDictionary(string key, string text)
	{
		mDictionary[key] = text;
	}

	/// <summary>
	/// Reads the current language's asset again, dropping texts set since.
	/// </summary>
	public void UpdateKeyToDictionary()
	{
		TextAsset asset = Find(mLanguage);
		if (asset != null) Load(asset);
	}
}
