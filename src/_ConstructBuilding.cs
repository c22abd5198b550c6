using UnityEngine;
using System.Collections;

/// <summary>
/// A building column of the construction dialog. A click puts a new building of that type on the
/// map to be placed; the dialog is hidden meanwhile and closed once the building is placed.
/// </summary>
public class _ConstructBuilding : UI.ClickHandler<UI.BuildingHandler>
{
	public _dialog_column column;
	public BuildingType buildingType;

	protected override IEnumerator OnClickTarget()
	{
		yield return null;

		// A column that cannot be built shows why instead.
		if (!column.buttonActive)
		{
			column.ClickTooltip();
			yield break;
		}

		GameObject dialog = Owner.Owner.gameObject;
		UI.ControlCenter.SetLayerRecursively(dialog.transform, LayerMask.NameToLayer("null"));
		Util.CreateConstructBuilding(buildingType, dialog);
	}

	/// <summary>
	/// The building record of a building not built yet: no server id, level 0, at the origin.
	/// </summary>
	public static Building CreateDummyBuilding(BuildingType _bt, GameObject _go)
	{
		JsonBuilding jb = new JsonBuilding();
		jb.id = 0;
		jb.kind = "Building";
		jb.category = _bt.id_;
		jb.level = 0;
		jb.x = 0;
		jb.y = 0;

		return new Building(jb, _bt, _go);
	}
}
