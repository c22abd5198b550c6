/*
 * Static Util helpers for a tile map with one cover object per map area and for highlight panels
 * called twinkles, plus text formatting, coroutine hosting, small solid textures and
 * nation-dependent lookups. CreateMapCovers fills mapCovers_, and a cover's list index is its area
 * index; OpenMapCover and IsNeighboringMapExpanded turn such an index back into a position and
 * read or write status through WarcloudApp.mapCoverHelper. Every twinkle entry point ends in the
 * four-argument AddTwinklePanel, which adds a child named "twinkle_panel" to a target;
 * RemoveTwinklePanel and RemoveTwinkle find panels again by that component or name. Twinkle,
 * RemoveTwinkle and ApplyConditionTwinkle do nothing outside the in-game phase, and
 * ShowMissionArrow and HideMissionArrow drive twinkles from mission data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public partial class Util
{
		// ------------------------------
		//
		public static string GetReqLevelTooltipComment(ReqStruct req)
		{
				// Maps a requirement name to localized text; only "level" and "fame" put the
				// required amount into their format string, and the other three names ignore it.
				if("level" == req.reqname_) {
						return string.Format(LangConf.GetText("text_tooltip_column_require_level"), req.reqamount_);
				} else if("fame" == req.reqname_) {
						return string.Format(LangConf.GetText("text_fame_levelup_title"), req.reqamount_);
				} else if("building_level" == req.reqname_) {
						return LangConf.GetText("text_tooltip_column_require_building_level");
				} else if("hq_level" == req.reqname_) {
						return LangConf.GetText("text_tooltip_column_require_hq_level");
				} else if("item" == req.reqname_) {
						return LangConf.GetText("text_category_blueprint") + " " + LangConf.GetText("any_not_enough");
				}

				// Any requirement name not matched above, including a null one, gives an empty
				// string rather than an error.
				return string.Empty;
		}

		public static void SetReqLevelText(UILabel label, int level)
		{
				label.text = string.Format(LangConf.GetText("text_item_require_level"), level);
		}

		/// <summary>
		/// The target's x is taken as is, its y is rescaled by the formula below, and the camera
		/// keeps its own z, so the camera's depth never changes.
		/// </summary>
		public static void MoveCameraToGameObject(GameObject _go)
		{
				var cPos = Camera.main.transform.position;

				var uPos = _go.transform.position;
				uPos.y = (uPos.y * 2f) / 1.4142f - 750;

				Camera.main.transform.position = new Vector3(uPos.x, uPos.y, cPos.z);
		}

		/// <summary>
		/// Negating the x scale mirrors the object horizontally; calling it twice restores the
		/// original orientation.
		/// </summary>
		public static void SetReverseRender(GameObject _go)
		{
				var scale = _go.transform.localScale;
				scale.x = -scale.x;
				_go.transform.localScale = scale;
		}

		public static void PrintTime(int _tag)
		{
				// Logs are written only while DebugHelper.enableLog is set, so these calls cost
				// little in builds with logging off.
				if(DebugHelper.enableLog) {
						Debug.Log("Time since Startup : " + Time.realtimeSinceStartup + " : " + _tag);
				}
		}

		public static void PrintTime(string _tag)
		{
				if(DebugHelper.enableLog) {
						Debug.Log("Time since Startup : " + Time.realtimeSinceStartup + " : " + _tag);
				}
		}

		public static string MakeTimeString(float _remainTime)
		{
				var time_ = string.Empty;

				// Zero and negative times both give "0 s". The bounds are strict: 3725 gives "1
				// hrs 2 mins", exactly 3600 gives "60 mins", and exactly 60 gives "60 sec".
				if(0f < _remainTime) {
						if(3600f < _remainTime) {
								// Show 'H hrs M mins'
								time_ = (int)(_remainTime / 3600) + " hrs " + (int)(_remainTime % 3600 / 60) + " mins";
						} else if(60f < _remainTime) {
								// Show 'M mins'
								time_ = (int)(_remainTime / 60) + " mins";
						} else {
								// Show 'S s'
								time_ = (int)(_remainTime) + " sec";
						}
				} else {
						time_ = "0 s";
				}

				return time_;
		}

		public static string FormatSeconds(float elapsed)
		{
				// Works in whole hundredths, truncating anything finer. For 125.5: 12550
				// hundredths, first field 12550 / 6000 = 2, second (12550 % 6000) / 100 = 5, third
				// 12550 % 100 = 50, giving "02:05.50".
				int l_Hundredths = (int)(elapsed * 100);
				int l_Seconds = l_Hundredths / 6000;
				int l_Minutes = (l_Hundredths % 6000) / 100;
				int l_Hours = l_Hundredths % 100;

				return String.Format("{0:00}:{1:00}.{2:00}", l_Seconds, l_Minutes, l_Hours);
		}

		public static string FormatSecondsSimple(float elapsed)
		{
				// Same hundredths split without the last field: 125.5 gives 2 minutes and 5
				// seconds, "02:05". Values of 100 minutes or more print with three digits.
				int l_Hundredths = (int)(elapsed * 100);
				int l_Minutes = l_Hundredths / 6000;
				int l_Seconds = (l_Hundredths % 6000) / 100;

				return string.Format("{0:00}:{1:00}", l_Minutes, l_Seconds);
				//					             ^min            ^sec
		}

		public static void Alert(string title, string msg)
		{
				if(DebugHelper.enableLog) {
						Debug.LogWarning("Alert === " + title + " [ " + msg + " ]");
				}
		}

		/// <summary>
		/// Coroutines run on the empty_ host; while that host is not set, the call starts nothing
		/// and returns null, so callers must accept a null Coroutine.
		/// </summary>
		public static Coroutine StartCoroutine(IEnumerator routine)
		{
				if(null == empty_) {
						return null;
				}
	
		return empty_.StartCoroutine(routine);
}
		
public static Coroutine StartCoroutine(string methodName)
{
				if(null == empty_) {
						return null;
				}
	
		return empty_.StartCoroutine(methodName);
}

		/// <summary>
		/// Despite the name, this stops only coroutines started by this method name; Unity's
		/// StopCoroutine(string) has no effect on coroutines started from an IEnumerator.
		/// </summary>
		public static void StopAllCoroutines(string _methodName)
		{
				if(null == empty_) {
						return;
				}

				empty_.StopCoroutine(_methodName);
		}

		public static void StopAllCoroutines()
		{
				if(null == empty_) {
						return;
				}

				empty_.StopAllCoroutines();
		}

		public static bool IsShowSplash()
		{
				// The flag covers the time before a splash object exists; after that, a splash
				// counts as shown while an Environment object tagged "splash" can be found.
				if(isBeforeSplash) {
						return true;
				}

		return ObjectTag.Find(ObjectType.Environment, "splash") != null;
}

		void MakeGrayscale(Texture2D _tex)
		{
				// Replaces each pixel's RGB with its grayscale value and keeps its alpha; Apply is
				// needed to upload the changed pixels to the GPU.
				var color = _tex.GetPixels();
				for(int i = 0; i < color.Length; ++i) {
						var alpha = color[i].grayscale;
						color[i] = new Color(alpha, alpha, alpha, color[i].a);
				}
				_tex.SetPixels(color);
				_tex.Apply();
		}

		public static void CreateTextures()
		{
				// Builds three 1x1 textures: black at 70% opacity, opaque black and fully
				// transparent. The loops each run once and set the single pixel, and each Apply
				// uploads it.
				texMap_ = new Texture2D(1, 1);
				for(int j = 0; j < 1; ++j) {
						for(int i = 0; i < 1; ++i) {
								texMap_.SetPixel(i, j, new Color(0f, 0f, 0f, 0.7f));
						}
				}
				texMap_.Apply();

				texBlack_ = new Texture2D(1, 1);
				for(int j = 0; j < 1; ++j) {
						for(int i = 0; i < 1; ++i) {
								texBlack_.SetPixel(i, j, new Color(0f, 0f, 0f, 1f));
						}
				}
				texBlack_.Apply();

				texTransparent_ = new Texture2D(1, 1);
				for(int j = 0; j < 1; ++j) {
						for(int i = 0; i < 1; ++i) {
								texTransparent_.SetPixel(i, j, new Color(0f, 0f, 0f, 0f));
						}
				}
				texTransparent_.Apply();
		}

		// ------------------------------
		//
		public static void CreateMapCovers()
		{
				// Check MapHelper from MapCoverHelper
				//
				var mh = WarcloudApp.mapCoverHelper;
				// Without the helper there is no grid size, so the method returns before touching
				// the existing covers.
				if(mh == null) {
						if(DebugHelper.enableLog) {
								Debug.LogWarning("WarcloudApp.mapCoverHelper null");
						}
						return;
				}

				// Every previous cover in the list is destroyed, including inactive and extra ring
				// ones.
				var count = mh.mapWidth * mh.mapHeight;
				// Old covers are destroyed before the BC check below, so a later early return
				// leaves mapCovers_ holding only destroyed objects until the next successful call.
				if(mapCovers_ != null) {
						for(int i = 0; i < mapCovers_.Count; ++i) {
								// The covers are taken from the list, so inactive ones are
								// found as well.
								var go = mapCovers_[i];
								if(null != go) {
										GameObject.Destroy(go);
								}
						}
				}

				if(WarcloudApp.BC == null) {
						if(DebugHelper.enableLog) {
								Debug.LogWarning("WarcloudApp.BC null");
						}
						return;
				}

				mapCovers_ = new List<GameObject>();

				// When no "MapCovers" parent exists, one is created from BC.MapCovers and the
				// event is written to a forced debug dump; if it still cannot be found, no covers
				// are built.
				var parentGO = GameObject.Find("MapCovers");
				if(parentGO == null) {
						WarcloudApp.Main.Script.AddPrefab(WarcloudApp.BC.MapCovers, "MapCovers");
						parentGO = GameObject.Find("MapCovers");
						DebugHelper.SetForceSendDump();
						DebugHelper.AppendDump("*** MapCover NULL");
				}

				var go1 = WarcloudApp.BC.MapCoverPrefab;
				if(go1 != null && parentGO != null) {
						for(int j = 0; j < mh.mapHeight; ++j) {
								for(int i = 0; i < mh.mapWidth; ++i) {
										// Instantiate
										//
										var go = ObjectTag.Instantiate(go1) as GameObject;
										// Grid covers are made row by row, so with mapWidth 5 the
										// cover at (3, 2) gets index 2 * 5 + 3 = 13, the same
										// row-major index IsNeighboringMapExpanded decodes.
										var pos = mh.GetPixelPos(new Vector3(i, j, 0));
										pos.y -= mh.tileHeightHalf;
										go.transform.position = new Vector3(pos.x, pos.y, 0);

										// 렌더오더 버그 수정
										ApplyBuildingDepth(go);

										// The name and areaIndex both come from the current list
										// length before Add, so names and indices stay equal to
										// list positions.
										var index = mapCovers_.Count;
										go.name = "MapCover" + index;

										mapCovers_.Add(go);

										// Parenting
										//
										go.transform.parent = parentGO.transform;

										var co = go.GetComponent<MapExpandCover>();
										if(co != null) {
												co.areaIndex = index;
										}
								}
						}

			// 기지 열리는 구역 +a
			Rect basecampRect;
			if (ContentsConfig.showBasecampOutArea && GetBasecampBoundRect(out basecampRect)) {
				// Lowering y by one tile while adding one tile to the height stretches the base
				// camp rectangle one tile downward and keeps its other edge where it was.
				basecampRect.y -= mh.tileHeight;
				basecampRect.height += mh.tileHeight;

				// Scans a ring four cells wide around the grid; cells inside the grid already have
				// covers from the loop above.
				int ea = 4;
				for (int j = -ea; j < mh.mapHeight + ea; ++j) {
					for (int i = -ea; i < mh.mapWidth + ea; ++i) {

						// 기지 캡 근처는 스킵
						if (j >= 0 && j < mh.mapHeight && i >= 0 && i < mh.mapWidth)
							continue;

						var pos = mh.GetPixelPos(new Vector3(i, j, 0));
						pos.y -= mh.tileHeightHalf;

						float hWidth = mh.tileWidthHalf;
						float hHeight = mh.tileHeightHalf;
						Vector2 aa = new Vector2(pos.x - hWidth, pos.y - hHeight);
						Vector2 ab = new Vector2(pos.x - hWidth, pos.y + hHeight);
						Vector2 ba = new Vector2(pos.x + hWidth, pos.y - hHeight);
						Vector2 bb = new Vector2(pos.x + hWidth, pos.y + hHeight);

						// A ring cell gets a cover only if at least one corner of its tile-sized
						// bounding box lies inside the stretched base camp rectangle.
						if (!basecampRect.Contains(aa) && 
							!basecampRect.Contains(ab) && 
							!basecampRect.Contains(ba) && 
							!basecampRect.Contains(bb))
							continue;

						// Instantiate
						//
						var go = ObjectTag.Instantiate(go1) as GameObject;
						go.transform.position = new Vector3(pos.x, pos.y, 0);

						// 렌더오더 버그 수정
						ApplyBuildingDepth(go);

						// Ring covers are appended after all grid covers, so their indices start
						// at mapWidth * mapHeight and never overlap area indices.
						var index = mapCovers_.Count;
						go.name = "MapCover" + index;

						mapCovers_.Add(go);

						// Parenting
						//
						go.transform.parent = parentGO.transform;

						// 커버 지우기
						UnityEngine.Object.Destroy(go.GetComponent<MapExpandCover>());
					}
				}
			}
		}
	}

		public static bool IsOpenMapPos(int tileX, int tileY)
		{
				// Converts tile coordinates to cover coordinates by integer division; with a cover
				// size of 4, tile (9, 5) falls in cover (2, 1).
				int coverX = tileX / WarcloudApp.CoverTileSize;
				int coverY = tileY / WarcloudApp.CoverTileSize;
				return IsOpenMapCoverPos(coverX, coverY);
		}

		public static bool IsOpenMapCoverPos(int coverX, int coverY)
		{
				// An area counts as open only when the helper reports status value 0.
				return WarcloudApp.mapCoverHelper.GetMapStatus(coverX, coverY) == 0;
		}

		public static void OpenMapCover(int _index, bool showOpenVisual)
		{
				// Indices below zero or past the end of mapCovers_ are ignored silently.
				if(_index < 0) {
						return;
				}

				if(_index < mapCovers_.Count) {
						var cover = mapCovers_[_index];
						if(null != cover) {
								// A visible cover either plays its expand effect or is deactivated
								// at once; a cover that is already hidden skips this step, and the
								// status update below still runs.
								if(cover.activeInHierarchy) {
										if(showOpenVisual) {
												var co = cover.GetComponent<MapExpandCover>();
												co.HideAfterExpandEffect();
										} else {
												cover.SetActive(false);
										}
								} 

								var pos = cover.transform.position;

								// Both positions are lifted by half a tile height before use; one
								// is converted to a cover tile for the status lookup, the other is
								// passed to the building and ground helpers.
								var posForCheck = pos;
								posForCheck.y += WarcloudApp.TileHeight * 0.5f;
								pos.y += WarcloudApp.TileHeight * 0.5f;

								var tilePos = WarcloudApp.mapCoverHelper.GetTilePos(pos);
								var status = WarcloudApp.mapCoverHelper.GetMapStatus((int)tilePos.x, (int)tilePos.y);

								// Status is written only while the area is not already open, so
								// repeated calls for the same index change nothing the second
								// time.
								if(status != (int)MapExpand.Status.Open) {
										// Cover open
										//
										WarcloudApp.mapCoverHelper.SetPosStatus(pos, 1, (int)MapExpand.Status.Open);

										// Ground open
										//
										WarcloudApp.mapBuildingHelper.ChangePosStatus(posForCheck, WarcloudApp.CoverTileSize, -1, (int)MapBuilding.Status.Open);
										WarcloudApp.mapGroundHelper.ChangePosStatus(posForCheck, WarcloudApp.CoverTileSize, -1, (int)MapGround.Status.Open);
								}
						}
				}
		}

		public static bool IsNeighboringMapExpanded(int _areaIndex)
		{
				// Decodes the row-major area index: with mapWidth 5, index 13 gives x = 3 and y =
				// 2. Only the four edge-sharing neighbours count, never diagonals.
				int x = _areaIndex % WarcloudApp.mapCoverHelper.mapWidth;
				int y = _areaIndex / WarcloudApp.mapCoverHelper.mapWidth;

				if(IsOpenMapCoverPos(x - 1, y) ||
					IsOpenMapCoverPos(x + 1, y) ||
					IsOpenMapCoverPos(x, y - 1) ||
					IsOpenMapCoverPos(x, y + 1)) {
						return true;
				}

				return false;
		}

		public static int GetBuildingSize(GameObject go)
		{
				// Size comes from ObjectData when present, otherwise from the unit's unitSize, and
				// falls back to one tile when neither is available.
				int tileSize = 1;
				ObjectData objectData = go.GetComponent<ObjectData>();
				if(objectData != null) {
						tileSize = objectData.tileSize;
				} else {
						UnitControl unitControl = GetUnitControl(go);
						if(unitControl != null && unitControl.unit != null) {
								tileSize = unitControl.unit.unitSize;
						}
				}

				return tileSize;
		}

		public static void SetBuildingSize(GameObject go, int tileSize)
		{
				// Objects without ObjectData are left unchanged, even if GetBuildingSize reads a
				// unit size for them.
				ObjectData objectData = go.GetComponent<ObjectData>();
				if(objectData != null) {
						objectData.tileSize = tileSize;
				}
		}

		public static Mesh GetIsometricTileMesh(int buildingSize, float ratio, float adjustY = 0f)
		{
				// A zero or negative size or ratio gives null instead of a mesh.
				if(buildingSize <= 0 || ratio <= 0) {
						return null;
				}

				float tileWidth = buildingSize * ratio;

				// 이미 생성된 mesh 라면 shared 한다
				//
				string key = tileWidth.ToString() + adjustY.ToString();
				Mesh shareMesh;
				if(sharedIsometricTileMeshes.TryGetValue(key, out shareMesh)) {
						return shareMesh;
				}

				Vector3[] vertices = new Vector3[4];
				int[] triangles = new int[6];

				float ratio2 = 0.4f;
				float tileHeight = ratio2 * 0.5f;

				// The four vertices form a diamond twice as wide as it is tall: for a tileWidth of
				// 3 they are bottom (0, 0), right (0.6, 0.3), top (0, 0.6) and left (-0.6, 0.3),
				// all raised by adjustY.
				vertices[0] = new Vector3(0, adjustY, 0);
				vertices[1] = new Vector3((ratio2 * tileWidth * 0.5f), adjustY + ((tileHeight * tileWidth) * 0.5f), 0);
				vertices[2] = new Vector3(0, adjustY + (tileHeight * tileWidth), 0);
				vertices[3] = new Vector3(-(ratio2 * tileWidth * 0.5f), adjustY + ((tileHeight * tileWidth) * 0.5f), 0);

				// Both triangles start at the bottom vertex and are wound in the same direction,
				// so the two halves of the diamond face the same way.
				triangles[0] = 0;
				triangles[1] = 2;
				triangles[2] = 1;
				triangles[3] = 0;
				triangles[4] = 3;
				triangles[5] = 2;

				Mesh mesh = new Mesh();
				mesh = new Mesh();
				mesh.vertices = vertices;
				mesh.triangles = triangles;
				mesh.RecalculateBounds();

				// 생성된 mesh 저장
				//
				sharedIsometricTileMeshes.Add(key, mesh);
				return mesh;
		}

		public static GameObject AddTwinklePanel(GameObject _go)
		{
				// Default form: arrow shown pointing up, and nothing is added (null returned) when
				// the object already has a twinkle panel.
				return AddTwinklePanel(_go, true, _twinkle_panel.ArrowDir.Up, false);
		}

		public static GameObject AddTwinklePanelToObject(GameObject _go, _twinkle_panel.ArrowDir arrowDir)
		{
				// Allows overlap, then doubles any scale tween whose start is (1, 1, 1) and moves
				// position tweens 50 units left or right or 65 units up; other arrow directions
				// keep the prefab's tween positions.
				GameObject go = AddTwinklePanel(_go, true, arrowDir, true);

				TweenScale[] scales = go.GetComponentsInChildren<TweenScale>();
				foreach(TweenScale scale in scales) {
						if(Vector3.one == scale.from) {
								scale.from = new Vector3(2, 2, 1);
								scale.to = new Vector3(2, 2, 1);
						}
				}

				TweenPosition[] positions = go.GetComponentsInChildren<TweenPosition>();
				foreach(TweenPosition pos in positions) {

						if(arrowDir == _twinkle_panel.ArrowDir.Left) {
								pos.from = new Vector3(-50, 0, 1);
								pos.to = new Vector3(-45, 0, 1);
						} else if(arrowDir == _twinkle_panel.ArrowDir.Right) {
								pos.from = new Vector3(50, 0, 1);
								pos.to = new Vector3(45, 0, 1);
						} else if(arrowDir == _twinkle_panel.ArrowDir.Up) {
								pos.from = new Vector3(0, 65, 1);
								pos.to = new Vector3(0, 55, 1);
						}
				}

				return go;
		}

		static GameObject AddTwinklePanelToObjectInBattle(GameObject _go, string arrowDir)
		{

				GameObject go = null;

				// "down" uses the Up arrow direction; its downward look comes from the sprite flip
				// and position offsets below.
				if("left" == arrowDir) {
						go = AddTwinklePanel(_go, true, _twinkle_panel.ArrowDir.Left, true);
				} else if("right" == arrowDir) {
						go = AddTwinklePanel(_go, true, _twinkle_panel.ArrowDir.Right, true);
				} else if("up" == arrowDir) {
						go = AddTwinklePanel(_go, true, _twinkle_panel.ArrowDir.Up, true);
				} else if("down" == arrowDir) {
						go = AddTwinklePanel(_go, true, _twinkle_panel.ArrowDir.Up, true);
				}

				TweenScale[] scales = go.GetComponentsInChildren<TweenScale>();
				foreach(TweenScale scale in scales) {
						if(Vector3.one == scale.from) {
								scale.from = new Vector3(1, 1, 1);
								scale.to = new Vector3(1, 1, 1);
						}
				}

				foreach(UISlicedSprite spr in go.GetComponentsInChildren<UISlicedSprite>()) {
						// Every arrow sprite except the down one is mirrored vertically, so the
						// down panel keeps the prefab arrow as it is.
						if("02_arrow" == spr.name && "down" != arrowDir) {
								spr.transform.localScale = new Vector3(1, -1, 1);
						}
				}

				float z = 50;
				TweenPosition[] positions = go.GetComponentsInChildren<TweenPosition>();
				foreach(TweenPosition pos in positions) {

						if("left" == arrowDir) {
								pos.from = new Vector3(-75, 20, z);
								pos.to = new Vector3(-65, 20, z);
						} else if("right" == arrowDir) {
								pos.from = new Vector3(75, 20, z);
								pos.to = new Vector3(65, 20, z);
						} else if("up" == arrowDir) {
								pos.from = new Vector3(0, 85, z);
								pos.to = new Vector3(0, 75, z);
						} else if("down" == arrowDir) {
								// The down arrow sits 64 units lower: from (0, -139, 50) to (0,
								// -129, 50), against (0, 85, 50) to (0, 75, 50) for up.
								float offset = -64;
								pos.from = new Vector3(0, offset - 75, z);
								pos.to = new Vector3(0, offset - 65, z);
						}
				}

				return go;
		}

		public static GameObject AddTwinklePanelInBattle(GameObject go)
		{
				// Only the most recent target keeps its panels. The previous target's panels are
				// removed before the new ones are added.
				if(prevTwinkledObject) {
						RemoveTwinklePanel(prevTwinkledObject);
				}

				// Four overlapping panels are added, one per direction, all under the same target.
				AddTwinklePanelToObjectInBattle(go, "left");
				AddTwinklePanelToObjectInBattle(go, "right");
				AddTwinklePanelToObjectInBattle(go, "up");
				AddTwinklePanelToObjectInBattle(go, "down");

				prevTwinkledObject = go;

				return go;
		}

		public static GameObject AddTutorialTwinklePanelInBattle(GameObject go)
		{
				AddTwinklePanelToObject(go, _twinkle_panel.ArrowDir.Up);
				return go;
		}

		public static GameObject AddTwinklePanel(GameObject _go, bool showArrow, _twinkle_panel.ArrowDir arrowDir, bool can_overlap = false)
		{
				var transform = _go.transform;

				// Only direct children are checked for an existing panel, and only when
				// can_overlap is false.
				for(int i = 0; i < transform.childCount; ++i) {
						var child = transform.GetChild(i);
						if(child.name == "twinkle_panel" && !can_overlap) {
								return null;
						}
				}

				GameObject source = WarcloudApp.Common.TwinklePrefab;

				var go = NGUITools.AddChild(_go, source);
				go.name = "twinkle_panel";
				// The panel copies the target's active state and the prefab's local position, so
				// it appears and disappears with its target.
				go.SetActive(_go.activeInHierarchy);

				go.transform.localPosition = source.transform.localPosition;

				var panel = go.GetComponent<_twinkle_panel>();
				if(panel != null) {
						panel.showArrow = showArrow;
						panel.arrowDir = arrowDir;
				}

				var ot = _go.GetComponent<ObjectTag>();
				if(ot != null && panel != null) {
						// Tagged buttons override the caller's choice: the mission button always
						// points right and the inventory button never shows an arrow.
						if(ot.type == ObjectType.Button && ot.tagName == "mission") {
								panel.arrowDir = _twinkle_panel.ArrowDir.Right;
						} else if(ot.type == ObjectType.Button && ot.tagName == "inventory") {
								panel.showArrow = false;
						}
				}

				bool found = false;
				// Each new panel gets its own UIButtonClose on the target set to destroy that
				// panel, so a target with several panels carries one such component per panel.
				foreach(var bc in _go.GetComponents<UIButtonClose>()) {
						if(bc.targetObject == go) {
								found = true;
								break;
						}
				}
				if(!found) {
						var bc = _go.AddComponent<UIButtonClose>();
						bc.targetObject = go;
						bc.closeType = UIButtonClose.CloseType.Destroy;
				}
				return go;
		}

		public static void RemoveTwinklePanel(GameObject _go)
		{
		try {
						// GetComponentsInChildren includes the object itself but skips inactive
						// objects, so hidden panels are not removed here.
						var panelObjects = _go.GetComponentsInChildren<_twinkle_panel>();
						foreach(var pobj in panelObjects) {
								if(pobj != null) {
										// Deactivating first hides the panel at once, because
										// Destroy only takes effect at the end of the frame.
										pobj.gameObject.SetActive(false);
										GameObject.Destroy(pobj.gameObject);
								}
						}
				} catch(Exception e) {
						if(DebugHelper.enableLog) {
								Debug.LogWarning(e);
						}
				}
		}

		public static void ApplyConditionTwinkle(ObjectType _type, string _name)
		{
		if(WarcloudApp.Main == null || WarcloudApp.Main.Script.phase != _Main.Phase.InGame) {
			return;
		}

				if(_type == ObjectType.Unit) {
						// The prefix picks the condition: "$dead" marks units with zero hp,
						// "$wounded" marks units below full hp. A unit with hp 0 of 100 and a
						// "$wounded" tag fails the first test and passes the second, so it is
						// marked too.
						var wounded = _name.StartsWith("$wounded");
						var dead = _name.StartsWith("$dead");

						foreach(var ot in ObjectTag.GetTagTypeList(_type).Values) {
								var control = GetUnitControl(ot.gameObject);
								if(control != null) {
										var ju = control.unit.ju_;
										if(ju.hp == 0 && dead != false) {
												AddTwinklePanel(control.gameObject);
										} else if(ju.hp < ju.hp_max) {
												if(wounded) {
														AddTwinklePanel(control.gameObject);																			
												}
										}
								}
						}
				}
		}

		public static void Twinkle(ObjectType _type, string _name)
		{
		if(WarcloudApp.Main == null || WarcloudApp.Main.Script.phase != _Main.Phase.InGame) {
			return;
		}

				// Condition tags can match many units; any other name marks at most the one object
				// found for that type and name.
				if(TagName.IsConditionTag(_name)) {
						ApplyConditionTwinkle(_type, _name);
				} else {
						var ot = ObjectTag.Find(_type, _name);
						if(ot != null) {
								AddTwinklePanel(ot.gameObject);
						}
				}
		}

		public static void RemoveTwinkle(ObjectType _type, string _name)
		{
		if(WarcloudApp.Main == null || WarcloudApp.Main.Script.phase != _Main.Phase.InGame) {
			return;
		}

				var ot = ObjectTag.Find(_type, _name);
				if(ot != null) {
						var trasform = ot.gameObject.transform;
						// Destroy is deferred, so childCount stays stable while the loop removes
						// panels.
						for(int i = 0; i < trasform.childCount; ++i) {
								var child = trasform.GetChild(i);
								if(child.name == "twinkle_panel") {
										RemoveTwinklePanel(child.gameObject);
								}
						}
				}
		}

		public static void ExecuteContentsCommand(string cmd, bool enable)
		{
				// Only "*battle_tutorial" is handled; other commands are ignored.
				if(cmd == "*battle_tutorial") {
						ContentsConfig.battleTutorial = enable;
				}
		}

		// 대충 게임 플레이 돌아가는 자연에서 편한 기획자 친구들을 
		// 위한 `JsonUnit.x`, `JsonUnit.y` 만 적용할까 했지만 유닛 사망
		// (x, y 가 둘다 null)에서도 편하게 처리할 수 있도록 x 만 사용
		public static int GetBasecampUnitCount()
		{
				var count = 0;
				foreach(var unit in Mode.abs_me.units.Values) {
						// A unit is counted as in the base camp whenever its x has a value,
						// whatever its hp.
						if(null != unit.x) {
								count++;
						}
				}

		return count;
}

		//  @see GetBasecampUnitCount()
		public static int GetBasecampDeadUnitCount()
		{
				var count = 0;
				foreach(var unit in Mode.abs_me.units.Values) {
						// Counts units placed in the base camp, as in GetBasecampUnitCount, whose
						// hp is exactly zero.
						if((null != unit.x) && (0 == unit.hp)) {
								count++;
						}
				}

		return count;
}

		// Mission
		public static void ShowMissionArrow(bool inMissionDialog)
		{
				if(Mode.IsMine()) {
						foreach(var ja in Mode.abs_me.missions.Values) {
								JsonAchievementType jat = null;
								// Completed missions and missions without a type in the metadata
								// are skipped.
								if(!ja.is_completed && Mode.meta.achievementTypes.TryGetValue(ja.id, out jat)) {
										foreach(var viewArrow in jat.view_arrow) {
												if(viewArrow.StartsWith("*")) {
														ExecuteContentsCommand(viewArrow, true);
												} else {
														var isMissionButton = (viewArrow == "Button@mission");
														// Inside the mission dialog, the mission button
														// arrow is skipped and the mission's other arrows
														// still show; outside it, the mission button is
														// pushed and the rest of that mission's arrows are
														// dropped.
														if(isMissionButton && inMissionDialog == true) {
																continue;
														}

														TagUtil.PushTwinkle(viewArrow);

														if(isMissionButton && inMissionDialog != true) {
																break;
														}
												}
										}
								}
						}
				}
		}

		public static void HideMissionArrow(JsonAchievement _ja)
		{
				if(Mode.IsMine()) {
						JsonAchievementType jat = null;
						// Undoes ShowMissionArrow for one mission: "*" commands are switched off
						// and every other tag is removed, whether or not the mission is completed.
						if(Mode.meta.achievementTypes.TryGetValue(_ja.id, out jat)) {
								foreach(var viewArrow in jat.view_arrow) {
										if(viewArrow.StartsWith("*")) {
												ExecuteContentsCommand(viewArrow, false);
										} else {
												TagUtil.RemoveAction(viewArrow);
										}
								}
						}
				}
		}

		public static bool IsUS()
		{
				return IsUS(string.Empty);
		}

		public static bool IsUS(string langDesc)
		{
				// The player's force nationality decides whenever a force exists; the language
				// text is only a fallback.
				if(Mode.abs_me.force != null) {
						return Mode.abs_me.force.nationality == "us";
				}

				// The marker must appear after the first character: "en_us_x" gives true, while
				// text starting with "_us_" gives false.
				if(!string.IsNullOrEmpty(langDesc) && langDesc.IndexOf("_us_") > 0) {
						return true;
				}

				return false;
		}

		// tutorial
		public static string GetFirstTutorialMissionID()
		{
				// Every player not judged US by IsUS, including one with no force and no matching
				// language text, gets the German tutorial.
				if(IsUS()) {
						return "tutorial-combat";
				} else {
						return "ger-tutorial-combat";
				}
		}

		public static string GetNPCGirlName()
		{
				string npcType = Mode.GetNPCType(IsUS());
				JsonAideType aideType = NPCAdjutant.GetNPCInfo(npcType);
				if(aideType != null) {
						return aideType.name;
				}

				return string.Empty;
		}

		public static string GetGeneralName(bool isUS)
		{
				var name = isUS ? "patton" : "rommel";
				// The nickname comes from NPCConfig under "patton" for US and "rommel" otherwise.
				var npc = NPCConfig.Instance[name];
				return npc.nickname;
		}

		public static string GetNPCSpriteName(bool isUS)
		{
				return isUS ? "npc_us_a" : "npc_ger_a";
		}

		public static string GetGeneralSpriteName(bool isUS)
		{
				return isUS ? "img_event_npc" : "img_event_npc_germany";
		}

		public static bool IsBuildingSprite(string spriteName)
		{
				// Names containing "-signalman", "dora" and "bullet_base1" count as building
				// sprites without any atlas lookup.
				if(spriteName.Contains("-signalman")) {
						return true;
				}

				if(spriteName.StartsWith("us-")) {
						var sprites = WarcloudApp.Main.Script.atlasUS[0];
						if(sprites != null) {
								// GetSpriteIdByName returns 0 for a missing name, which is also
								// the first sprite's id, so the first sprite is matched by name
								// before the id test.
								var firstSpriteName = sprites.spriteDefinitions[0].name;
								if(spriteName == firstSpriteName) {
										return true;
								} else {
										int id = sprites.GetSpriteIdByName(spriteName);
										if(id != 0) { // 0 means null
												return true;
										}
								}
						} else {
								if(DebugHelper.enableLog) {
										Debug.LogWarning("Unknown us sprite: " + spriteName);
								}
						}
				} else if(spriteName.StartsWith("ger-")) {
						var sprites = WarcloudApp.Main.Script.atlasGER[0];
						if(sprites != null) {
								var firstSpriteName = sprites.spriteDefinitions[0].name;
								if(spriteName == firstSpriteName) {
										return true;
								} else {
										int id = sprites.GetSpriteIdByName(spriteName);
										if(id != 0) { // 0 means null
												return true;
										}
								}			
						} else {
								if(DebugHelper.enableLog) {
										Debug.LogWarning("Unknown ger sprite: " + spriteName);
								}	
						}
				} else {

					if (spriteName == "dora" ||
						spriteName == "bullet_base1"	)
						return true;

						// Names with neither prefix are looked up in the common building atlas; a
						// missing atlas returns false without a warning.
						var sprites = WarcloudApp.Main.Script.atlasBuildingCommon;


						if(sprites != null) {
								var firstSpriteName = sprites.spriteDefinitions[0].name;
								if(spriteName == firstSpriteName) {
										return true;
								} else {
										int id = sprites.GetSpriteIdByName(spriteName);
										if(id != 0) { // 0 means null
												return true;
										}
								}
						}
				}

				return false;
		}

public static void SetBuildingSprite(tk2dSprite spr, string spriteName)
{
// Shorthand for the three-argument overload with an empty third argument.
SetBuildingSprite(spr, spriteName, string.Empty);
}
}
