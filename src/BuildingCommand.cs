using UnityEngine;

/// <summary>
/// Opens the dialog behind a building's command: the production dialogs share the common build
/// dialog with a handler for the building, the ladder and corps have their own dialogs.
/// </summary>
public static class BuildingCommand
{
	public static GameObject Popup_Barrack(Building b)
	{
		return PopupBuildDialog<UI.BuildUnitHandler>(b, "barrack");
	}

	public static GameObject Popup_BuildBombingItem(Building b)
	{
		return PopupBuildDialog<UI.BuildBombingItemHandler>(b, "ammo");
	}

	public static GameObject Popup_Adjutant(Building b)
	{
		return PopupBuildDialog<UI.AdjutantHandler>(b, "adjutant");
	}

	/// <summary>
	/// A research building researches tactics or units, as its build types say; a unit one shows
	/// infantry alone or artillery and tanks.
	/// </summary>
	public static GameObject Popup_Research(Building b)
	{
		BuildType first = b.Type.BuildTypes.Count > 0 ? b.Type.BuildTypes[0] : null;
		if (first != null && first.kind_ == "TacticType")
		{
			return PopupBuildDialog<UI.TacticResearchHandler>(b, "research");
		}

		GameObject go = AddBuildDialog(b);
		var handler = go.AddComponent<UI.ResearchHandler>();
		if (first != null)
		{
			handler.ItemKind = first.kind_;
			if (first.kind_ == "UnitType")
			{
				handler.ItemCategory = first.UnitType.jvalue_.category;
			}
		}
		return SetHandler(go, handler, "research");
	}

	/// <summary>
	/// The shop belongs to the headquarters.
	/// </summary>
	public static GameObject Popup_Shop()
	{
		Building hq = null;
		GameObject hqObject = Util.GetHeadquarter();
		if (hqObject != null)
		{
			BuildingControl bc = Util.GetBuildingControl(hqObject);
			if (bc != null)
			{
				hq = bc.building_;
			}
		}
		return PopupBuildDialog<UI.ShopHandler>(hq, "shop");
	}

	public static GameObject Popup_Ladder()
	{
		if (ObjectTag.Find(ObjectType.Ranking, "ladder_main_ui") != null)
		{
			return null;
		}
		return WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.LadderUIPrefab, "dialog_ladder_main");
	}

	public static GameObject Popup_Corps()
	{
		if (ObjectTag.IsActive(ObjectType.Dialog, "corps_main"))
		{
			return null;
		}
		return WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsUIPrefab, "dialog_corps_main");
	}

	static GameObject PopupBuildDialog<T>(Building b, string tagName) where T : UI.BuildDialogHandlerBase
	{
		GameObject go = AddBuildDialog(b);
		return SetHandler(go, go.AddComponent<T>(), tagName);
	}

	static GameObject AddBuildDialog(Building b)
	{
		GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonBuildDialog_Prefab, "dialog_build_dialog_Anchor");
		go.transform.localScale = Vector3.one;

		var script = go.GetComponent<_dialog_build_dialog_Anchor>();
		// The menus are hidden while the dialog is open.
		script.HideTargets = new GameObject[] {
			WarcloudApp.BC.UI.BottomLeft,
			WarcloudApp.BC.UI.Menu,
		};
		script.ResetBuilding(b);
		return go;
	}

	static GameObject SetHandler(GameObject go, UI.BuildDialogHandlerBase handler, string tagName)
	{
		handler.Owner = go.GetComponent<_dialog_build_dialog_Anchor>();
		ObjectTag.Tagging(go, ObjectType.Dialog, tagName);
		Util.DeselectAll(WarcloudApp.Main.Script.gameObject);
		return go;
	}
}
