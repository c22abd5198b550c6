/*
 * Builds one 5×5 grid of tiles for a WarcloudBattlefield and runs every per-tile operation on it.
 * The constructor creates a FieldUnit and a lattice GameObject for each cell, indexed [column,
 * row]. Later methods loop over that grid to place or clear units, change sprites and colliders,
 * and report unit placements. The loops dereference every cell with no null check, so they rely on
 * the constructor having filled the whole grid. Deployment checks combine each tile's own
 * unitObject with queries to owner_.fieldMgr. UpdateLattice first calls CheckLatticeDeploy to
 * reset every collider and sprite, and only then marks the anchors that are valid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BattleFieldArea
{
	/// <summary>
	/// Grid size in columns (XMAX) and rows (YMAX); every loop and every bounds check in this class
	/// uses these two values.
	/// </summary>
	public const int XMAX = 5;
	public const int YMAX = 5;

	/// <summary>
	/// Tile size in world units; positions are multiples of it, and each tile's BoxCollider is 12
	/// smaller on each side (204×204).
	/// </summary>
	public const int tileWidth = 216;
	public const int tileHeight = 216;

	public const string layerName = "ground";

	/// <summary>
	/// Sign of direction_ multiplies every x offset: positive lays columns out toward +x from
	/// xbase_, otherwise toward -x.
	/// </summary>
	private int direction_;
	private float xbase_;
	private WarcloudBattlefield owner_;
	private FieldUnit[,] FieldUnits_;

	public BattleFieldArea(
		WarcloudBattlefield _owner,
		int _area,
		int _direction,
		float _xbase,
		bool _neighbor,
		JsonCombatType jct)
	{
		owner_ = _owner;
		direction_ = _direction;
		xbase_ = _xbase;

		FieldUnits_ = new FieldUnit[XMAX, YMAX];
		// j is the column and i the row; x and y are 1-based, so even the first tile sits one full
		// tile away from xbase_ instead of on it.
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				int x = j + 1;
				int y = i + 1;
				FieldUnit fu = new FieldUnit();
				fu.area_ = this;
				fu.latticeObject = (GameObject)UnityEngine.Object.Instantiate(owner_.prefabBorder_);
				fu.latticeSprite = fu.latticeObject.GetComponent<tk2dSlicedSprite>();
				BoxCollider bc = fu.latticeObject.GetComponent<BoxCollider>();
				if (bc != null) {
					bc.size = new Vector3(tileWidth - 12, tileHeight - 12, 1);
				}
				// Name is "area:column,row:globalColumn,row"; e.g. area 2, j=1 gives global column
				// 6 when direction is positive, and the mirrored 5+5-1-1=8 otherwise.
				fu.latticeObject.name = _area + ":" + j + "," + i;
				if (0 < _direction) {
					fu.latticeObject.name += ":" + (XMAX * (_area -1) + j) + "," + i;
				} else {
					fu.latticeObject.name += ":" + (XMAX * (_area -1) + XMAX -1 - j) + "," + i;
				}
				fu.latticeObject.layer = LayerMask.NameToLayer(layerName);
				// E.g. xbase_ 0 and direction 1, j=0 gives x=216; with direction -1, j=4 gives
				// x=-1080; row i=0 gives y=216-128=88.
				fu.latticeObject.transform.position = new Vector3(
					xbase_ + direction_ * x * tileWidth,
					y * tileHeight - 128,
					0);
				fu.x = j;
				fu.y = i;
				fu.owner_ = _owner;
				FieldUnits_[j, i] = fu;

				// Snow terrain tints tiles grey; any other terrain, or a null jct, leaves them
				// white.
				if (jct != null) {
					if (jct.terrain == "snow") {
						fu.latticeSprite.color = new Color(0.42f, 0.42f, 0.42f);
					} else {
						fu.latticeSprite.color = Color.white;
					}
				} else {
					fu.latticeSprite.color = Color.white;
				}
			}
		}
	}

	//---------------------------------------
	// メンバアクセス	
	public FieldUnit[,] FieldUnits
	{
		get { return FieldUnits_; }
	}

	public int direction
	{
		get { return direction_; }
	}



	//--------------------------------------
	// エリア背景画像表示
	public void CreateEnvironmentVisual(string terrain)
	{ 
		string folder = "Prefabs/BattleBackground/";
		string nameTop = string.Empty;
		string nameBottom = string.Empty;
		// Random.Range with int bounds excludes the upper bound, so picneko/omaha bottoms pick 01
		// or 02 and the default case picks 01–03. Snow and the picneko/omaha tops choose by
		// direction instead of at random.
		switch(terrain) {
		case "picneko": 
		{
			nameTop = (direction >= 0) ? "top_picneko_02" : "top_picneko_01";	
			int idx = UnityEngine.Random.Range(1, 3);
			nameBottom = "bottom_picneko_"+string.Format("{0:d2}", idx);
		}
			break;
		case "omaha": 
		{
			nameTop = (direction >= 0) ? "top_omaha_02" : "top_omaha_01";	
			int idx = UnityEngine.Random.Range(1, 3);
			nameBottom = "bottom_omaha_"+string.Format("{0:d2}", idx);
		}
			break;
		case "snow":
		{
			nameTop = (direction >= 0) ? "top_snow_02" : "top_snow_01";	
			nameBottom = (direction >= 0) ? "bottom_snow_02" : "bottom_snow_01";						
		}
			break;
		default: 
		{
			string cat = (terrain == "city") ? "top_city_" : "top_";
			int idx = UnityEngine.Random.Range(1, 4);
			nameTop = cat + string.Format("{0:d2}", idx);
			int idx2 = UnityEngine.Random.Range(1, 4);
			nameBottom = "bottom_" + string.Format("{0:d2}", idx2);
		}
			break;
		}

		// Prefabs come from the "anim" bundle and are parented to the parent of MyBorders; a name
		// that fails to load is skipped silently.
		var bundle = _Main.GetAsset("anim");

		Transform parent = owner_.MyBorders.transform.parent.transform;

		GameObject prefab = bundle.Load(nameTop) as GameObject;
		if(prefab != null) {
			GameObject obj = (GameObject)GameObject.Instantiate(prefab);
			obj.transform.parent = parent;
			float x = xbase_ + direction_ * (direction_ != 1 ? XMAX : 1) * tileWidth;
			float y = tileHeight * YMAX + WarcloudApp.TileHeight * 0.5f;
			Vector3 pos = new Vector3(x, y, 0.0f);
			obj.transform.localPosition = pos;
		}


		prefab = bundle.Load(nameBottom) as GameObject;
		if(prefab != null) {
			GameObject obj = (GameObject)GameObject.Instantiate(prefab);
			obj.transform.parent = parent;
			float x = xbase_ + direction_ * (direction_ != 1 ? XMAX : 1) * tileWidth;
			float y = -tileHeight + WarcloudApp.TileHeight * 0.5f;
			Vector3 pos = new Vector3(x, y, 0.0f);
			obj.transform.localPosition = pos;
		}

	}

	//--------------------------------------
	// 自分自身が持つゲームオブジェクトの親を
	// 付け替える
	public void ResetParent(GameObject _parent)
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnits_[j, i].latticeObject.transform.parent = _parent.transform;
			}
		}
	}

	//--------------------------------------
	// 自分自身が持つ格子のカテゴリを
	// 付け替える
	public void ResetCategory(string _category)
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnits_[j, i].category = _category;
			}
		}
	}


	//--------------------------------------
	// 自分自身が持つ格子のマテリアル画像を
	// 付け替える
	public void ResetMaterial(int _material)
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnits_[j, i].latticeSprite.spriteId = _material;
			}
		}
	}


	//--------------------------------------
	// ユニットが配置されている領域に対して、
	// その場所にいるユニットを取得する
	public FieldUnit At(int _x, int _y)
	{
		// Out-of-range coordinates yield null instead of throwing, which AddUnit relies on.
		if (0 > _x || XMAX <= _x ||
		    0 > _y || YMAX <= _y) {
			return null;
		}
		return FieldUnits_[_x, _y];
	}


	//--------------------------------------
	// ユニットの生成
	public FieldUnit AddUnit(
		BattleUnit _bunit,
		int _x,
		int _y,
		bool _rightside,
		bool _showhp)
	{
		// Returns null when the cell is outside the grid. The battle unit must be set before its
		// object is created and positioned; the object is then reparented to the enemy or own
		// group.
		FieldUnit fu = At(_x, _y);
		if (null == fu) {
			return fu;
		}
		fu.SetBattleUnit(_bunit);
		fu.AddUnitObject(_rightside, null);
		fu.UpdateUnitObjectPosition();


		if (fu.isEnemy) {
			fu.unitObject.transform.parent = owner_.EnemyGroup.transform;		
		} else {
			fu.unitObject.transform.parent = owner_.MyGroup.transform;		
		}
		return fu;
	}

	public void ClearFields()
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				// Each object is destroyed first and its reference in the FieldUnit is then
				// cleared; empty cells are left as they are.
				if (null != fu.mUnitObject) {
					UnityEngine.Object.Destroy(fu.mUnitObject);
					fu.RemoveBattleUnit();
				}
				if (null != fu.mObstacleObject) {
					UnityEngine.Object.Destroy(fu.mObstacleObject);
					fu.RemoveObstacleUnit();
				}
			}
		}
	}

	public void ClearJSONObstacles()
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				// Only the obstacle data reference is dropped; any obstacle GameObject is left in
				// the scene.
				fu.obstacle_ = null;
			}
		}
	}

	//--------------------------------------
	// ユニットの一括生成
	public void LoadField(List<BattleUnit> _units, string _category, bool _toright)
	{
		foreach(var unit in _units) {
			if (DebugHelper.enableLog)
				Debug.Log("============= Unit : " + unit.jlink_.id_ + " : " + unit.jcvalue_.hp);
			// Indexes the grid directly with the unit's stored coordinates, with no bounds check,
			// so a value outside 0–4 throws. Units with hp 0 or below still get an object, which
			// the owner then hides.
			FieldUnit fu = FieldUnits_[unit.jcvalue_.x, unit.jcvalue_.y];
			fu.category = _category;
			fu.SetBattleUnit(unit);
			fu.AddUnitObject(_toright, null);
			if (0 >= unit.jcvalue_.hp) {
				owner_.HideFieldUnit(fu);
			}
		}
	}






	//-------------------------------------------------
	// ユーザの保有ユニットの情報文字列解析

	public List<string> GetStrings()
	{
		// Produces a flat list of triples (unit id, column, row) for occupied "cat-myunit" tiles,
		// in column-major order; the list is empty when no tile matches.
		List<string> strings = new List<string>();
		// リストに保存
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				if (fu.bunit != null && "cat-myunit" == fu.category) {
					strings.Add(fu.bunit.jlink_.id_.ToString());
					strings.Add("" + j);
					strings.Add("" + i);
				}
			}
		}
		return strings;
	}




	//-------------------------------------------------
	// 格子の色を変えて、配置ユニット可能な場所を示す
	//
	public void CheckLatticeDeploy()
	{
		var fieldUnits = FieldUnits_;
		if (null == fieldUnits) {
			return;
		}
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = fieldUnits[j, i];
				if (null == fu) {
					continue;
				}
				if (null == fu.latticeObject) {
					continue;
				}

				// A tile's collider is turned off when it has no unit object and fieldMgr reports
				// it empty, and turned on otherwise. Every tile's sprite becomes materialTileB_.
				bool flag = false;
				if (null == fu.unitObject &&
				    owner_.fieldMgr.IsEmpty(this, j, i)) {
					flag = true;
				}
				if (flag) {
					fu.latticeObject.collider.enabled = false;
				} else {
					fu.latticeObject.collider.enabled = true;
				}
				fu.latticeSprite.spriteId = owner_.materialTileB_;
			}
		}
	}

	public void SetAllCollider(bool enable)
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				fu.latticeObject.collider.enabled = enable;
			}
		}
	}

	//-------------------------------------------------
	// 格子の色を白色で塗りつぶす
	//
	public void FillBlank()
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				fu.latticeSprite.spriteId = owner_.materialBlank_;
			}
		}
	}

	//-------------------------------------------------
	// 空黒タイルの色を白色で塗りつぶす
	//
	public void FillBlank_OnlyEmpty()
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				if (fu.bunit == null && fu.obstacle_ == null) {
					fu.latticeSprite.spriteId = owner_.materialBlank_;
				}
			}
		}
	}

	//-------------------------------------------------
	// コライダーの取得
	//
	public bool[,] GetAllCollider()
	{
		// Paired with SetAllCollider(bool[,]) to take a snapshot of the colliders and restore it
		// later; the array passed back must be at least 5×5.
		bool[,] collider = new bool[XMAX, YMAX];
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				collider[j, i] = fu.latticeObject.collider.enabled;
			}
		}
		return collider;
	}

	//-------------------------------------------------
	// コライダーの設定
	//
	public void SetAllCollider(bool[,] collider)
	{
		for (int j = 0; j < XMAX; ++j) {
			for (int i = 0; i < YMAX; ++i) {
				FieldUnit fu = FieldUnits_[j, i];
				fu.latticeObject.collider.enabled = collider[j, i];
			}
		}
	}



	public void ShowAttackRange(FieldUnit fu)
	{
		//二重ループの可能性があるので、basisFUで再処理する
		FieldUnit basisFu = fu.basisFU;
		if(basisFu.bunit != null){
			int xs = (int)basisFu.bunit.Type.size_.x;
			int ys = (int)basisFu.bunit.Type.size_.y;
			int[,] pattern = basisFu.bunit.Type.jvalue_.hit_pattern;
			bool includeself = ((basisFu.bunit.Type.jvalue_.damage_type == "none") ? true : false);
			bool isEnableDamageType = (basisFu.bunit.Type.jvalue_.damage_type.IndexOf("howitzer") < 0 && basisFu.bunit.Type.jvalue_.damage_type != "sniper rifle") ? true : false;
			owner_.fieldMgr.ShowAttackRange(this, basisFu.x, basisFu.y, xs, ys, pattern, includeself, isEnableDamageType);
		}
	}
	
	public void ShowHitPos(FieldUnit fu)
	{
		//追撃を可能にするのなら、インデックスにcombo_countを反映させる
		int index = 1;
		//二重ループの可能性があるので、areaで再処理する
		owner_.fieldMgr.ShowHitPos(fu.area_, fu.x, fu.y, index);
	}







	public void UpdateLatticeForDeploy(BattleUnit _bu)
	{
		if (null == _bu) {
			if (DebugHelper.enableLog) {
				Debug.LogWarning("UpdateLatticeForDeploy - " + "BattleUnit is null");
			}
			return;
		}
		// lattices[0] is the unit's anchor tile; the attack range is shown only when that tile
		// lies in this area.
		var fu = _bu.lattices[0];
		int xs = (int)_bu.Type.size_.x;
		int ys = (int)_bu.Type.size_.y;
		UpdateLattice(
			xs,
			ys,
			_bu,
			null);
		if (fu.area_ == this) {
			ShowAttackRange(fu);
		}
	}

	public void UpdateLattice(
		int _xsize,
		int _ysize,
		BattleUnit owner = null,
		JsonCombatObstacle ownerObstacle = null)
	{
		// The reset must run first: the scan below only touches anchors that pass or are flagged,
		// so all other tiles keep the state CheckLatticeDeploy gave them.
		CheckLatticeDeploy();
		
		var fieldUnits = FieldUnits_;
		int xs = _xsize;
		int ys = _ysize;
		int xd = 1;
		int xb = 0;
		int xe = XMAX;
		
		for (int y = 0; y < YMAX; ++y) {
			// For each anchor, checks the xs×ys footprint. Out of bounds sets canDeploy false and
			// flag true; an occupied tile refuses unless owner/ownerObstacle is given and
			// CanDeployWith allows it; a tile that is occupied but is not the anchor also sets
			// flag. After an occupied tile, checking moves on to the next column while canDeploy
			// stays true.
			for (int x = xb; x != xe; x += xd) {
				bool flag = false;
				bool canDeploy = true;
				for (int xi = 0; canDeploy && xi < xs; ++xi) {
					for (int yi = 0; yi < ys; ++yi) {
						int px = x + xi * xd;
						int py = y + yi;
						if (0 > px || 0 > py || XMAX-1 < px || YMAX-1 < py) {
							canDeploy = false;
							flag = true;
							break;
						}
						FieldUnit fu = fieldUnits[px, py];
						if (null != fu.unitObject) {
							if (null == owner && null == ownerObstacle) {
								canDeploy = false;
							} else {
								canDeploy = fu.CanDeployWith(owner, ownerObstacle);
							}
							if (0 != xi || 0 != yi) {
								flag = true;
							}
							break;
						}

						if (!owner_.fieldMgr.CanDeploy(this, px, py, 1, 1)) {
							canDeploy = false;
							break;
						}
					}
				}

				// E.g. a 2×1 unit at column 4 reaches px=5, so the tile is flagged: it gets
				// materialTileN_ but its collider stays disabled.
				if (canDeploy || flag) {
					FieldUnit fu = fieldUnits[x, y];
					owner_.UpdateLattice_CheckMultyLattice(
						fu,
						owner_.materialTileN_);
					fu.latticeObject.collider.enabled = canDeploy;
				}
			}
		}
	}

	public bool CanPlaceObject(int width, int depth, List<FieldUnit> positions)
	{
		//初期化
		bool[,] check = new bool[XMAX, YMAX];
		for(int i=0;i<XMAX;i++) {
			for(int j=0;j<YMAX;j++) {
				check[i,j] = false;
			}
		}
		//地面に埋まってないユニットがいるインデックスはtrue
		for(int i=0;i<XMAX;i++) {
			for(int j=0;j<YMAX;j++) {
				FieldUnit fu = FieldUnits[i,j];
				if(fu.isEmpty == false && fu.IsAlive()) {
					FieldUnit basisFu = fu.basisFU;
					for(int sizeX=0;sizeX<basisFu.size.x;sizeX++) {
						for(int sizeY=0;sizeY<basisFu.size.y;sizeY++) {
							if(basisFu.x+sizeX < XMAX && basisFu.y+sizeY < YMAX) {
								check[basisFu.x + sizeX, basisFu.y + sizeY] = true;
							}
						}
					}
				}
			}
		}
		//対象が置けるか検索
		for(int x=0;x<XMAX;x++) {
			for(int y=0;y<YMAX;y++) {
				bool flag = true;
				for(int k=x;k<x+width;k++) {
					if(k >= XMAX || flag == false) {
						flag = false;
						break;
					}
					for(int l=y;l<y+depth;l++) {
						if(l >= YMAX || flag == false || check[k,l]) {
							flag = false;
							break;
						}
					}
				}
				if(flag) {
					//置ける
					if(positions == null) return true;
					positions.Add(FieldUnits[x, y]);
				}
			}
		}
		return positions != null ? positions.Count > 0 : false;
	}

	public bool IsExistAliveUnit(int jsonUnitid) {
		for(int i=0;i<XMAX;i++) {
			for(int j=0;j<YMAX;j++) {
				FieldUnit fu = FieldUnits[i,j];
				// Skips empty cells, cells with no battle unit, and dead units; a match on either
				// the combat value's original field or the unit's json id counts.
				if(fu.isEmpty) continue;
				if(fu.bunit == null) continue;
				if(fu.bunit.IsAlive() == false) continue;
				Unit unit = fu.bunit.GetUnit();
				if(fu.bunit.jcvalue_ != null && fu.bunit.jcvalue_.original == jsonUnitid) return true;
				if(unit.jvalue_ != null && unit.jvalue_.id == jsonUnitid) return true;
			}
		}
		return false;
	}
}
