/*
 * Groups the battlefield's camera set, several sub-object groups hidden from the Inspector, a core
 * script reference, and two prefabs loaded lazily from Resources under "Prefabs_Battle/".
 */
using System;
using UnityEngine;

[Serializable]
public class _BattlefieldObjects
{
	public _CameraObjects Cameras;

	private GameObject mWarcloudBattlefield;

	private GameObject mSurroundings;

	/// <summary>
	/// HideInInspector only hides these fields in the Inspector; it does not stop Unity from
	/// serializing them.
	/// </summary>
	[HideInInspector]
	public _BattlefieldUIObjects UI;

	[HideInInspector]
	public _BattlefieldTooltipObjects TT;

	[HideInInspector]
	public _BattlefieldSharedObjects SH;

	[HideInInspector]
	public _BattlefieldFXObjects FX;

	[HideInInspector]
	public _BattlefieldGameObjects GA;

	[HideInInspector]
	public WarcloudBattlefield CoreScript;

	/// <summary>
	/// Uses the same cache-through-out pattern as the other object classes; for example,
	/// "Surroundings" loads "Prefabs_Battle/Surroundings", and a missing resource leaves the field
	/// null so the next read retries.
	/// </summary>
	private GameObject Load(out GameObject container, string prefabeName)
	{
		container = (GameObject)Resources.Load("Prefabs_Battle/" + prefabeName);
		return container;
	}

	public GameObject WarcloudBattlefield
	{
		get
		{
			return (!(mWarcloudBattlefield != null)) ? Load(out mWarcloudBattlefield, "WarcloudBattlefield") : mWarcloudBattlefield;
		}
	}

	public GameObject Surroundings
	{
		get
		{
			return (!(mSurroundings != null)) ? Load(out mSurroundings, "Surroundings") : mSurroundings;
		}
	}
}
