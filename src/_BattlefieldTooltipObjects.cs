using System;
using UnityEngine;

/// <summary>
/// Each prefab is loaded on first access and kept in its private field; a missing asset is looked
/// up again on the next access.
/// </summary>
[Serializable]
public class _BattlefieldTooltipObjects
{
	private GameObject mBattleUnitStatusPrefab;

	private GameObject mBattleUnitHPPrefab;

	private GameObject Load(out GameObject container, string prefabeName)
	{
		container = (GameObject)Resources.Load("Prefabs_UI/" + prefabeName);
		return container;
	}

	public GameObject BattleUnitStatusPrefab
	{
		get
		{
			return (!(mBattleUnitStatusPrefab != null)) ? Load(out mBattleUnitStatusPrefab, "BattleUnitStatusPanel") : mBattleUnitStatusPrefab;
		}
	}

	public GameObject BattleUnitHPPrefab
	{
		get
		{
			return (!(mBattleUnitHPPrefab != null)) ? Load(out mBattleUnitHPPrefab, "battle_unit_hp_panel") : mBattleUnitHPPrefab;
		}
	}
}
