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
