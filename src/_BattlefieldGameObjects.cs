using System;
using UnityEngine;

/// <summary>
/// Marks placed on the battle field, loaded from "Prefabs_Battle" on first access like the other
/// battle prefabs.
/// </summary>
[Serializable]
public class _BattlefieldGameObjects
{
	private GameObject mBattleMarkPrefab;

	private GameObject mBattleMinePrefab;

	private GameObject Load(out GameObject container, string prefabeName)
	{
		container = (GameObject)Resources.Load("Prefabs_Battle/" + prefabeName);
		return container;
	}

	public GameObject BattleMarkPrefab
	{
		get
		{
			return (!(mBattleMarkPrefab != null)) ? Load(out mBattleMarkPrefab, "BattleMark") : mBattleMarkPrefab;
		}
	}

	public GameObject BattleMinePrefab
	{
		get
		{
			return (!(mBattleMinePrefab != null)) ? Load(out mBattleMinePrefab, "BattleMine") : mBattleMinePrefab;
		}
	}
}
