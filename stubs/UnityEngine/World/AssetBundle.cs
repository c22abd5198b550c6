// Stands in for the Unity engine: AssetBundle, whose assets are blank prefab placeholders (no bundle is read).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> mAssets = new Dictionary<string, Object>();

		internal AssetBundle()
		{
		}

		// A blank prefab named after the asset, the same one each time it is asked for.
		public Object Load(string name)
		{
			Object asset;
			if (!mAssets.TryGetValue(name, out asset) || asset == null)
			{
				asset = Resources.Template(name);
				mAssets[name] = asset;
			}
			return asset;
		}

		// A blank asset of the type asked for, named after the asset.
		public Object Load(string name, System.Type type)
		{
			Object asset;
			if (!mAssets.TryGetValue(name, out asset) || asset == null || !type.IsInstanceOfType(asset))
			{
				asset = type == typeof(GameObject) || type == typeof(Object) ? Resources.Template(name) : Resources.Placeholder(name, type);
				mAssets[name] = asset;
			}
			return asset;
		}

		// Forgets the loaded assets; with true, destroys them too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in mAssets.Values)
					DestroyImmediate(asset);
			}
			mAssets.Clear();
			DestroyImmediate(this);
		}
	}
}
