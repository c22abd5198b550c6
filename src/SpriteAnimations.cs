using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sprite animations of the battle, loaded from the "anim" asset bundle on first use and kept
/// by name.
/// </summary>
public class SpriteAnimations
{
	private Dictionary<string, tk2dSpriteAnimation> mAnims = new Dictionary<string, tk2dSpriteAnimation>();

	/// <summary>
	/// The animation of a unit type or an effect; null when the bundle has none.
	/// </summary>
	public tk2dSpriteAnimation Get(string nationality, string id)
	{
		tk2dSpriteAnimation anim;
		if (mAnims.TryGetValue(id, out anim))
			return anim;

		AssetBundle ab = _Main.GetAsset("anim");
		if (ab != null)
		{
			GameObject prefab = ab.Load(Util.GetUnitAnimationPath(id, string.Empty)) as GameObject;
			if (prefab != null)
				anim = prefab.GetComponent<tk2dSpriteAnimation>();
		}
		mAnims[id] = anim;
		return anim;
	}

	/// <summary>
	/// The shape shown for a hidden enemy unit: the same for every unit of a category.
	/// </summary>
	public tk2dSpriteAnimation GetDummy(JsonUnitType jut)
	{
		return Get(jut.nationality, "dummy_" + jut.category);
	}

	public void LoadAll()
	{
		foreach (JsonUnitType jut in Mode.meta.unitTypes.Values)
		{
			Get(jut.nationality, jut.id);
		}
	}
}
