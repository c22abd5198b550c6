// Stands in for the Unity engine: PlayerPrefs, kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Loads integers and strings from the JSON file into one dictionary on first use, dropping
	/// other value kinds; every access takes one lock. Save rewrites the whole file, and it also
	/// runs at process exit.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";

		static readonly object sLock = new object();
		static Dictionary<string, object> sPrefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		// Read on first use; saved again when the process exits, as the engine saves on quitting.
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (sPrefs == null)
				{
					sPrefs = new Dictionary<string, object>();
					string path = FilePath;
					if (File.Exists(path))
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
						{
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							{
								if (p.Value.ValueKind == JsonValueKind.Number)
									sPrefs[p.Name] = p.Value.GetInt32();
								else if (p.Value.ValueKind == JsonValueKind.String)
									sPrefs[p.Name] = p.Value.GetString();
							}
						}
					}
					AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
				}
				return sPrefs;
			}
		}

		public static bool HasKey(string key)
		{
			lock (sLock)
				return Prefs.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (sLock)
			{
				object v;
				return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (sLock)
				Prefs[key] = value;
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (sLock)
			{
				object v;
				return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static void SetString(string key, string value)
		{
			lock (sLock)
				Prefs[key] = value;
		}

		public static void Save()
		{
			lock (sLock)
			{
				if (sPrefs == null)
					return;
				File.WriteAllText(FilePath, JsonSerializer.Serialize(sPrefs));
			}
		}
	}
}
