/*
 * Static helpers for the basecamp and battle screens, grouped in one part of the Util class. They
 * attach per-type behaviour components to building objects, refresh road and fence tiles around a
 * placed building, scale NGUI and tk2d sprites to fit a box, and build localized building and unit
 * labels from metadata. They also size the cameras from screen width in inches and set the
 * drag-camera bounds. Most methods read shared static state (Mode.Player, Mode.meta, WarcloudApp
 * cameras and panels, PConf) rather than taking it as arguments, so they only work once those are
 * set up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;

public partial class Util
{
	/// <summary>
	/// Both counters start from the same serial, so the only way to get true is a cooltime below
	/// 86400, zero and negative values included. Example: cooltime 5000 makes cur_serial last+1, so
	/// true. Cooltime 90000 leaves them equal, so false. With no player force it returns false.
	/// </summary>
	public static bool CanCheckAttendanceToday()
	{
		int cur_serial = 0;
		int last_serial = 0;

		if (Mode.abs_me != null && Mode.abs_me.force != null)
		{
			cur_serial = Mode.abs_me.force.serial_attendance;
			last_serial = Mode.abs_me.force.serial_attendance;

			if (Mode.abs_me.force.attendance_cooltime == 0) 
				return true;

			if (Mode.abs_me.force.attendance_cooltime < 86400)
				cur_serial = cur_serial + 1;

			if (cur_serial > last_serial || (cur_serial == 1 && last_serial == 0))
				return true;

			return false;
		}

		return false;
	}

	/// <summary>
	/// The order matters: the base object is created at the origin, and a dummy building is made
	/// from it. The control is then bound to that dummy before construction starts, and the camera
	/// is focused last. It returns the created object, not the dummy.
	/// </summary>
	public static GameObject CreateConstructBuilding(BuildingType _bt, GameObject _fromDialog)
	{
		var cloneBase = CreateBuilding(_bt, new Vector2(0, 0));
		var building = _ConstructBuilding.CreateDummyBuilding(_bt, cloneBase);
		var bc = AddComponent_BuildingControl(building, cloneBase);
		bc.StartConstruct(_fromDialog);
		FocusBasecampObject(cloneBase);

		return cloneBase;
	}

	/// <summary>
	/// Reuses a BuildingControl already on the object, so repeat calls never stack controls. The
	/// building_ reference is overwritten every time.
	/// </summary>
	public static BuildingControl AddComponent_BuildingControl(Building _b, GameObject _go)
	{
		BuildingControl bc = GetBuildingControl(_go);
		if (bc == null)
		{
			bc = _go.AddComponent<BuildingControl>();
		}
		bc.building_ = _b;

		return bc;
	}
	
	/// <summary>
	/// The branches are exclusive, so a building gets at most one of these type components, and
	/// each is added only if missing. Tile culling is registered for every building, whatever its
	/// type.
	/// </summary>
	public static void AddBuildingComponent(GameObject go, JsonBuilding _jb)
	{
		if (IsCampGround(_jb) || IsCemetery(_jb))
		{
			if (go.GetComponent<TrainingFence>() == null)
			{
				go.AddComponent<TrainingFence>();
			}
		}
		else if (IsRoad(_jb))
		{
			if (go.GetComponent<RoadTiler>() == null)
			{
				go.AddComponent<RoadTiler>();
			}
		}
		else if (IsBombFactory(_jb))
		{
			if (go.GetComponent<BombFactoryAmmoController>() == null)
			{
				go.AddComponent<BombFactoryAmmoController>();
			}
		}
		else if (IsSignalman(_jb))
		{
			if (go.GetComponent<SignalmanController>() == null)
			{
				go.AddComponent<SignalmanController>();
			}
		}

		// Tile Culling
		AddTileObjectCullingComponent(go);
	}

	public static void SetTilePanelGroundCheck(bool groundCheck)
	{
		if (WarcloudApp.TilePanel != null)
		{
			// BroadcastMessage reaches the panel and all its children, and DontRequireReceiver
			// keeps tiles without an OnGroundCheck handler from raising errors.
			WarcloudApp.TilePanel.BroadcastMessage("OnGroundCheck", groundCheck, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Uses the building's footprint size and converts its local position to tile coordinates
	/// before the scan.
	/// </summary>
	public static List<GameObject> RefreshNearTiles(GameObject go, List<GameObject> ignoreObjects)
	{
		MapHelper mapHelper = WarcloudApp.mapBuildingHelper;
		
		int tileSize = Util.GetBuildingSize(go);;
		Vector3 tilePos = mapHelper.GetTilePos(go.transform.localPosition);
		
		return RefreshNearTiles(tilePos, tileSize, ignoreObjects);
	}

	/// <summary>
	/// Each tileCheckInfo entry gives a side offset. The offset is scaled by the footprint unless
	/// applyTileSize is false. Then tileSize cells are walked back along the axes whose gap is
	/// zero. Example: gap (1,0), size 2, origin (10,10) gives start (12,10) and visits (12,10) and
	/// (12,9).
	/// </summary>
	public static List<GameObject> RefreshNearTiles(Vector3 tilePos, int tileSize, List<GameObject> ignoreObjects)
	{
		MapHelper mapHelper = WarcloudApp.mapBuildingHelper;
		int tileCnt = Util.tileCheckInfo.GetLength(0);
		
		for (int x_index = 0; x_index < tileCnt; x_index++)
		{
			var tci = Util.tileCheckInfo[x_index];
			
			int m_tileSize = (tci.applyTileSize == false) ? 1 : tileSize;
			
			int tx = (int) (tilePos.x + (tci.tileGapX * m_tileSize));
			int ty = (int) (tilePos.y + (tci.tileGapY * m_tileSize));
			
			// A zero gap means that axis runs along the footprint edge, so it steps by -1 per
			// cell. A nonzero gap stays fixed.
			int tileGapXSigned = (tci.tileGapX == 0) ? -1 : 0;
			int tileGapYSigned = (tci.tileGapY == 0) ? -1 : 0;
			
			for (int j = 0; j < tileSize; ++j)
			{
				int world_id = mapHelper.GetMapStatus(tx + tileGapXSigned*j, ty + tileGapYSigned*j);
				// Map statuses of zero or below mean no building, so those cells are skipped.
				if (world_id <= 0)
					continue;
					
				int buildingId = world_id;
				Building building = Mode.Player.Buildings.LDict.Get(buildingId);
				
				if (building != null && building.gameObject != null)
				{
					// The list records buildings already refreshed, so a building touching several
					// scanned cells gets RefreshTile once. It is created lazily, changed in place
					// and returned, so callers can chain calls with the same list.
					if (ignoreObjects == null || !ignoreObjects.Contains(building.gameObject))
					{
						building.gameObject.SendMessage("RefreshTile", SendMessageOptions.DontRequireReceiver);
	
						if (ignoreObjects == null)
							ignoreObjects = new List<GameObject>();
	
						ignoreObjects.Add(building.gameObject);
					}
				}
			}
		}
		
		
		return ignoreObjects;
	}
	
	public static void RefreshAllTiles()
	{
		// Any exception from the broadcast is swallowed and only logged when debug logging is on.
		try
		{
			GameObject tilePanelObj = WarcloudApp.TilePanel;
			if (tilePanelObj != null)
				tilePanelObj.BroadcastMessage("RefreshTile", SendMessageOptions.DontRequireReceiver);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
	}
	
	/// <summary>
	/// Nothing happens when there is no tile panel. Otherwise the panel learns of the object and
	/// the culling component is added once. forceUpdate is set last so the panel recomputes on its
	/// next pass.
	/// </summary>
	public static void AddTileObjectCullingComponent(GameObject target)
	{
		if (WarcloudApp.TilePanel != null)
		{
			TilePanel panel = WarcloudApp.TilePanel.GetComponent<TilePanel>();
			panel.UpdateObject(target);
			
			if (target.GetComponent<TileObjectCulling>() == null)
				target.AddComponent<TileObjectCulling>();
			
			panel.forceUpdate = true;
		}
	}

	/// <summary>
	/// Registers culling for every building the player owns, for example after loading a basecamp.
	/// </summary>
	public static void InitTileCulling()
	{
		foreach (Building building in Mode.Player.Buildings.LDict.ValueCollection)
		{
			GameObject target = building.gameObject;
			AddTileObjectCullingComponent(target);
		}
	}

	/// <summary>
	/// Puts _go above the parent's tk2d sprite, 400 units nearer the camera along -Z so it draws in
	/// front. It is raised by the sprite's height, taken from index 1 of its bounds data times
	/// transform scale and sprite scale, plus _adjustY. It does nothing if the parent has no
	/// tk2dSprite.
	/// </summary>
	public static void AdjustPositionSpriteTop(GameObject _go, GameObject _parent, float _adjustY)
	{
		var sprite = _parent.GetComponent<tk2dSprite>();
		if (sprite != null) {
			var column_pos = _parent.transform.position;
			var column_to_camera_vector = Vector3.forward;
			column_pos -= 400.0f * column_to_camera_vector;

			Vector3 scale = _parent.transform.localScale;
			Vector3 col_size = sprite.GetCurrentSpriteDef().boundsData[1];
			Vector3 tile_scale = sprite.scale; // size scale
			Vector3 size_vector = new Vector3(scale.x * col_size.x * tile_scale.x, scale.y * col_size.y * tile_scale.y, scale.z * col_size.z * tile_scale.z);
			column_pos.y += (size_vector.y + _adjustY);
			
			_go.transform.position = column_pos;
		}
	}

	/// <summary>
	/// To keep the size of the sprite when the other spry resize according to atlas resize
	/// </summary>
	/// <param name="spr">Sprite</param>
	public static void ResizeFixedSizeSprite(UISprite spr)
	{
		// Uses the sprite's current localScale as the box to fit into.
		var orgScale = spr.gameObject.transform.localScale;
		ResizeFixedSizeSprite(spr, orgScale);
	}

	/// <summary>
	/// If the atlas image already fits inside the box, it is shown at native size via
	/// MakePixelPerfect. Otherwise it is scaled down with its aspect kept. A missing atlas sprite
	/// logs a warning and falls back to native size.
	/// </summary>
	public static void ResizeFixedSizeSprite(UISprite spr, Vector3 orgScale)
	{
		if (spr.GetAtlasSprite() != null)
		{
			float width = spr.GetAtlasSprite().outer.width;
			float height = spr.GetAtlasSprite().outer.height;

			if (width <= orgScale.x && height <= orgScale.y)
			{
				spr.MakePixelPerfect();
				return;
			}

			ResizeFixedSizeSprite(spr.gameObject, width, height, orgScale);
		}
		else
		{
			Debug.LogWarning("sprite is null!! " + spr.spriteName);
			spr.MakePixelPerfect ();
		}
	}
	
	/// <summary>
	/// Always scales to the box, even when the image is smaller, so small images are enlarged.
	/// </summary>
	public static void ResizeFixedSizeSpriteEx(UISprite spr, Vector3 orgScale)
	{
		float width = spr.GetAtlasSprite().outer.width;
		float height = spr.GetAtlasSprite().outer.height;
		ResizeFixedSizeSprite(spr.gameObject, width, height, orgScale);
	}

	/// <summary>
	/// Takes the smaller of the two fit ratios so the result fits both sides of the box. Example:
	/// box 100x100, image 200x50 gives ratios 0.5 and 2, so the scale is 100x25. A zero side gives
	/// ratio 1 for that axis.
	/// </summary>
	public static void ResizeFixedSizeSprite(GameObject go, float w, float h, Vector3 orgScale)
	{
		var rw = (w != 0) ? orgScale.x / w : 1f;
		var rh = (h != 0) ? orgScale.y / h : 1f;

		float scale = (rw < rh) ? rw : rh;
		Vector3 newScale = new Vector3(w * scale, h * scale, orgScale.z);
		go.transform.localScale = newScale;
	}

	/// <summary>
	/// Same fit as the method above, but returns the size with z set to 1 instead of applying it.
	/// </summary>
	public static Vector3 GetFixedSize(float w, float h, Vector3 orgScale)
	{
		var rw = (w != 0) ? orgScale.x / w : 1f;
		var rh = (h != 0) ? orgScale.y / h : 1f;
		
		float scale = (rw < rh) ? rw : rh;
		return new Vector3(w * scale, h * scale, 1);
	}
	
	/// <summary>
	/// Fits a tk2d sprite into the canvas box using index 1 of its bounds scaled by the original
	/// sprite scale. It returns early if fewer than two bounds entries exist.
	/// </summary>
	public static void ResizeFixedSizeSprite(tk2dSprite spr, Vector3 orgSpriteScale, Vector3 orgCanvasScale, Vector3 orgSpritePos)
	{
		tk2dSpriteDefinition spriteDef = spr.GetCurrentSpriteDef ();
		if (spriteDef.boundsData.Length < 2)
			return;

		Vector3 orgSize = spriteDef.boundsData[0];
		Vector3 orgCenter = spriteDef.boundsData[1];

		Vector3 curitmeScale = orgSpriteScale;

		float itemW = orgCenter.x * curitmeScale.x;
		float itemH = orgCenter.y * curitmeScale.y;

		float posX = orgSize.x * curitmeScale.x;
		float posY = orgSize.y * curitmeScale.y;

		var rw = (itemW != 0) ? orgCanvasScale.x / itemW : 1f;
		var rh = (itemH != 0) ? orgCanvasScale.y / itemH : 1f;
		
		float scale = (rw < rh) ? rw : rh;
		Vector3 newScale = new Vector3(orgSpriteScale.x * scale, orgSpriteScale.y  * scale, 1f);
		spr.scale = newScale;
		
		// The position is moved back by the index-0 bounds vector times the same scale, so the
		// offset tracks the new scale.
		Vector3 itemPos = orgSpritePos;
		itemPos.x -= posX * scale;
		itemPos.y -= posY * scale;
		
		spr.transform.localPosition = itemPos;
	}


	public static void RefreshCommonTooltip()
	{
		// Sends Refresh to the dialog tagged commonTooltip, if any.
		ObjectTag.SendMessage(ObjectType.Dialog, "commonTooltip", "Refresh");
	}

	/// <summary>
	/// Only armor, artillery and infantry map to images. Anything else returns an empty string and
	/// logs an error when logging is on.
	/// </summary>
	public static string GetUnitCategoryImageName(string unitCategory)
	{
		string imageName = string.Empty;
		if ("armor" == unitCategory)
		{
			imageName = "tank_name";
		}
		else if ("artillery" == unitCategory)
		{
			imageName = "artillery_name";
		}
		else if ("infantry" == unitCategory)
		{
			imageName = "barrack_name";
		}
		else
		{
			if (DebugHelper.enableLog)
				Debug.LogError("Not Defined Unit Type Category");
		}
		
		return imageName;
	}

	//tank, tank_ger, artillery, artillery_ger, infantry, infantry_ger...
	public static string GetUnitCategoryMark(string unitCategory)
	{
		// Needs Mode.abs_me.force to be set. Armor is renamed tank, and every nationality other
		// than "us" gets the _ger suffix.
		string mark = string.Empty;
		if ("us" == Mode.abs_me.force.nationality)
		{
			mark = unitCategory;
			if ("armor" == unitCategory)
				mark = "tank";
		}
		else //ger
		{
			mark = unitCategory + "_ger";
			if ("armor" == unitCategory)
				mark = "tank_ger";
		}

		return mark;
	}


	/// <summary>
	/// Returns an empty string when the type is not in the metadata.
	/// </summary>
	public static string GetUnitCategory(string unit_type)
	{
		JsonUnitType unitType;
		if (Mode.meta.unitTypes.TryGetValue(unit_type, out unitType))
		{
			return unitType.category;
		}
		return string.Empty;
	}

	public static string GetUnitTargetWeightString(string targetWeight)
	{
		// Looks up a localized text whose key ends with the given weight string.
		string text_key = "text_unit_target_weight_" + targetWeight;
		return LangConf.GetText(text_key);
	}


	public static int GetFemaleUnitCount()
	{
		int femaleUnitCount = 0;
		// Counts every unit of the player whose type is marked female.
		foreach (Unit u in Mode.Player.Units.VCollection)
		{
			if (u.Type.jvalue_.is_female)
				femaleUnitCount++;
		}
		return femaleUnitCount;
	}
	
	/// <summary>
	/// 건물 정보 가져오기
	/// 건물이 업그레이드 되어도 타입은 동일한 값을 넘겨준다
	/// </summary>
	/// <param name="_id">_building id</param>
	/// <returns>building_type | string.Empty</returns>
	public static string GetBuildingType (int _id)
	{
		// Returns an empty string when no building with that id is loaded.
		Building b = Mode.Player.Buildings.LDict.Get(_id);
		if (b != null)
			return b.jvalue_.building_type;
		else
			return string.Empty;
	}

	public static string GetBuildingName(Building b)
	{
		// Uses the building's own loaded type, skipping a metadata lookup.
		return GetBuildingName(b.jvalue_, b.Type.jvalue_);
	}

	/// <summary>
	/// Returns an empty string if the building type is not in the metadata.
	/// </summary>
	public static string GetBuildingName(JsonBuilding b)
	{
		JsonBuildingType jbt;
		if (Mode.meta.buildingTypes.TryGetValue(b.building_type, out jbt))
		{
			return GetBuildingName(b, jbt);
		}
		return string.Empty;
	}

	/// <summary>
	/// When build options exist, the level shown is the first option type's max_upgrade_level + 1,
	/// or the building's own level if that type is unknown. In that case the level is always shown.
	/// Otherwise the level is shown only for level above zero with more than one build cost.
	/// Example: level 3 with 5 costs is formatted with the name and 3.
	/// </summary>
	public static string GetBuildingName(JsonBuilding b, JsonBuildingType jbt)
	{
		int buildingLevel = b.level;
		bool bShowLevel = false;
					
		if (jbt.build_options != null && jbt.build_options.Length > 0)
		{
			string nextBuilding = jbt.build_options [0].id;
			JsonBuildingType njbt;
			if (Mode.meta.buildingTypes.TryGetValue(nextBuilding, out njbt))
			{
				buildingLevel = njbt.max_upgrade_level + 1;
			}
			bShowLevel = true;
		}
		else if (buildingLevel > 0 && jbt.build_costs != null && jbt.build_costs.Length > 1)
			bShowLevel = true;
		
		if (bShowLevel)
			return string.Format(LangConf.GetText("text_dialog_building_name"), jbt.name, buildingLevel);
		
		return jbt.name;
	}

	/// <summary>
	/// Branch order decides the mark: headquarter, corps, barrack, ammo, the category list, and
	/// then the PVP check. Barracks take the unit category of their first build type, so they need
	/// at least one. An unmatched building gets an empty string.
	/// </summary>
	public static string GetBuildingMarkImage(Building b)
	{
		BuildingType bt = b.Type;
		string category = b.Type.category_;
		string mark = string.Empty;
		
		if ("headquarter" == b.Type.category_)
		{
			mark = "gold";
		}
		else if ("corps" == category)
		{
			mark = "corps";
		}
		else if ("barrack" == bt.category_)
		{
			BuildType t = bt.BuildTypes[0];
			string unitCategory = t.UnitType.category_;
			mark = Util.GetUnitCategoryMark(unitCategory);
		}
		else if ("ammo" == category)
		{
			mark = "weapon";
		}
		else if ("research" == category ||
				"refinery" == category ||
				"factory" == category ||
				"oil" == category ||
				"hospital" == category ||
				"repair" == category ||
				"tower" == category ||
				"goldmine" == category ||
				"aidehouse" == category ||
				"ladder" == category ||
				"corps" == category)
		{
			mark = category;
		}
		else if (IsPVPObject(b))
		{
			// PVP objects get an infantry mark by side, judged by whether the type id starts with
			// "us".
			return (!b.Type.id_.StartsWith("us")) ? "infantry_ger" : "infantry";
		}

		return mark;
	}

	/// <summary>
	/// Returns null with no external user, whereas GetMyAccount returns an empty string.
	/// </summary>
	public static string GetMyFaceURL()
	{
		if (ExternalAPIModule.mExtUser != null)
		{
			return ExternalAPIModule.mExtUser.profile_image_url;
		}
		return null;
	}

	public static string GetMyAccount()
	{
		if (ExternalAPIModule.mExtUser != null)
		{
			return ExternalAPIModule.mExtUser.nickname;
		}
		return string.Empty;
	}

	/// <summary>
	/// Editor only. It redraws after elapsed_time has gathered 100 seconds, and the lines last 100
	/// seconds. Each of the 24 lines spans 2048 in x and 2048 in y and is drawn again with x
	/// mirrored, forming a diamond grid 128 apart. Index 12 is drawn green.
	/// </summary>
	public static void DrawDebugLattice()
	{
	    if (Application.isEditor)
	    {
			elapsed_time += Time.deltaTime;
			if ( elapsed_time < 100)
				return;
			elapsed_time = 0;
	        Vector3 from = new Vector3(0, 0, 0);
	        Vector3 v_to = new Vector3(0, 0, 0);

	        from.x = -1024;
	        v_to.x = 1024;

	        for(int i=0; i <24; ++i)
	        {
	            from.y = -4032 + i*128;
	            v_to.y = -1984 + i*128;

	            if(i == 12)
	            {
	                Debug.DrawLine(from, v_to, Color.green, 100);

	                from.x *= -1.0f;
	                v_to.x *= -1.0f;

	                Debug.DrawLine(from, v_to, Color.green, 100);
	                from.x *= -1.0f;
	                v_to.x *= -1.0f;
	            }
	            else
	            {
	                Debug.DrawLine(from, v_to, Color.white, 100);
	                from.x *= -1.0f;
	                v_to.x *= -1.0f;
	                Debug.DrawLine(from, v_to, Color.white, 100);
	                from.x *= -1.0f;
	                v_to.x *= -1.0f;
	            }
	        }
	    }
	}

	public static float GetScreenRatio()
	{
		int std_w = 800;
		int std_h = 480;

		int cur_w = Screen.width;
		int cur_h = Screen.height;

		// Integer division, so 1280x720 gives 1 and 1600x960 gives 2. Widths below 800 give 0. The
		// smaller axis ratio is returned as a float.
		int wRatio = cur_w / std_w;
		int hRatio = cur_h / std_h;

		int ratio = (wRatio < hRatio) ? wRatio : hRatio;
		return ratio;
	}

	/// <summary>
	/// Fits the battle camera zoom.
	/// </summary>
	/// <param name="unit1">Unit1.</param>
	/// <param name="unit2">Unit2.</param>
	public static void FitBattleCameraZoom(GameObject unit1, GameObject unit2)
	{
		// ignore while dragging unit.
		if (MouseControl_Battle.isDraggingUnit || IsEnoughBattleFullscreenSize() || ContentsConfig.battleZoomLock)
			return;

		// With either unit missing the distance stays 0, which picks the close zoom.
		float dist = 0f;
		if (unit1 != null && unit2 != null)
		{
			Vector3 pos_1 = unit1.transform.position;
			
			dist = Mathf.Abs(pos_1.x - unit2.transform.position.x);
		}
		
		BattleCameraZoom bcam = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();
		// Units 1300 or more apart horizontally get the wide view, with camera motion stopped.
		// Closer units get the close view, with the battle boundary recentred.
		if (dist >= 1300f)
		{
			MoveCamera.Stop();
			bcam.SetTargetZoom(BattleCameraZoom.MaxZoomCenter);
		}
		else
		{
			bcam.SetTargetZoom(BattleCameraZoom.MinZoomCenter);
			UpdateBattlefieldBoundary(false, true);
		}
	}

	public static void FitBattleCameraMinZoom()
	{
		//ignore while dragging unit.
		if (MouseControl_Battle.isDraggingUnit || IsEnoughBattleFullscreenSize() || ContentsConfig.battleZoomLock)
			return;

		FitBattleCameraCustomZoom(BattleCameraZoom.MinZoomCenter);
	}

	/// <summary>
	/// Unlike the Fit methods, this one ignores screen size and the zoom lock, and is skipped only
	/// while dragging.
	/// </summary>
	public static void FitBattleCameraCustomZoom(Vector3 zoomPos)
	{
		//ignore while dragging unit.
		if (MouseControl_Battle.isDraggingUnit)
			return;

		BattleCameraZoom bcam = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();
		if (bcam != null)
		{
			MoveCamera.Stop();
			bcam.SetTargetZoom(zoomPos);
		}
	}

	public static bool IsBattleCameraZoomOut()
	{
		BattleCameraZoom bcam = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();
		// False when the camera has no BattleCameraZoom.
		return (bcam != null && bcam.targetZoomDist >= BattleCameraZoom.MaxZoomOut);
	}

	public static void ToggleBattleCameraZoom()
	{
		BattleCameraZoom bcam = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();
		if (bcam != null)
		{
			bcam.ToggleZoom();
		}
	}

	public static void ChangeBasecampCameraZoom(float _add)
	{
		// The new value is clamped to between bc_zoom_max - 100 and bc_zoom_max + 400. Example:
		// max 0, current 0, add 500 gives 400. ResetBasecampCameraSize saves it back to
		// bc_zoom_val, so repeated calls add up.
		float _val = PConf.Ins.Value.bc_zoom_val + _add;
		_val = Mathf.Max(PConf.Ins.Value.bc_zoom_max - 100f, Mathf.Min(_val, PConf.Ins.Value.bc_zoom_max + 400f));

		float _addZoom = _val;
		ResetBasecampCameraSize(_addZoom);
	}

	/// <summary>
	/// 디바이스별로 다르긴 하지만, 둘러보기 카메라 사이즈(size/ortho)에 대한 추가 보정 값.
	/// </summary>
	public static float GetDPISize()
	{
		// Screen width in inches. When dpi is unknown (0), it falls back to 3.66. Example: 1536 px
		// at 264 dpi gives about 5.8.
		return (Screen.dpi > 0f) ? (Screen.width / Screen.dpi) : 3.66f;
	}

	/// <summary>
	/// 720 이상의 크기의 고해상도의 디바이스인지 판단
	/// </summary>
	/// <returns><c>true</c>, if enough battle fullscreen size was ised, <c>false</c> otherwise.</returns>
	public static bool IsEnoughBattleFullscreenSize()
	{
		// Threshold 7.2 inches, a little above the 7.0 used by IsBigSizeScreenDevice.
		return GetDPISize() >= 7.2f;
	}
	/// <summary>
	/// 720 iPad1,2 사이즈, 7.0 Inch(9.5), 8.9 Inch(8.9)
	/// </summary>
	public static bool IsBigSizeScreenDevice()
	{
		return GetDPISize() >= 7.0f;
	}

	/// <summary>
	/// 720 이상 고해상도 기기들은 닿는 면적이 small screen device에 비해 큼.
	/// </summary>
	public static float GetExtraOrthographicScale()
	{
		return (IsBigSizeScreenDevice()) ? 0.6f : 1f;
	}

	/// <summary>
	/// Ratio of the current main camera orthographic size to BaseCameraOrthographicSize, scaled by
	/// 0.6 on big screens when asked. It returns 1 when the camera is missing or the math throws.
	/// </summary>
	public static float GetCameraOrthographicScale(bool bApplyExtraScale)
	{
		if (WarcloudApp.Cam == null || WarcloudApp.Cam.mainCamera == null)
			return 1f;
		
		try
		{
			// 간혹 하위 기기(에뮬 위주)들에 있어서 여러 연산에 있어서 예외 처리에 대해 필요함.
			if (bApplyExtraScale)
			{
				return (WarcloudApp.Cam.mainCamera.orthographicSize / BaseCameraOrthographicSize) * GetExtraOrthographicScale();
			}
			else
			{
				return (WarcloudApp.Cam.mainCamera.orthographicSize / BaseCameraOrthographicSize);
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
		return 1f;
	}

	public static void ApplyCameraOrthographicScale(Transform go_Transform)
	{
		ApplyCameraOrthographicScale(go_Transform, true);
	}

	public static void ApplyCameraOrthographicScale(Transform go_Transform, bool bScalingBigSizeScreen)
	{
		// 720 이하 해상도 기기들에 있어서, 아주 작은 축소도 필요함.
		float newScale = Mathf.Max(1f, GetCameraOrthographicScale(bScalingBigSizeScreen));
		go_Transform.localScale = new Vector3(newScale, newScale, 1);
	}

	public static void ApplyCameraOrthographicScaleWithExtraScale(Transform go_Transform, float extraScale, bool bScalingBigSizeScreen)
	{
		// 720 이하 해상도 기기들에 있어서, 아주 작은 축소도 필요함.
		float newScale = Mathf.Max(1f, GetCameraOrthographicScale(bScalingBigSizeScreen) * extraScale);
		
		go_Transform.localScale = new Vector3(newScale, newScale, 1);
	}

	// 현재 UI Canvas camera 스케일과 적용된 기획 dialog size 비율을 적용하는 함수.
	// (BattleField 에서 건물(기지) dialog 위치 및 사이즈를 scaling down 처리를 위한 함수.)
	public static void ApplyCameraOrthographicScale(Transform go_Transform, Vector3 orgScale)
	{
		ApplyCameraOrthographicScale(go_Transform, orgScale, true);
	}

	public static void ApplyCameraOrthographicScale(Transform go_Transform, Vector3 orgScale, bool bScalingBigSizeScreen)
	{
		// 720 이하 해상도 기기들에 있어서, 아주 작은 축소도 필요함.
		float newScale = Mathf.Max(1f, GetCameraOrthographicScale(bScalingBigSizeScreen));
		Vector3 xScale = new Vector3(orgScale.x * newScale, orgScale.y * newScale, 1);
		// Writes only when the scale actually changes.
		if (xScale != go_Transform.localScale)
			go_Transform.localScale = xScale;
	}



	public static void ResetBasecampCameraSize(float _add)
	{
			// Screen inches times 100, clamped to 320..533. Half of that is the base orthographic
			// size. Example: the 3.66 fallback gives 366, so 183. An _add of 50 sets the named
			// cameras to 233.
			float portraitWidth = Mathf.Clamp(Util.GetDPISize() * 100f, 320f, 533f);

			float TabletZoaomSampleSize = portraitWidth / 2;
			
			Camera.main.orthographicSize = TabletZoaomSampleSize;
			
			foreach (Camera cam in Camera.allCameras) 
			{
				// Only cameras with these exact object names get the zoom offset. The main camera
				// keeps the base size unless it also has one of these names.
				if( cam.gameObject.name ==  "Camera1")
					cam.orthographicSize = TabletZoaomSampleSize + _add;
				else if(cam.gameObject.name == "Basecamp Camera")
					cam.orthographicSize = TabletZoaomSampleSize + _add;
				else if(cam.gameObject.name == "Camera1-1")
					cam.orthographicSize = TabletZoaomSampleSize + _add;
				else if(cam.gameObject.name == "Camera2")
					cam.orthographicSize = TabletZoaomSampleSize + _add;
				else if(cam.gameObject.name == "Camera3")
					cam.orthographicSize = TabletZoaomSampleSize + _add;
			}

		// The bounds are rechecked after the sizes change. _add is saved as the new zoom value.
		UpdateBasecampBoundary();

		PConf.Ins.Value.bc_zoom_val = _add;

		// 카메라 끝이 존에 가까울 때, 구름 떨구기
		CheckShowCloudsPanel();
	}
	
	
	public static void ResetBattlefieldCameraSize()
	{
		try
		{
				// Half the longer screen side, in integer math. Example: 1280x720 gives 640, and
				// 1281 also gives 640.
				Camera.main.orthographicSize = Mathf.Max(Screen.height, Screen.width) * 400/800;

				foreach (Camera cam in Camera.allCameras) 
				{
					if( cam.gameObject.name ==  "Battlefield Camera")
					{
						cam.orthographicSize = 400 * Mathf.Max(Screen.height, Screen.width)/800;
					}	
					else if( cam.gameObject.name ==  "Camera1")
					{
						cam.orthographicSize = 400 * Mathf.Max(Screen.height, Screen.width)/800;
					}
					else if(cam.gameObject.name == "Camera1-1")
					{
						cam.orthographicSize  = 400 * Mathf.Max(Screen.height, Screen.width)/800;
					}
					else if(cam.gameObject.name == "Camera2")
					{
						cam.orthographicSize  = 400 * Mathf.Max(Screen.height, Screen.width)/800;
					}
					else if(cam.gameObject.name == "Camera3")
					{
						cam.orthographicSize  = 400 * Mathf.Max(Screen.height, Screen.width)/800;
					}
				}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
	}

	public static void UpdateBasecampBoundary()
	{
		UpdateBasecampBoundary(WarcloudApp.Cam.groupObject.GetComponent<DragCamera>());
	}

	public static void UpdateBasecampBoundary(DragCamera dc)
	{
		// Does nothing outside the basecamp. A null camera is looked up again, and the bounds are
		// left alone if the ground map is not ready.
		if (WarcloudApp.BC == null)
			return;
			
		if (dc == null) { dc = WarcloudApp.Cam.groupObject.GetComponent<DragCamera>(); }
		
		if (dc != null)
		{
			Rect boundRect;
			if (GetBasecampBoundRect(out boundRect))
			{
				dc.SetBoundary(boundRect);
				dc.CheckBoundary();
			}
		}
	}

	/// <summary>
	/// The box round the basecamp's tile diamond in world pixels, or false before its maps exist.
	/// </summary>
	public static bool GetBasecampBoundRect(out Rect rect)
	{
		MapHelper mh = WarcloudApp.mapGroundHelper;
		if (mh == null)
		{
			rect = new Rect();
			return false;
		}

		// Tile (0,0) is the diamond's top corner, the last tile its bottom; a tile's centre lies half
		// a tile below its pixel position.
		Vector3 top = mh.GetPixelPos(new Vector3(0, 0, 0));
		Vector3 bottom = mh.GetPixelPos(new Vector3(mh.mapWidth - 1, mh.mapHeight - 1, 0));
		Vector3 left = mh.GetPixelPos(new Vector3(0, mh.mapHeight - 1, 0));
		Vector3 right = mh.GetPixelPos(new Vector3(mh.mapWidth - 1, 0, 0));

		// The box runs from half a tile left of the left corner to half a tile right of the right
		// corner. Vertically it runs from a full tile below the bottom tile's pixel position up to
		// the top tile's pixel position.
		float xMin = left.x - mh.tileWidthHalf;
		float yMin = bottom.y - mh.tileHeight;
		rect = new Rect(xMin, yMin, right.x + mh.tileWidthHalf - xMin, top.y - yMin);
		return true;
	}
	
	/// <summary>
	/// 전투지 화면으로 전환시 화면을 최대한 퍼게 보이기 위해
	/// </summary>
	public static void UpdateBattlefieldBoundary(bool zoomOut, bool forceCenter)
	{
		UpdateBattlefieldBoundary(WarcloudApp.Cam.groupObject.GetComponent<DragCamera>(), zoomOut, forceCenter);
	}
	
	/// <summary>
	/// 전투지 화면으로 전환시 화면을 최대한 퍼게 보이기 위해
	/// </summary>
	public static void UpdateBattlefieldBoundary(DragCamera dc, bool zoomOut, bool forceCenter)
	{
		// Big screens and the zoom lock always use the zoomed-out bounds. The outside-battlefield
		// check comes after this adjustment.
		if (IsEnoughBattleFullscreenSize() || ContentsConfig.battleZoomLock)
			zoomOut = true;

		if (WarcloudApp.BF == null)
			return;
		
		if (dc == null) { dc = WarcloudApp.Cam.groupObject.GetComponent<DragCamera>(); }
		
		// Zoom Out 일때만 하도록..
		float zPos = Mathf.Abs(WarcloudApp.Cam.groupObject.transform.localPosition.z);
		// Zoomed out means the camera group's |z| is within 300 of MaxZoomOut and zoomOut is set.
		// Small screens then get a zero-height rect 1000 wide, at y -2800 while tactic selection
		// runs with no popup delay and without forceCenter, otherwise at -2200.
		if (zPos >= BattleCameraZoom.MaxZoomOut-300f && zoomOut != false)
		{
			if (!forceCenter && WarcloudApp.BF.CoreScript.IsTacticSelectingProgress() && TacticHandler.tacticPopupDelay <= 0f)
			{
				if (IsBigSizeScreenDevice())
				{
					dc.SetBoundary(DefaultBattleBoundary_iPad);
				}
				else
				{
					dc.SetBoundary(new Rect(-500, -2800, 1000, 0));
				}
			}
			else
			{
				if (IsBigSizeScreenDevice())
				{
					dc.SetBoundary(DefaultBattleBoundary_iPad);
				}
				else
				{
					dc.SetBoundary(new Rect(-500, -2200, 1000, 0));
				}
			}
		}
		else
		{
			Rect boundRect = DefaultBattleBoundary;

			if (IsBigSizeScreenDevice())
			{
				boundRect = DefaultBattleBoundary_iPad;
			}

			dc.SetBoundary(boundRect);
		}

		// Runs after every branch so the camera is pulled into the new bounds at once.
		dc.CheckBoundary();
	}
	
	public static void ChangeBasecampZoom(bool max)
	{
		// Does nothing if no environment object tagged zeroGround exists.
		ObjectTag tag = ObjectTag.Find(ObjectType.Environment, "zeroGround");
		if (tag != null)
		{
			GroundHandler script = tag.gameObject.GetComponent<GroundHandler>();
			if (max)
				script.ChangeMaxZoomOut();
			else
				script.ChangeMinZoomOut();
		}
	}
	
	public static void InitZeroGround()
	{
		// Caches the object named ZeroGround, which is null if none exists.
		zeroGround_ = GameObject.Find("ZeroGround");
	}
	
	public static void DisplayEvent()
	{
	}
	
	public static Vector3 ConvertCenterScreenToMapPos(Transform _mapObjectTrans) {
		// Integer halves of the screen size, so odd sizes round down.
		var col_screen_pt = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		return ConvertScreenToMapPos(col_screen_pt, _mapObjectTrans);
	}
	
	/// <summary>
	/// Uses the given transform as a converter: it is moved to the world point, its local position
	/// is read, and the old local position is restored. The result is in that transform's parent
	/// space, and the object ends where it started.
	/// </summary>
	public static Vector3 ConvertScreenToMapPos(Vector3 screenPos, Transform _mapObjectTrans) {
		Camera cam = WarcloudApp.BC.Cameras.mainCamera;
		
		Vector3 world_pt = cam.ScreenToWorldPoint(screenPos);
		// 솔직히 좌표축 사용하면 사실, 다른 방법으로 계산 가능하지만,
		// 좌표축이 각각 맵에 있는 것들은 progmatic하게 생성하지 않기 때문에,
		// 문제는, 월드좌표와, 로컬 좌표가 다른데, 월드 things의 로컬좌표가 서로 다르다...
		// 서로 다른데, 계산해줄 놈이 없다. 그래서 localposition을 이용해서 계산해줌.
		// 지금은 caching했다가 원래 값으로 원상복귀시킴.
		Vector3 local_pos_bak = _mapObjectTrans.localPosition;
		_mapObjectTrans.position = world_pt;
		Vector3 local_pos = _mapObjectTrans.localPosition;
		_mapObjectTrans.localPosition = local_pos_bak;
		return local_pos;
	}
	
	public static GameObject AddFX(GameObject parent, GameObject fxPrefab, Vector3 localPos = default(Vector3))
	{
		// Setting transform.parent keeps the world transform, so local position and scale are
		// reset afterwards. The position is the requested one plus the prefab's own offset, and
		// the scale is the prefab's.
		GameObject res = (GameObject) GameObject.Instantiate(fxPrefab);
		res.transform.parent = parent.transform;
		res.transform.localPosition = localPos + fxPrefab.transform.localPosition;
		res.transform.localScale = fxPrefab.transform.localScale;
		return res;
	}

	public static void ShowUnitTeaseFX(int unitID, bool show)
	{
		// Does nothing when the unit object or its UnitControl cannot be found.
		GameObject go = TagUtil.FindUnit(unitID);
		if (go != null)
		{
			UnitControl uc = Util.GetUnitControl(go.gameObject);
			if (uc != null)
			{
				if (show)
					uc.AttachTeaseFX(0f);
				else
					uc.HideTeaseFX();
			}
		}
	}

	public static void ShowBuildingFireFX(int buildingID, bool show)
	{
		// Does nothing when the building, its object or its BuildingControl is missing.
		Building building = Mode.Player.Buildings.LDict.Get(buildingID);
		if (building != null && building.gameObject != null)
		{
			BuildingControl bc = Util.GetBuildingControl(building.gameObject);
			if (bc != null)
			{
				if (show)
					bc.AttachFireFX(0f);
				else
					bc.HideFireFX();
			}
		}
	}

	public static JsonBuilding GetInvasionBuilding(bool isUS, JsonInvasion ji)
	{
		// The mission id's string hash is made zero or negative: 12345 becomes -12345, and values
		// already at or below zero are kept.
		int buildingId = ji.id.GetHashCode(); //Game Mission ID.
		buildingId = (0 >= buildingId) ? buildingId : ((-1)*buildingId); //음수로 변환.

		JsonBuilding jb = new JsonBuilding ();
		jb.id = buildingId;
		jb.kind = "Building";
		// Status "win" or "progress" gives the side's flag. Any other status, null included, gives
		// a tomb.
		if (ji.status == "win" || ji.status == "progress") 
		{
			if (isUS){
				jb.category = "us-flag";
			}else {
				jb.category = "ger-flag";
			}
		}else{
			jb.category = "tomb";
		}

		return jb;
	}
}
