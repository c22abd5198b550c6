using UnityEngine;

/// <summary>
/// Gives a unit's shadow the shadow sprite of the unit's size.
/// </summary>
public class UnitShadow : MonoBehaviour
{
	public void SetUnitType(string unit_type)
	{
		JsonUnitType jut;
		if (!Mode.meta.unitTypes.TryGetValue(unit_type, out jut))
			return;

		tk2dSprite spr = GetComponent<tk2dSprite>();
		if (spr == null || spr.Collection == null)
			return;

		spr.spriteId = spr.GetSpriteIdByName("unit_shadow_" + Util.GetUnitSize(jut));
	}
}
