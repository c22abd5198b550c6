/*
 * Builds one JSystemConfig on the first read of Ins: the bundled default table is parsed, saved
 * PlayerPrefs values overwrite it key by key, and only the merged table is parsed into Value. Save
 * methods copy the named fields of Value into the stored table by reflection, so other changes
 * made in memory are not stored until their own Save runs.
 */
using UnityEngine;
using System;
using System.Collections;
using Prime31;
using UT.JSON;

/// <summary>
/// The player's settings on this device: the defaults in Resources Json/System_Config, with the
/// values saved before in PlayerPrefs over them. Each Save method writes only its own fields.
/// </summary>
public class PConf
{
	const string PREFS_KEY = "SystemConfig";

	static readonly string[] OPTION_FIELDS = {
		"music", "sound", "env", "volume_music", "volume_sound", "volume_env",
		"game_push", "game_vibrate", "game_cloud", "game_weather",
	};

	static PConf sIns;

	public static PConf Ins
	{
		get
		{
			if (sIns == null)
			{
				sIns = new PConf();
			}
			return sIns;
		}
	}

	public JSystemConfig Value;

	PConf()
	{
		TextAsset asset = (TextAsset)Resources.Load("Json/System_Config", typeof(TextAsset));
		Hashtable table = Parser.ParseJSON(asset.text);

		// Saved keys win over defaults, and a key missing from the save keeps its default.
		foreach (DictionaryEntry entry in LoadSaved())
		{
			table[entry.Key] = entry.Value;
		}
		Loader.Parse(table, out Value);
	}

	static Hashtable LoadSaved()
	{
		string saved = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
		return string.IsNullOrEmpty(saved) ? new Hashtable() : Parser.ParseJSON(saved);
	}

	void Save(string[] fields)
	{
		// The save starts from the stored table rather than from Value, so fields not listed keep
		// their last saved values.
		Hashtable saved = LoadSaved();
		foreach (string field in fields)
		{
			saved[field] = typeof(JSystemConfig).GetField(field).GetValue(Value);
		}
		PlayerPrefs.SetString(PREFS_KEY, saved.toJson());
		PlayerPrefs.Save();
	}

	public void SaveAll()
	{
		Save(Array.ConvertAll(typeof(JSystemConfig).GetFields(), f => f.Name));
	}

	public void SaveOptions()
	{
		Save(OPTION_FIELDS);
	}

	public void SaveCorpsOptions()
	{
		Save(new string[] { "corpsOrder" });
	}

	public void SaveLanguage(string language)
	{
		Value.language = language;
		Save(new string[] { "language" });
	}
}
