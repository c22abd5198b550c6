// Stands in for the Unity engine: Resources, text assets read from a Resources folder on disk, other assets as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// Extensions that Unity imports as a TextAsset.
		static readonly string[] sTextExtensions = { ".txt", ".bytes", ".csv", ".json", ".xml", ".html", ".htm", ".yaml", ".fnt" };

		// Art is not on disk: a missing asset under a folder named like these is a blank one of that kind.
		static readonly KeyValuePair<string, Type>[] sFolderKinds =
		{
			new KeyValuePair<string, Type>("prefab", typeof(GameObject)),
			new KeyValuePair<string, Type>("material", typeof(Material)),
			new KeyValuePair<string, Type>("texture", typeof(Texture2D)),
			new KeyValuePair<string, Type>("shader", typeof(Texture2D)),
		};

		static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
		static string sRoot;
		static GameObject sHolder;

		// UNITY_RESOURCES_PATH, else the src/Resources folder found above the current or the program's directory.
		internal static string Root
		{
			get
			{
				if (sRoot == null)
				{
					string path = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
					if (string.IsNullOrEmpty(path))
						path = FindAbove(Directory.GetCurrentDirectory()) ?? FindAbove(AppContext.BaseDirectory);
					sRoot = path ?? "";
				}
				return sRoot;
			}
		}

		static string FindAbove(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(candidate))
					return candidate;
			}
			return null;
		}

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path.ToLowerInvariant();
			Object asset;
			if (sAssets.TryGetValue(key, out asset) && asset != null && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(asset)))
				return asset;

			string file = FindFile(path);
			if (file != null)
				asset = new TextAsset(File.ReadAllBytes(file));
			if (asset == null || (systemTypeInstance != null && !systemTypeInstance.IsInstanceOfType(asset)))
				asset = Placeholder(path, systemTypeInstance ?? KindOf(path));
			if (asset == null)
				return null;
			if (!(asset is GameObject))
				asset.name = Path.GetFileName(path);
			sAssets[key] = asset;
			return asset;
		}

		// Loaded assets are forgotten; ones still held stay valid, and a later Load makes a fresh one.
		public static void UnloadUnusedAssets()
		{
			sAssets.Clear();
		}

		// The file at the path with any text extension, its folders matched ignoring case as Unity does.
		static string FindFile(string path)
		{
			if (Root.Length == 0 || string.IsNullOrEmpty(path))
				return null;
			string[] parts = path.Split('/');
			string dir = Root;
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = Match(Directory.GetDirectories(dir), parts[i], false);
			if (dir == null)
				return null;
			return Match(Directory.GetFiles(dir), parts[parts.Length - 1], true);
		}

		static string Match(string[] entries, string name, bool file)
		{
			Array.Sort(entries, StringComparer.Ordinal);
			string found = null;
			foreach (string entry in entries)
			{
				if (file && Array.IndexOf(sTextExtensions, Path.GetExtension(entry).ToLowerInvariant()) < 0)
					continue;
				string entryName = file ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
				if (entryName == name)
					return entry;
				if (found == null && string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase))
					found = entry;
			}
			return found;
		}

		static Type KindOf(string path)
		{
			foreach (string part in path.ToLowerInvariant().Split('/'))
			{
				foreach (KeyValuePair<string, Type> kind in sFolderKinds)
				{
					if (part.StartsWith(kind.Key, StringComparison.Ordinal))
						return kind.Value;
				}
			}
			return null;
		}

		// A blank asset of the kind asked for; a text asset with no file, or an unknown kind, is null.
		internal static Object Placeholder(string path, Type type)
		{
			if (type == null || typeof(TextAsset).IsAssignableFrom(type))
				return null;
			if (type.IsAssignableFrom(typeof(GameObject)))
				return Template(Path.GetFileName(path));
			if (type.IsAssignableFrom(typeof(Texture2D)))
				return new Texture2D(1, 1);
			if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				return (Object)Activator.CreateInstance(type, true);
			return null;
		}

		// A prefab template with no component: kept under an inactive holder, so it is out of the scene until instantiated.
		internal static GameObject Template(string name)
		{
			if (sHolder == null)
			{
				sHolder = new GameObject("Resources");
				sHolder.SetActive(false);
				Object.DontDestroyOnLoad(sHolder);
			}
			GameObject go = new GameObject(name);
			go.transform.parent = sHolder.transform;
			return go;
		}
	}
}
