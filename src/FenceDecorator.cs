/*
 * Builds a ring of fence objects just outside the map for a named decoration style, removing the
 * previous ring first. ShowStyle starts the CO_CreateWall coroutine only when the style changes.
 * The coroutine waits for any build still running (mCreating), clears wallObjects, looks the style
 * up, and places edge and corner pieces through CreateFence, which positions, layers, mirrors and
 * records each object. An empty or unknown style, or one with no options, leaves the map with no
 * fence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FenceDecorator : MonoBehaviour {

	enum Part {
		LT,
		RT,
		Top,
		SideL,
		SideR,
		Bottom,
		Max
	}

	private bool mCreating = false;

	/// <summary>
	/// Indexed by Part: "R" makes CreateFence force a positive x scale and "L" a negative one.
	/// </summary>
	private string[] dirs = new string[] { "R", "L", "R", "L", "R", "R" };
	private string mStyle = string.Empty;

	List<GameObject> wallObjects = new List<GameObject>();

	void Start () {
	}

	void Update () {
	}

	public void ShowStyle(string style) {
		if (mStyle == style) {
			return;
		}
		mStyle = style;
		StartCoroutine(CO_CreateWall(mStyle));
	}

	void ClearWall() {
		foreach (GameObject go in wallObjects) {
			Destroy(go);
		}
		wallObjects.Clear();
	}

	IEnumerator CO_CreateWall(string style) {
		while (mCreating) {
			yield return null;
		}
		ClearWall();

		// These exits happen before mCreating is set, so no lock is left behind when nothing is
		// built.
		if (String.IsNullOrEmpty(style)) {
			yield break;
		}

		JsonDecorationType dt = null;
		if (!Mode.meta.decorationTypes.TryGetValue(style, out dt)) {
			yield break;
		}
		if (dt.options == null || dt.options.Length == 0) {
			yield break;
		}

		// Set with no yield after the wait ends, so another waiting build resumed in the same
		// frame still sees it and keeps waiting.
		mCreating = true;

		yield return null;
		MapHelper mapHelper = WarcloudApp.mapBuildingHelper;
		int count = 0;
		int index = (int)Part.LT;
		JsonBuildingType wallType = dt.building_type(index);
		// The columns x = -1 and x = mapWidth and the rows y = -1 and y = mapHeight lie one tile
		// outside the map. For a 20 by 30 map that is 60 + 40 edge pieces plus 4 corners, with a
		// yield after every tenth edge piece to spread the work over frames.
		int[] xList = new int[] { -1, mapHelper.mapWidth };
		foreach (int x in xList) {
			for (int y = 0; y < mapHelper.mapHeight; y++) {
				CreateFence(x, y, wallType, dirs[index]);
				if (++count % 10 == 0) {
					yield return null;
				}
			}
		}

		index = (int)Part.RT;
		JsonBuildingType wallRT = dt.building_type(index);
		int[] yList = new int[] { -1, mapHelper.mapHeight };
		foreach (int y in yList) {
			for (int x = 0; x < mapHelper.mapWidth; x++) {
				CreateFence(x, y, wallRT, dirs[index]);
				if (++count % 10 == 0) {
					yield return null;
				}
			}
		}

		yield return null;
		index = (int)Part.Top;
		JsonBuildingType wallTop = dt.building_type(index);
		CreateFence(-1, -1, wallTop, dirs[index]);

		index = (int)Part.SideL;
		JsonBuildingType wallSideL = dt.building_type(index);
		CreateFence(-1, mapHelper.mapHeight, wallSideL, dirs[index]);

		index = (int)Part.SideR;
		JsonBuildingType wallSideR = dt.building_type(index);
		CreateFence(mapHelper.mapWidth, -1, wallSideR, dirs[index]);

		index = (int)Part.Bottom;
		JsonBuildingType wallBottom = dt.building_type(index);
		CreateFence(mapHelper.mapWidth, mapHelper.mapHeight, wallBottom, dirs[index]);

		mCreating = false;
	}

	GameObject CreateFence(int x, int y, JsonBuildingType _wallType, string direction) {
		JsonBuildingType jbt = _wallType;
		// Swaps in variants by tile position: x + y = 16 gives water_road3_2, x + y = 8 gives
		// water_road3_3, and x + y = 4 keeps the original.
		if (jbt.id == "water_road3_1" && (x + y) % 8 == 0) {
			if ((x+y) % 16 == 0) {
				Mode.meta.buildingTypes.TryGetValue("water_road3_2", out jbt);
			} else {
				Mode.meta.buildingTypes.TryGetValue("water_road3_3", out jbt);
			}
		}

		Vector2 buildingPos = GetBuildingPos(x, y, 1);

		GameObject go = Util.CreateFenceBuilding(jbt, buildingPos);
		if(go != null)
		{
			Util.AddTileObjectCullingComponent(go);
			Util.ApplyBuildingDepth(go, Util.GetCommonBuildingDepth(go));

			Vector3 localScale = go.transform.localScale;
			if ("R" == direction && localScale.x < 0) {
				go.transform.localScale = new Vector3(-localScale.x, localScale.y, localScale.z);
			} else if ("L" == direction && localScale.x > 0) {
				go.transform.localScale = new Vector3(-localScale.x, localScale.y, localScale.z);
			}

			wallObjects.Add(go);
		}

		return go;
	}
	
	Vector2 GetBuildingPos(int tileX, int tileY, int size) {
		MapHelper mapHelper = WarcloudApp.mapBuildingHelper;
		Vector3 pos = mapHelper.GetPixelPos(new Vector3(tileX, tileY, 0));
		// For size 1 the offset is zero; size 2 moves the position down by one tileHeight.
		pos.y -= mapHelper.tileHeight * (size - 1);
		return new Vector2(pos.x, pos.y);
	}

}
