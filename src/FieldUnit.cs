/*
 * Represents one battlefield grid cell: the battle unit and obstacle placed on it, its lattice
 * object, its status panel and the game objects shown for it. Callers attach a unit with
 * SetBattleUnit or AddUnitObject, then drive visuals through UpdateUnitObjectPosition, UpdateHP,
 * UpdateFury and the ShowCommand overloads, which all read the shared unit, obstacle and object
 * fields. Placement rules come from the CanDeployWith overloads, which compare unit and obstacle
 * categories in Mode.meta, and CanSelect tests another cell against the unit's target filter
 * strings. A unit spanning several cells shares one BattleUnit whose lattices list those cells,
 * and Hide or HideObstacle drop the data references so later queries treat the cell as emptier.
 */
using System;

using UnityEngine;

public class FieldUnit
{

	public string category;
	public int x;
	public int y;
    public GameObject mUnitObject;
	public GameObject mObstacleObject;
	public GameObject latticeObject;
	public tk2dSlicedSprite latticeSprite;
	public _BattleUnitStatusPanel statusUI;
	/// <summary>
	/// Last known HP, recorded whenever a unit with data is attached and read back through hp_prev.
	/// </summary>
	int mHp_prev;
	public WarcloudBattlefield owner_;
	public BattleFieldArea area_;
	BattleUnit bunit_;
	public JsonCombatObstacle obstacle_;
		
	/// <summary>
	/// Only consulted by isEditable when no editor mode flag is set.
	/// </summary>
	bool mEditable;
	
	/// <summary>
	/// The getter goes through anyObject, so it yields the obstacle object when no unit object is
	/// set, while the setter writes only the unit object field.
	/// </summary>
	public GameObject    unitObject	{ get { return anyObject;} set { mUnitObject=value;}} // 空白マスはnull
	
	// ユニットが乗っていればユニットのオブジェクトを返す
	// 乗っていなければ、バンカーのオブジェクトを返す
	// 空白マスはnull
	public GameObject    bunkerOrUnitObject	{ get { return (( mUnitObject != null) ? mUnitObject : mObstacleObject); } }
	/// <summary>
	/// True only while a living obstacle (hp above 0) and a unit share the cell; a destroyed bunker
	/// stops counting even though the unit remains.
	/// </summary>
	public bool			 isInBunker			{get{return obstacle_ != null && obstacle_.hp > 0 && bunit_ != null;} }
	public GameObject    obstacleObject		{ get { return mObstacleObject;} set { mObstacleObject=value;}} // 空白マスはnull
	public GameObject    anyObject			{ get { return (( mUnitObject != null ) ? mUnitObject : mObstacleObject); } } // 任意の場所に表示されているオブジェクト

	public void ClearCommand()
	{
	}
	
	public void ShowCommand(string _txt)
	{
		ShowCommand(_txt, Util.Yellow);
	}
	
	public void ShowCommand(string _txt, Color _color)
	{
		ShowCommand(_txt, _color, _BattleText.Style.Normal);
	}
		
	/// <summary>
	/// Nothing is shown when the cell has no displayed object. The allocated text is attached to
	/// the displayed object, and the already active texts under the status panel are lifted
	/// together so that the newest one has room below them.
	/// </summary>
	public void ShowCommand(string _txt, Color _color, _BattleText.Style style)
	{
		if (mUnitObject == null && mObstacleObject == null) {
			return;
		}
		
		GameObject resultUI = _BattleText.AllocBattleText();		
		AttachUI resultUI_attach = resultUI.GetComponent<AttachUI>() ;
        if (resultUI_attach == null) {
			resultUI_attach = resultUI.AddComponent<AttachUI>() ;
        }
		resultUI_attach.Owner = anyObject;
		// Offset depends on side: 10 to the right for the left area, 20 to the left otherwise, and
		// 250 up in both cases.
		resultUI_attach.adjustPos = new Vector3((isLeftArea ? 10 : -20), 250, 0) ;
		
		if(statusUI != null)
		{
			// Picks the first active text whose label sits less than 60 above its original y and
			// takes the shortfall. For example, original y 0 and current y 20 give adjustHeight
			// 40, and then every active text is pushed up by 40.
			var adjustHeight = 0f;
			var thresholdHeight = 60f;
			var autoPushs = statusUI.GetComponentsInChildren<_BattleText>();
			if (autoPushs != null) {
				// アクティビー状態でなければ判定しない
				foreach(var autoPush in autoPushs) {
					if(autoPush.gameObject.activeInHierarchy) {
						var labelPos = autoPush.label.transform.localPosition;
						if(labelPos.y < autoPush.orgLabelPos.y + thresholdHeight) {
							adjustHeight = autoPush.orgLabelPos.y + thresholdHeight - labelPos.y;
							break;
						}
					}
				}
				if(0 < adjustHeight) {
					foreach(var autoPush in autoPushs) {
						if(autoPush.gameObject.activeInHierarchy) {
							autoPush.PushUp(adjustHeight);
						}
					}
				}
			}
		}
		
		resultUI.transform.localScale = Vector3.one ;
		resultUI.transform.localRotation = Quaternion.Euler(Vector3.zero);
		resultUI.transform.localPosition = Vector3.zero ;

		_BattleText bt = resultUI.GetComponent<_BattleText>();
        if (bt != null)
        {
        	bt.ShowCommand(_txt, _color, style);
		}
	}
	
	/// <summary>
	/// Clones the battle mark prefab, sets its sprite by name and parents it to the displayed
	/// object, keeping the prefab's local offset. If the clone has no tk2dSprite, it is returned
	/// unparented and with no sprite set.
	/// </summary>
	public GameObject ShowBattleMark(string spriteName)
	{
		GameObject prefab = WarcloudApp.BF.GA.BattleMarkPrefab;
		GameObject go = (GameObject)GameObject.Instantiate(prefab);
		tk2dSprite sp = go.GetComponent<tk2dSprite>();
		if (sp != null) {
			sp.spriteId = sp.GetSpriteIdByName(spriteName);
			go.transform.parent = anyObject.transform;
			go.transform.localPosition = prefab.transform.localPosition;
		}
		return go;
	}
	
	public void ShowUnitName()
	{
		if ( statusUI !=null && statusUI.UnitNameLabel != null) {
			UIHelper.SetActive(statusUI.UnitNameLabel.gameObject, true);
		}
	}
		
	// leftから右に攻撃
	public bool isLeftArea { get { return (area_.direction < 0); } }	

    public bool isEnemy { get { return "enemy" == category; } }

	/// <summary>
	/// Falls back to the unit's current hp only when the stored value is 0 or less, no obstacle
	/// remains and unit data exists; otherwise returns the stored value.
	/// </summary>
	public int hp_prev {
		get {
			// bunkerが先に死亡した場合、旧hpは不定値になる。その場合は最新値を返す
			if(mHp_prev <= 0 && obstacle_ == null && bunit != null && bunit.jcvalue_ != null)
				return bunit.jcvalue_.hp;
			
			return mHp_prev;
		}
		set {mHp_prev = value;}
	}
	
    public BattleUnit bunit { get { return bunit_; } }

    /// <summary>
    /// Also records the unit's current hp as hp_prev. Passing null clears the unit but leaves
    /// hp_prev unchanged.
    /// </summary>
    public void SetBattleUnit(BattleUnit _bunit)
    {
    	bunit_ = _bunit;
    	if (_bunit!=null && _bunit.jcvalue_ != null) {
    		hp_prev = _bunit.jcvalue_.hp;
    	}
    }
    
    /// <summary>
    /// Drops the unit data and the unit object reference; the GameObject itself is not destroyed
    /// here.
    /// </summary>
    public void RemoveBattleUnit()
    {
    	SetBattleUnit(null);
    	mUnitObject = null;
    }
    
    public void RemoveObstacleUnit()
    {
    	mObstacleObject = null;
    }
    
 	/// <summary>
 	/// Places the unit object at the lattice's world position with z set to 0, then shifts it for
 	/// units larger than one cell. For example, size 2x1 in the left area moves x by -1*216*0.5*1 =
 	/// -108 (+108 in the right area), and size y 2 raises y by 54.
 	/// </summary>
 	public void UpdateUnitObjectPosition()
 	{
 		Vector3 p =	latticeObject.transform.position;
 		Vector3 worldpos = new Vector3(p.x, p.y, 0);
 		if (bunit_ != null) {
 			Vector3 size = bunit_.Type.size_;
 			worldpos.x += ((isLeftArea ? -1 : 1) * 216 * 0.5f * (size.x - 1));	
 			worldpos.y += 54 * (size.y - 1);
 		}
   		
		if (mUnitObject != null) {
			mUnitObject.transform.position = worldpos;
		}
 	}
 	
 	/// <summary>
 	/// For every BattleUnitControl under the unit object, including inactive ones, switches on the
 	/// visual for each buff category the unit carries. Buffs that are not listed are not switched
 	/// off here.
 	/// </summary>
 	public void UpdateBuffVisual()
 	{
 		if (bunit != null && bunit.jcvalue_ != null && bunit.jcvalue_.buffs != null && unitObject != null) {
 			BattleUnitControl[] bcon = unitObject.GetComponentsInChildren<BattleUnitControl>(true);
 			foreach (var con in bcon) {
 				if (con != null) {
 					foreach (var b in bunit.jcvalue_.buffs) {
	 					con.ShowBuff(b.category, true);
 					}
 				}
 			}
 		}
 	}
 	
 	
 	/// <summary>
 	/// Reads entries shaped like "color(name)" and "size(WxH)" and ignores any others. For example,
 	/// "size(2x1.5)" yields the text "2x1.5", split into 2 and 1.5, giving a body scale of (537*2,
 	/// 537*1.5, 1), with x negated outside the left area to mirror the sprite.
 	/// </summary>
 	public void UpdateUnitVisual(string[] extraVisual)
 	{
 		if (extraVisual != null && unitObject != null) {
 			BattleUnitControl[] bcon = unitObject.GetComponentsInChildren<BattleUnitControl>(true);
 			foreach (var con in bcon) {
 				if (con != null) {
 					foreach (var css in extraVisual) {
 						if (css.StartsWith("color(")) {
 							int i = css.IndexOf(")");
 							var s = css.Substring(6, i - 6);
 							var c = ColorHelper.GetUnitColor(s);
 							con.body.color = c;
						} else if (css.StartsWith("size(")) {
 							int i = css.IndexOf(")");
 							var s = css.Substring(5, i - 5);
 							var ss = s.Split('x');
 							float x = float.Parse(ss[0]);
 							float y = float.Parse(ss[1]);
 							var scale = new Vector3((isLeftArea ? 1 : -1) * 537, 537, 1);
 							scale.x *= x;
 							scale.y *= y;
 							con.body.scale = scale;
 						}
 					}
 				}
 			}
 		}
 	}
 	
    /// <summary>
    /// A bunker that holds a unit is not an obstacle by this test; only an obstacle without a unit
    /// is.
    /// </summary>
    public bool isObstacle { get { return bunit_ == null && obstacle_ != null; } }
    
    // 守りをたてる
	public bool isDeployForEnemy
	{
		// True only when an obstacle is present and its type's category is "mine".
		get {
			if (obstacle_ != null) {
				JsonCombatObstacleType cot = Mode.meta.combatObstacleTypes[obstacle_.obstacle_type];
				if (cot.category == "mine") {
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A unit can sit in a bunker when its type category is "infantry".
	/// </summary>
	public static bool IsBunkerUnit(BattleUnit bu)
	{
		return bu != null && bu.Type.category_ == "infantry";
	}
	
	/// <summary>
	/// Unit types missing from Mode.meta count as not infantry.
	/// </summary>
	public bool IsBunkerUnit(JsonUnit ju)
	{
		if (ju == null) return false;
		JsonUnitType jut;
		if (Mode.meta.unitTypes.TryGetValue(ju.unit_type, out jut) && jut.category == "infantry") {
			return true;
		}
		return false;
		
	}
	
	/// <summary>
	/// Passes in two shapes. In the first, this cell holds an infantry unit in a column below 5
	/// with no obstacle, and the incoming obstacle is a bunker. In the second, this cell holds a
	/// bunker below column 5 and the incoming unit is infantry with no obstacle. The battle editor
	/// lifts the column limit. Example: infantry at x 4 with a bunker incoming passes; the same at
	/// x 5 fails outside the editor.
	/// </summary>
	public bool CanDeployWith(BattleUnit other, JsonCombatObstacle otherObstacle)
	{
		// v103 バンカーを２マス目まで置けるように変更
		var a1 = (IsBunkerUnit(bunit_) && (x < 5 || DebugConfig.isBattleEditor)); //x<=4まで置けた
		var a2 = IsBunkerUnit(other);				  //x>=5以降は置けない
		
		var b1 = (obstacle_ != null && (obstacle_.x < 5 || DebugConfig.isBattleEditor)  && Mode.meta.combatObstacleTypes[obstacle_.obstacle_type].category == "bunker");
		var b2 = (otherObstacle != null && Mode.meta.combatObstacleTypes[otherObstacle.obstacle_type].category == "bunker"); 
		
		var c1 = (obstacle_ == null);
		var c2 = (otherObstacle == null);

		if ( (a1 && b2 && c1) || (a2 && b1 && c2) ) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks only that the current unit is infantry and the named obstacle type is a bunker; no
	/// column limit applies here.
	/// </summary>
	public bool CanDeployWith(string obstacle_type)
	{
		var a1 = IsBunkerUnit(bunit_);
		var b1 = (Mode.meta.combatObstacleTypes[obstacle_type].category == "bunker");

		if (a1) {
			if (b1) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// With b2 fixed false, only the second shape can pass: this cell holds a bunker below column 5
	/// (or the editor is active) and ju is infantry.
	/// </summary>
	public bool CanDeployWith(JsonDefenseUnit jdu, JsonUnit ju)
	{
		// v103 バンカーを２マス目まで置けるように変更
		var a1 = (IsBunkerUnit(bunit_) && (x < 5 || DebugConfig.isBattleEditor)); //x<=4まで置けた
		var a2 = IsBunkerUnit(ju);				  //x>=5以降は置けない
		
		var b1 = (obstacle_ != null && (obstacle_.x < 5 || DebugConfig.isBattleEditor) && Mode.meta.combatObstacleTypes[obstacle_.obstacle_type].category == "bunker");
		var b2 = false; 
		
		var c1 = (obstacle_ == null);
		var c2 = true;

		if ( (a1 && b2 && c1) || (a2 && b1 && c2) ) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only ground obstacles lack a gauge; units, empty cells and other obstacles report one.
	/// </summary>
	public bool hasHPGauge
	{
		get {
			if (obstacle_ != null) {
				JsonCombatObstacleType c = Mode.meta.combatObstacleTypes[obstacle_.obstacle_type];
				if (c.isGroundObstacle) {
					return false;
				}				
			}
			return true;
		}
	}

    /// <summary>
    /// Any editor flag forces true regardless of the stored value.
    /// </summary>
    public bool isEditable
    {
    	get
    	{
            if (DebugConfig.isBattleEditor || ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor) {
    			return true;
			} else {
    			return mEditable;
    		}
    	}
    	set {mEditable = value;}
    }

    public bool isEmpty { get { return bunit_ == null && obstacle_ == null; } }

    /// <summary>
    /// Parsed as (bunit_ != null &amp;&amp; bunit.IsInfantry()) || isObstacle, since &amp;&amp;
    /// binds tighter than ||.
    /// </summary>
    public bool IsInfantry()	{ return bunit_ != null && bunit.IsInfantry() || isObstacle; }	// isObstacleはすべて歩兵扱い
    public bool IsArtillery()	{ return bunit_ != null && bunit.IsArtillery(); }
    public bool IsArmor()		{ return bunit_ != null && bunit.IsArmor(); }
    public bool IsShortHp()		{ return bunit_ != null && bunit.IsShortHp(); }
    public bool has_buff(string buff)	{ return bunit_ != null && bunit.jcvalue_.has_buff(buff); }

    /// <summary>
    /// A unit's key takes priority over an obstacle's key; the empty string is returned when
    /// neither exists.
    /// </summary>
    public string key {
    	get {
    		if (bunit_ != null && bunit.jcvalue_ != null) {
    			return bunit.jcvalue_.key;
    		}
    		if (obstacle_ != null) {
    			return obstacle_.key;
    		}
    		return string.Empty;
    	}
    }
    	
    /// <summary>
    /// Needs a unit or an obstacle on the cell, since with neither the obstacle branch is
    /// dereferenced.
    /// </summary>
    public int jx	{get{return bunit_== null?  obstacle_.x : bunit.jcvalue_.x;}}
    public int jy	{get{return bunit_== null?  obstacle_.y : bunit.jcvalue_.y;}}
    public bool isNPC { get { return bunit_ != null && bunit_.jcvalue_.IsNpcUnit; } }
    
    /// <summary>
    /// Walls are obstacles whose type option text contains "wall", or units whose type has the
    /// "desant" sub-category.
    /// </summary>
    public bool isWall
    {
    	get
    	{
    		if (this.isObstacle) {
    			JsonCombatObstacleType cot;
    			if (Mode.meta.combatObstacleTypes.TryGetValue(obstacle_.obstacle_type, out cot)) {
    				if (cot.option.IndexOf("wall") >= 0) {
    					return true;
    				}
    			}
    		} else if (bunit_ != null) {
    			JsonUnitType jvalue = bunit_.Type.jvalue_;
    			if (jvalue.isSubCategory("desant")) {
    				return true;
    			}
    		}
    		return false;
    	}
    }

    /// <summary>
    /// For units, the first cell in lattices is returned; for obstacles, the battlefield resolves
    /// the obstacle's own stored coordinates; otherwise the cell itself.
    /// </summary>
    public FieldUnit basisFU	// 一番左の座標のマスを返す
    {
    	get {
    		if (bunit != null && bunit.lattices != null && bunit.lattices.Count > 0) {
   				return bunit.lattices[0];
   			}
			if (obstacle_ != null) {
				WarcloudBattlefield bf = WarcloudApp.BF.CoreScript;
				if (bf != null) {
					return bf.GetJsonField(jx, jy);
				}
			}
			return this;
    	}
    }
    
    /// <summary>
    /// Falls back to 1x1 for empty cells and unknown obstacle types.
    /// </summary>
    public Vector2 size
    {
    	get {
    		if (bunit_ != null) {
    			return bunit_.Type.size_;
    		} else {
    			JsonCombatObstacleType cot;
    			if (obstacle_ != null && Mode.meta.combatObstacleTypes.TryGetValue(obstacle_.obstacle_type, out cot)) {
    				return cot.GetSize();
    			}
    		}
    		return Vector2.one;
    	}
    }
    
    /// <summary>
    /// True for the cell itself or any cell listed in the unit's lattices.
    /// </summary>
    public bool Contains(FieldUnit fu)
    {
    	if(this == fu) {
    		return true;
    	}
    	if (bunit != null) {
    		return bunit.lattices.Contains(fu);
    	}
    	return false;
    }
    
    public string damage_type
    {
    	get {
    		if(bunit != null)
			    return bunit.Type.jvalue_.damage_type;
			return string.Empty;
    	}
    }
    
    public int[,] damage_pattern
    {
    	get {
    		if(bunit != null)
			    return bunit.Type.jvalue_.damage_pattern;
			return null;
    	}
    }

	public bool isAreaAttacker { get { return Util.IsAreaDamagePattern(damage_pattern); } }
    
    /// <summary>
    /// Units spanning several cells toggle the collider of every cell they cover.
    /// </summary>
    public void EnableAllCollider(bool enable)
    {
    	if (bunit != null) {
		    foreach (var fu in bunit.lattices) {
				fu.latticeObject.collider.enabled = enable;    	
		    }
    	} else {
	    	latticeObject.collider.enabled = enable;
    	}
    }

    /// <summary>
    /// Hides the unit and obstacle visuals, disables the lattice collider and moves it to the
    /// "ground" layer, then clears the unit and obstacle data. The object references are kept, so
    /// unitObject can still return them.
    /// </summary>
    public void Hide()
    {
    	if (mUnitObject != null) {
    		BattleUnitControl uc = mUnitObject.GetComponent<BattleUnitControl>();
    		if (uc != null) {
    			uc.Hide();
    			uc.body.gameObject.renderer.enabled = false;
    		}
    	}
    	if (mObstacleObject != null) {
    		BattleObstacleControl bc = mObstacleObject.GetComponent<BattleObstacleControl>();
    		if (bc != null) {
    			bc.Hide();
    		}
    	}
    	if (latticeObject != null) {
			latticeObject.collider.enabled = false;
			latticeObject.layer = LayerMask.NameToLayer("ground");
    	}
    	if (statusUI != null) {
			statusUI.SetActive(false);
    	}
	    bunit_ = null;
	    obstacle_ = null;
    }
    
    /// <summary>
    /// The lattice and status panel are hidden only when no unit object remains, so a unit left in
    /// a destroyed bunker keeps its panel.
    /// </summary>
    public void HideObstacle()
    {
    	if (mObstacleObject != null) {
    		BattleObstacleControl bc = mObstacleObject.GetComponent<BattleObstacleControl>();
    		if (bc != null) {
    			bc.Hide();
    		}
    	}
    	if (mUnitObject == null) {
			if (latticeObject != null) {
				latticeObject.collider.enabled = false;
				latticeObject.layer = LayerMask.NameToLayer("ground");
			}
	    	if (statusUI != null) {
				statusUI.SetActive(false);
	    	}
    	}
    	obstacle_ = null;
    }

	public bool CheckAlly(FieldUnit _fu)
	{
		return this.isEnemy == _fu.isEnemy;
	}
	
	public void UpdateHistory(JsonCombatUnit hunit)
	{
		if (bunit != null) {
			bunit.UpdateHistory(hunit);
		}
	}
	
	/// <summary>
	/// Copies position and hp fields into the existing obstacle; does nothing when the cell has
	/// none.
	/// </summary>
	public void UpdateHistory(JsonCombatObstacle HObstacle)
	{
		if (obstacle_ != null) {
			obstacle_.x = HObstacle.x;
			obstacle_.y = HObstacle.y;
			obstacle_.hp = HObstacle.hp;
			obstacle_.hp_max = HObstacle.hp_max;
		}
	}
		
	/// <summary>
	/// Needs a unit set first. Loads the unit prefab, removes its collider, puts it on the "sky"
	/// layer, names it from the link id and side, applies the animation found by nationality and
	/// type id at 0.7 scale playing "idle", and mirrors it when not facing right.
	/// </summary>
	public GameObject AddUnitObject(bool _toright, SpriteAnimations _spriteAnimations)
    {
		GameObject prefab = (GameObject)Resources.Load("Prefabs/BattleUnitAni");
		tk2dSpriteAnimation anim = _spriteAnimations.Get(bunit.Type.nationality_, bunit.Type.id_);
		if(anim == null && DebugHelper.enableLog)
			Debug.LogError("not exist SpriteAnimation: " + bunit.Type.id_);
		GameObject go = (GameObject)GameObject.Instantiate(prefab);
		GameObject.Destroy(go.collider);

		go.layer = LayerMask.NameToLayer("sky");
		
		if (isEnemy) {
			go.name = bunit.jlink_.id_ + "-EnemyUnit";
		} else {
			go.name = bunit.jlink_.id_ + "-MyUnit";
		}
			
		BattleUnitControl con = go.GetComponent<BattleUnitControl>();
		
		tk2dAnimatedSprite  ani = con.body;
		if (null != ani) {
			ani.anim = anim;
			ani.scale = ani.scale * 0.7f;	// unitaniのすでに売られてしまっている雛形を変えられないのでここで変える				
			ani.Play("idle");
		}
		
		if(!_toright) {
			Util.SetReverseRender(go);
		}
		
		mUnitObject = go;
		
		return go;
	}
	
	/// <summary>
	/// Decided by the first filter ending in "ally": true unless it carries the "!" prefix. Returns
	/// false when no filter matches or there is no unit.
	/// </summary>
	public bool IsTargetAlly()
	{
		if (bunit != null) {
			var filters = bunit.Type.jvalue_.target_filters;
			foreach (var flt in filters) {
				
				bool reverse = flt.StartsWith("!");
				if (flt.EndsWith("ally")) {
					return (!reverse);
				}
			}
		}
		return false;
	}

	// このbunitから見て、fuが選択できるか判定する
	public bool CanSelect(FieldUnit fu, bool isFury)
	{
		// Filters are combined with AND. Each filter yields a value, a "!" prefix inverts it, and
		// the first false stops the loop. An empty list defaults to "enemy" and "alive". An area
		// attacker accepts any cell with no unit or with an obstacle before filters are checked,
		// and any exception makes the result false. Example: filters "!self" and "ally" against a
		// friendly other unit give true and true, so the cell is selected.
		bool ok = true;
	
		if (bunit == null) {
			Debug.LogError("bunit must not null");
			return false;
		}
		if (fu == null) {
			return false;
		}
		string[] filters = bunit.Type.jvalue_.GetTargetFilters(isFury);
		if (filters.Length == 0) {
			filters = new string[] {"enemy", "alive"};
		}
		try {
			if (fu == null) {
				return false;
			}
			
			bool exChg = bunit.Type.jvalue_.IsAreaAttack;
			if(exChg) {
				if(fu.bunit == null || fu.obstacle_ != null) {
					return true;
				}				
			} 
			
			bool is_self = bunit.Compare(fu.bunit);			
			bool is_ally = CheckAlly(fu);
			bool is_alive = fu.IsAlive();
			
			foreach (var filter in filters) {
				bool reverse = filter.StartsWith("!");	//扱いはfilter = target_filter
				bool cur = false;
				// An unrecognised filter leaves cur false, so it rejects the target unless it is
				// prefixed with "!".
				if (filter.EndsWith("self")) {		// filter = self only
					cur = is_self;
				} else if (filter.EndsWith("enemy")) {
					cur = !is_ally;
				} else if (filter.EndsWith("ally")) {
					// Own cell counts as self, not ally.
					cur = (is_ally && !is_self);
				} else if (filter.EndsWith("infantry")) {
					cur = fu.IsInfantry();
				} else if (filter.EndsWith("artillery")) {
					cur = fu.IsArtillery();
				} else if (filter.EndsWith("armor")) {
					cur = fu.IsArmor();
				} else if (filter.EndsWith("alive")) {
					cur = is_alive;
				} else if (filter.EndsWith("damaged")) {
					cur = fu.IsShortHp();
				} else if (filter.EndsWith("dead")) {
					cur = !is_alive;
				} else if (filter.EndsWith("has_buff")) {
					string buff = bunit.Type.jvalue_.GetBuffCategory(isFury);
					cur = fu.has_buff(buff);
				} else if (DebugHelper.enableLog)
					Debug.LogWarning("invalid target filter: " + filter);
				if (reverse) {
					ok = !cur;
				} else {
					ok = cur;
				}
				if (!ok) {
					break;
				}
			}
			if (fu.bunit != null  && DebugHelper.enableLog) {
				Debug.Log("[" + fu.bunit.jcvalue_.id + "] type=" + fu.bunit.jcvalue_.unit_type + " self=" + is_self + " ally=" + is_ally + " alive=" + is_alive + " SELECT=" + ok);
			}
			
		} catch (Exception e) {
			if (DebugHelper.enableLog) {
				Debug.LogError(e);
			}
			ok = false;
		}
		return ok;
	}
	
	public bool IsAlive()
	{
		if (bunit != null) {
			return bunit.IsAlive();
		}
		return (obstacle_ != null && obstacle_.hp > 0);
	}
	
	public void UpdateHP()
	{
		if (obstacle_ != null) {
			var j = obstacle_;
			SetHP(j.hp, j.hp_max, false);
		} else if (bunit != null) {
			JsonCombatUnit j = bunit.jcvalue_;
			SetHP(j.hp, j.hp_max, true);
		}
	}
	
	/// <summary>
	/// Both zero become 1, so the bar shows full. For obstacles, the ratio before and after the
	/// update is compared with the broken ratio, and crossing it in either direction refreshes the
	/// sprite. With a threshold of 0.5, going from 0.6 to 0.4 or from 0.4 to 0.6 updates the
	/// sprite, while going from 0.4 to 0.45 does not.
	/// </summary>
	public void SetHP(int hp, int hp_max, bool unitHP)
	{
		// 0/0は0/1に変換
		if (hp_max == 0 && hp == 0) {
			hp = hp_max = 1;
		}
		
		if (statusUI == null) {
			return;
		}

		float lastHPRatio = statusUI.lastHPRatio;
		
		// A bunker here means an obstacle and a unit on the same cell.
		bool isBunker = obstacle_ != null && bunit != null; 
		statusUI.SetHP(hp, hp_max, unitHP, isBunker);
		
		if(obstacle_ != null) {
			var nowHPRatio = statusUI.lastHPRatio;
			var threshold = BattleObstacleControl.brokenRatio;
			// 破損率設定値を跨いだか（増減の別は関係なし）
			var isLowerThreshold = (lastHPRatio > threshold && nowHPRatio <= threshold);
			var isUpperThreshold = (lastHPRatio <= threshold && nowHPRatio > threshold);
			if(isLowerThreshold || isUpperThreshold) {
				BattleObstacleControl bc = obstacleObject.GetComponent<BattleObstacleControl>();
				if (bc != null) {
					bc.UpdateSprite();
				}
			}
		}
	}

	public bool has_fury
	{
		get {
			return bunit != null && bunit.jcvalue_ != null && bunit.jcvalue_.has_fury;
		}
	}

	/// <summary>
	/// Only units flagged with fury update the gauge, against the fixed GameConfig maximum.
	/// </summary>
	public void UpdateFury()
	{
		if (bunit != null) {
			JsonCombatUnit j = bunit.jcvalue_;
			if (j.has_fury) {
				SetFury(j.fury, GameConfig.FURY_MAX);
			}
		}
	}

	public void SetFury(int fury, int fury_max)
	{
		if (statusUI == null) {
			return;
		}
		statusUI.SetFury(fury, fury_max);
	}
	
	/// <summary>
	/// Needs a unit on the cell. A unit counts as NPC when the category is "cat-npc" or the key
	/// starts with "n". An NPC whose nickname equals its type name gets the NPC style, and any
	/// other NPC gets NamedNPC. The label is the colour prefix followed by the localized nickname.
	/// </summary>
	public void RefreshUnitNameStatus()
	{
		var j = bunit.jcvalue_;
		if (j != null) {
			
			var ntype = _BattleUnitStatusPanel.NameType.Player;
			var isNPC = (this.category == "cat-npc" || (this.key != null && this.key.StartsWith("n")));
			var isNamed = (j.nickname == bunit.Type.Name);
			if(isNPC) {
				if(isNamed) {
					ntype = _BattleUnitStatusPanel.NameType.NPC;
				} else {
					ntype = _BattleUnitStatusPanel.NameType.NamedNPC;
				}
			}
			
			var disp = j.nameColorStr + UIHelper.LocalizeUnitNickname(j.nickname, bunit.Type.jvalue_);
			statusUI.SetUnitNameLevel(disp, j.level, ntype);
		}
	}
}
