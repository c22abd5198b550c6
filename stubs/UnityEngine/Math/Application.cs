// Stands in for the Unity engine: Application, as the phone player answers on this machine.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		Japanese = 22,
		Korean = 23,
		Unknown = 42
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback sLogCallback;
		// Set by Quit; the host's frame loop may stop on it.
		internal static bool sQuitRequested;
		static int sTargetFrameRate = -1;
		static int sLoadedLevel;
		static string sPersistentDataPath;

		public static bool isEditor { get { return false; } }

		// Android, as the phone build runs; UNITY_PLATFORM may name another RuntimePlatform.
		public static RuntimePlatform platform
		{
			get
			{
				RuntimePlatform p;
				string v = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
				if (!string.IsNullOrEmpty(v) && Enum.TryParse(v, true, out p))
					return p;
				return RuntimePlatform.Android;
			}
		}

		// UNITY_PERSISTENT_DATA_PATH, else a folder under the user's local data; made when first asked for.
		public static string persistentDataPath
		{
			get
			{
				if (sPersistentDataPath == null)
				{
					string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(path))
					{
						string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
						if (string.IsNullOrEmpty(root))
							root = Path.GetTempPath();
						path = Path.Combine(root, "unity-player");
					}
					Directory.CreateDirectory(path);
					sPersistentDataPath = path;
				}
				return sPersistentDataPath;
			}
		}

		// The language of this machine's user interface culture.
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
				case "zh": return SystemLanguage.Chinese;
				case "en": return SystemLanguage.English;
				case "ja": return SystemLanguage.Japanese;
				case "ko": return SystemLanguage.Korean;
				default: return SystemLanguage.Unknown;
				}
			}
		}

		public static int targetFrameRate
		{
			get { return sTargetFrameRate; }
			set { sTargetFrameRate = value; }
		}

		// There are no scenes: the index of the last level asked for is kept.
		public static int loadedLevel { get { return sLoadedLevel; } }

		public static void LoadLevel(int index)
		{
			Debug.Log("LoadLevel " + index);
			sLoadedLevel = index;
		}

		// One handler, replaced by the next call; null removes it.
		public static void RegisterLogCallback(LogCallback handler)
		{
			sLogCallback = handler;
		}

		// No browser here: the address is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		// Saves the preferences, as the engine does on quitting, and asks the host to stop.
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			PlayerPrefs.Save();
			sQuitRequested = true;
		}
	}
}
