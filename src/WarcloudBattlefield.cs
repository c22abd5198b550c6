/*
 * Runs the battle scene. Start finds the scene objects, loads the prefabs and the border sprite
 * ids, and registers this component in Util; one frame later it registers the drag camera.
 * LoadCombat then clears both halves of the grid, paints the terrain background and places the
 * living player and enemy units. Each side's units are tracked in a dictionary keyed by the unit's
 * link key. The field is split into a left and a right half, and the GetJsonField, GetJsonPosition
 * and GetFieldUnit helpers convert between the combined 10x5 server coordinates (x 0–9, y 0–4) and
 * each half's local cells. The deployment helpers place enemy units from combat data and defense
 * units within the player's supply, fuel and leadership.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class WarcloudBattlefield : MonoBehaviour {

	/// <summary>
	/// Resets per-battle selection state: no active or target fighter, and the tactic popup is
	/// allowed again. Start calls it after the assets are loaded.
	/// </summary>
	private void BattleInit(){
		activeFighter_ = null;
		targetFighter_ = null;
		enablePopupTacticDialog	= true;
	}
	/// <summary>
	/// Units on both sides, keyed by the unit link key. The clear routines remove entries for units
	/// whose objects they destroy, and ClearFields then empties the dictionary entirely.
	/// </summary>
	private Dictionary<string, FieldUnit>	fieldUnits_		= new Dictionary<string, FieldUnit>();
    /// <summary>
    /// Player units placed by AddBattleUnitToField. Units are added with Dictionary.Add, so the
    /// same key placed twice throws; ClearField1 empties the dictionary before a reload.
    /// </summary>
    private Dictionary<string, FieldUnit>	myFieldUnits_	= new Dictionary<string, FieldUnit>();
    /// <summary>
    /// Enemy counterpart of myFieldUnits_, emptied by ClearField2.
    /// </summary>
    private Dictionary<string, FieldUnit>	enemyFieldUnits_ = new Dictionary<string, FieldUnit>();
    /// <summary>
    /// Obstacle cells keyed by int. Each clear routine drops the obstacles on its own half: x &lt;
    /// 5 belongs to the left half and x &gt;= 5 to the right.
    /// </summary>
    private Dictionary<int, FieldUnit>      obstacleUnits_ = new Dictionary<int, FieldUnit>();

	//battlefield system
	public BattlefieldManager fieldMgr = new BattlefieldManager();

    private STATE state_;

    public int MyUnitCount {
        get { return myFieldUnits_.Count; }
    }
    public int EnemyUnitCount {
        get { return enemyFieldUnits_.Count; }
    }

    public Dictionary<string, FieldUnit> MyFieldUnits {
        get { return myFieldUnits_; }
    }

    public STATE State { get { return state_; } }

    /// <summary>
    /// Assigns the state and returns the value just stored, so a caller can set and test it in one
    /// expression.
    /// </summary>
    public STATE SetState( STATE _s ) {
        return state_ = _s;
    }

    public GameObject EnemyBorders;
    public GameObject MyBorders;
    public GameObject EnemyGroup;
    public GameObject MyGroup;
    public GameObject Obstacles;
    public GameObject BattleTiles;

    // prefebs
    public GameObject           prefabBattleUnit_;
    public GameObject           prefabBattleUnitAni_;
    public GameObject           prefabBattleEffect_;
    public Material             materialBattleUnit_;
    public GameObject           prefabBorder_;
    public GameObject           prefabText_;
    public GameObject           prefabBuffImage_;
    public GameObject           prefabStanceImage_;
    /// <summary>
    /// Sprite ids looked up by name on the border prefab's tk2dSlicedSprite in Start. They are zero
    /// until Start has run.
    /// </summary>
    public int materialTileA_;
    public int materialTileB_;
    public int materialTileD_;
    public int materialTileE_;
    public int materialTileN_;
    public int materialBlank_;
    public SpriteAnimations     spriteAnimations_;

    public int totalRound = 1;
    public bool mCompleteStart;
	/// <summary>
	/// Reset to 0 in Start along with totalRound.
	/// </summary>
	public int totalTacticPopupCount; //한 턴내에서 사용한 전술 횟수.  (전술 남용 방지)

	public bool fullAutoTacticForDebug;//test
	public bool quickSimulForDebug;//test
	public bool corpsQuickCombat;
	public bool isPicnekoBossCombat;
	
    List<WarcloudBattlefield.BattleOrderInfo> unitOrders = new List<WarcloudBattlefield.BattleOrderInfo>();

    GameObject mBattleArrowObj;
    UISlicedSprite mBattleArrow;
    
    /// <summary>
    /// Set back to 999 on every LoadCombat.
    /// </summary>
    private int PreviousOrderCount = 999;

	public bool showDummyUnit;

	private int unitOrderResetTurn;

    /// <summary>
    /// Lists the five row indexes 0–4 in order from the middle row outward: 2, then 1 and 3, then 0
    /// and 4.
    /// </summary>
    int[] searchIndexY = { 2, 1, 3, 0, 4 };

    private float random_chat_delay = 4f;

    List<FightInfo> listFightInfo;
	public bool combatErrorOccurred;
	public bool fightSceneErrorOccurred;

	public BattleFieldArea BFArea1_;
	public BattleFieldArea BFArea2_;
	public FieldUnit[,] testField_;

	/// <summary>
	/// Runs as a coroutine. Everything before the yield happens in the first frame. The DragCamera
	/// lookup and mCompleteStart = true happen only after one more frame, so code that waits on
	/// mCompleteStart sees the camera already registered.
	/// </summary>
	IEnumerator Start () { 
		totalRound = 1;
		totalTacticPopupCount = 0;

		ContentsValue.ResetCombat();
		Util.wcbc_ = null;
		// Publishes this instance through Util.wcbf_ and clears Util.wcbc_, so only the
		// battlefield reference is set while this scene runs.
		Util.wcbf_ = this;

		print ("WarcloudOperation --- start");
		listFightInfo = new List<FightInfo>();
		
		state_ = STATE.INIT;

		MyBorders = GameObject.Find("MyBorders");
		EnemyBorders = GameObject.Find("EnemyBorders");
	    MyGroup	= GameObject.Find("MyGroup");
		EnemyGroup = GameObject.Find("EnemyGroup");
		Obstacles = GameObject.Find("BattleObstacles");
	    BattleTiles	= GameObject.Find("BattleTiles");

        // Unit, effect and border prefabs come from the "anim" asset bundle, while the unit
        // material and 3D text prefab come from Resources.
        var asset	= _Main.GetAsset("anim");
        prefabBattleUnit_ = asset.Load("BattleUnit") as GameObject;
        prefabBattleUnitAni_ = asset.Load("BattleUnitAni") as GameObject;
        prefabBattleEffect_ = asset.Load("BattleEffect") as GameObject;
        materialBattleUnit_ = Resources.Load("Materials/Unit") as Material;
        prefabBorder_ = asset.Load("BattleBorder") as GameObject;
        prefabText_ = Resources.Load("prefabs/3DText") as GameObject;

        // Sprite ids are resolved once here from the border prefab's sprite collection.
        // materialTileB_ and materialBlank_ both resolve the same sprite name.
        var borderSprite = prefabBorder_.GetComponent<tk2dSlicedSprite>();
        materialTileA_ = borderSprite.GetSpriteIdByName("unit_tile_a");
        materialTileB_ = borderSprite.GetSpriteIdByName("unit_tile_blank");
        materialTileD_ = borderSprite.GetSpriteIdByName("unit_tile_d");
        materialTileE_ = borderSprite.GetSpriteIdByName("unit_tile_e");
        materialTileN_ = borderSprite.GetSpriteIdByName("unit_tile_n");
        materialBlank_ = borderSprite.GetSpriteIdByName("unit_tile_blank");


		// BattleInit runs after the prefabs are loaded. ZeroGround is then moved to z = 1 after
		// Util.InitZeroGround.
		BattleInit();
		Util.ResetBattlefieldCameraSize();
		Util.InitZeroGround();
		GameObject zeroGround = GameObject.Find("ZeroGround");
		zeroGround.transform.position = new Vector3(0f,0f,1f);


        spriteAnimations_ = new SpriteAnimations();

		if (ContentsConfig.combatHiddenDeploy) {
			showDummyUnit = true;
		}

        print ("WarcloudOperation --- end");

        Util.CheckMusicOption();
		Util.CheckSoundOption ();

        // Auto-command starts from the global battle-auto setting each time the scene starts.
        autoCommand = ContentsConfig.battleAuto;
		CreateBattleArrow();

        yield return null;

		DragCamera dragCamera_ = WarcloudApp.Cam.groupObject.GetComponent<DragCamera>();
		Util.dragcambc_ = null;
		Util.dragcambf_ = dragCamera_;
        
        mCompleteStart = true;
	}
		
	void OnDestroy () {
		Release ();
	}

	/// <summary>
	/// Returns the pooled battle texts and chat bubbles. In replay mode it also ends the replay and
	/// may set the ladder replay UI flag.
	/// </summary>
	void Release()
    {
		_BattleText.ReleaseBattleTextPool ();
		BattleUnitControl.ReleaseBattleChatPool();
        if ( ContentsConfig.combatReplayMode ) {
			ReplayHelper.EndReplay ();

			// 로그인보다 나중에 실행되므로 UI가 잘못 설정될 수 있다. 결투장이나 편대장 리플레이 아니면 다시 모험리더 화면 팝업
			if ( false == ContentsConfig.corpsCombatMode ) {
				ContentsConfig.popupLadderReplayUI = true;
			}
		}
	}

    /// <summary>
    /// Clears the fields before loading so the per-side dictionaries are empty when
    /// AddBattleUnitToField adds to them; without this, a second load would throw on duplicate
    /// keys. Order: clear, background, player half, enemy half, then the boss flag.
    /// </summary>
    private void LoadCombat(JsonCombatStatus _jcs)
    {
        PreviousOrderCount = 999;
    	ClearFields();
        LoadBackground(Mode.CurrentCombat.Type.terrain);
        LoadField1();
        LoadField2();

		JsonCombatGroupType jsonCombatGroupType = UT.CombatHelper.GetCombatGroupTypeById( Mode.CurrentCombat.Type.combat_group_type );

		if( null != jsonCombatGroupType ) {
			// isPicnekoBossCombat is false whenever the combat group type id does not resolve.
			isPicnekoBossCombat = BossHelper.IsPicnekoBoss( jsonCombatGroupType );
		}
		else {
			isPicnekoBossCombat = false;
		}
    }

	/// <summary>
	/// Walks every cell of the left half. For each cell it destroys the unit and obstacle
	/// GameObjects, tells the FieldUnit to drop them, and removes the unit from fieldUnits_. Each
	/// cell has its own try/catch, so an exception in one cell is logged and the loop carries on
	/// with the next.
	/// </summary>
	void ClearField1()
    {
        if ( Field1_ != null )
        {
            for (int y = 0; y < BattleFieldArea.YMAX; ++y)
            {
                for (int x = 0; x < BattleFieldArea.XMAX; ++x)
                {
                    try {
						var fu = Field1_[x, y];
						if ( null != fu.mUnitObject )
						{
							UnityEngine.Object.Destroy(fu.mUnitObject);
							fu.RemoveBattleUnit();
                            if ( fu.bunit != null && fieldUnits_.ContainsKey( fu.bunit.jlink_.key_ ) ) {
                                fieldUnits_.Remove( fu.bunit.jlink_.key_ );
                            }
						}
						if ( null != fu.mObstacleObject )
						{
							UnityEngine.Object.Destroy(fu.mObstacleObject);
							fu.RemoveObstacleUnit();
						}
		            }
		            catch(Exception e)
		            {
		                UnityEngine.Debug.LogError("clearfield1 error!!");
                        if (e != null) {
		                    UnityEngine.Debug.LogError(e.ToString());
                        }
		            }
                }
			}
        }
		// Obstacle entries are dropped after the grid walk. A separate key list is used because a
		// dictionary cannot be modified while it is being enumerated.
		if( null != obstacleUnits_ ) {
			List<int> removeList = new List<int>();
			foreach( KeyValuePair<int, FieldUnit> pair in obstacleUnits_ ) {
				if( pair.Value != null && pair.Value.obstacle_ != null && pair.Value.obstacle_.x < 5 ) {
					removeList.Add( pair.Key );
				}
			}
			foreach( int removeKey in removeList ) {
				obstacleUnits_.Remove( removeKey );
			}
		}
		myFieldUnits_.Clear();
    }
	/// <summary>
	/// Mirror of ClearField1 for the right half. It keeps obstacles with x &gt;= 5 out of
	/// obstacleUnits_ and empties enemyFieldUnits_.
	/// </summary>
	void ClearField2()
    {
        if ( Field2_ != null )
        {
            for (int y = 0; y < BattleFieldArea.YMAX; ++y)
            {
                for (int x = 0; x < BattleFieldArea.XMAX; ++x)
                {
                    try {
						var fu = Field2_[x, y];
						if ( null != fu.mUnitObject )
						{
							UnityEngine.Object.Destroy(fu.mUnitObject);
							fu.RemoveBattleUnit();
                            if ( fu.bunit != null && fieldUnits_.ContainsKey( fu.bunit.jlink_.key_ ) ) {
                                fieldUnits_.Remove( fu.bunit.jlink_.key_ );
                            }
						}

						if ( null != fu.mObstacleObject )
						{
							UnityEngine.Object.Destroy(fu.mObstacleObject);
							fu.RemoveObstacleUnit();
						}
		            }
		            catch(Exception e)
		            {
		                UnityEngine.Debug.LogError("clearfield2 error!!");
                        if (e != null) {
		                    UnityEngine.Debug.LogError(e.ToString());
                        }
		            }
                }
			}
        }
		if( null != obstacleUnits_ ) {
			List<int> removeList = new List<int>();
			foreach( KeyValuePair<int, FieldUnit> pair in obstacleUnits_ ) {
				if( pair.Value != null && pair.Value.obstacle_ != null && pair.Value.obstacle_.x >= 5 ) {
					removeList.Add( pair.Key );
				}
			}
			foreach( int removeKey in removeList ) {
				obstacleUnits_.Remove( removeKey );
			}
		}
		enemyFieldUnits_.Clear();
    }

	/// <summary>
	/// Runs both halves, then empties fieldUnits_ and obstacleUnits_ outright. Entries the per-half
	/// passes did not match are removed as well.
	/// </summary>
	void ClearFields()
    {
		ClearField1();
		ClearField2();
		fieldUnits_.Clear();
		obstacleUnits_.Clear();
    }

	/// <summary>
	/// Swaps the background and tile textures by terrain name. A terrain string with no case leaves
	/// the textures unchanged but still runs the UV and weather steps.
	/// </summary>
	public void LoadBackground(string terrain)
    {
		var plane = GameObject.Find("Background Battlefield 2");  // 원래 이름은 plane이지만 터레인에 의해 다른배경이 Plane으로 교체되는 경우가 있음
		var back = GameObject.Find("Plane");
        List<GameObject> subViewTargets = new List<GameObject>();

        var bg_asset = _Main.GetAsset("battlefield");
        // Always true here, so only the big-screen check decides whether the quad vertices are
        // rewritten.
        bool resize_ = true;
        switch ( terrain )
        {
            case "plain":
                back.renderer.material.mainTexture = bg_asset.Load("battlefield_plain_back") as Texture;
                plane.renderer.material.mainTexture = bg_asset.Load("battlefield_plain_tile") as Texture;
                plane.renderer.material.mainTextureScale = new Vector2(24f,12f);
				subViewTargets.Add( back );
				break;
            case "forest":
                back.renderer.material.mainTexture = bg_asset.Load("battlefield_forest_back") as Texture;
                plane.renderer.material.mainTexture = bg_asset.Load("battlefield_forest_tile") as Texture;
                plane.renderer.material.mainTextureScale = new Vector2(24f, 12f);
				subViewTargets.Add( back );
				break;
            case "city":
                back.renderer.material.mainTexture = bg_asset.Load("battlefield_city_back") as Texture;
                plane.renderer.material.mainTexture = bg_asset.Load("battlefield_city_tile") as Texture;
                plane.renderer.material.mainTextureScale = new Vector2(24f, 12f);
				subViewTargets.Add( back );
				break;
            case "ruin":
                back.renderer.material.mainTexture = bg_asset.Load("battlefield_ruin_back") as Texture;
                plane.renderer.material.mainTexture = bg_asset.Load("battlefield_ruin_tile") as Texture;
                plane.renderer.material.mainTextureScale = new Vector2(24f, 12f);
				subViewTargets.Add( back );
				break;
            case "snow":
                back.renderer.material.mainTexture = bg_asset.Load("battlefield_snow_back") as Texture;
                plane.renderer.material.mainTexture = bg_asset.Load("battlefield_snow_tile") as Texture;
                plane.renderer.material.mainTextureScale = new Vector2(24f, 12f);
				subViewTargets.Add( back );
				var localPosition = back.transform.localPosition;
				localPosition.z = 50.0f;
				back.transform.localPosition = localPosition;
                break;
			case "omaha":
				back.renderer.enabled = false;
                plane.renderer.material.mainTexture = bg_asset.Load("battlefield_omaha_tile") as Texture;
                plane.renderer.material.mainTextureScale = new Vector2(24f, 12f);
				// A background left over from an earlier load is reused. In that case
				// subViewTargets stays empty for omaha, so its children keep their current UVs and
				// vertices.
				var preCreatedOmahaBackgrounds = GameObject.Find( "BattleOmahaBackground" );
				if( null != preCreatedOmahaBackgrounds ) {
					back = preCreatedOmahaBackgrounds;
				}
				else {
					GameObject omahaPrefab = bg_asset.Load("BattleOmahaBackground") as GameObject;
					if( null != omahaPrefab ) {
						// A new instance is parented beside the original back object, and its
						// children are queued for the UV rewrite below.
						back = NGUITools.AddChild(back.transform.parent.gameObject, omahaPrefab);
						back.name = "BattleOmahaBackground";
						foreach( Transform child in back.transform ) {
							subViewTargets.Add( child.gameObject );
						}
					}
				}
				break;
			case "picneko":
				back.renderer.enabled = false;
				plane.renderer.material.mainTexture = bg_asset.Load("battlefield_picneko_tile") as Texture;
				plane.renderer.material.mainTextureScale = new Vector2(60f, 25f);
				//가로 60타일 * 타일가로크기 약1,2=72,  프로세스가 잘 꺠지지 않조록  백그라운드 생성함. 
				var preCreatedPicnekoBackgrounds = GameObject.Find("BattlePicnekoBackground");
				if (null != preCreatedPicnekoBackgrounds)
				{
					back = preCreatedPicnekoBackgrounds;
				}
				else
				{
					GameObject omahaPrefab = bg_asset.Load("BattlePicnekoBackground") as GameObject;
					if (null != omahaPrefab)
					{
						back = NGUITools.AddChild(back.transform.parent.gameObject, omahaPrefab);
						back.name = "BattlePicnekoBackground";
						// Unlike omaha, picneko copies the prefab's local position onto the new
						// child.
						back.transform.localPosition = omahaPrefab.transform.localPosition;
						foreach (Transform child in back.transform)
						{
							subViewTargets.Add(child.gameObject);
						}
					}
				}
				break;
        }
        // Rewrites each queued quad's UVs with v running from 0.01 to 1 instead of 0 to 1. On
        // big-screen devices it also stretches the quad's top edge from +0.5 to +0.7. The code
        // assumes four-vertex quads, since exactly four UVs and four vertices are assigned.
        foreach (var o in subViewTargets)
        {
            foreach (var meshFilter in o.GetComponentsInChildren<MeshFilter>())
            {
                var m = meshFilter.mesh;
                if (m != null)
                {
                    var textPos = new Vector2[4];
                    textPos[0].x = 0.0f; textPos[0].y = 0.01f; /*uv 0,0*/
                    textPos[1].x = 1.0f; textPos[1].y = 0.01f; /*uv 1,0*/
                    textPos[2].x = 0.0f; textPos[2].y = 1.0f; /*uv 0,1*/
                    textPos[3].x = 1.0f; textPos[3].y = 1.0f; /*uv 1,1*/
                    m.uv = textPos;
                    if (resize_ && Util.IsBigSizeScreenDevice())
                    {
                        var vertices = new Vector3[4];
                        vertices[0] = new Vector3(-0.5f, -0.5f, 0);
                        vertices[1] = new Vector3(+0.5f, -0.5f, 0);
                        vertices[2] = new Vector3(-0.5f, +0.7f, 0);
                        vertices[3] = new Vector3(+0.5f, +0.7f, 0);
                        m.vertices = vertices;
                    }
                }
            }
        }

        // Weather effects appear only when the game_weather option is on. Snow always spawns its
        // effect; omaha spawns rain on half the loads, because Random.Range(0, 2) returns 0 or 1.
        if ( PConf.Ins.Value.game_weather )
        {
            var fx_asset = _Main.GetAsset("fx");

            if (terrain == "snow")
            {
				var original = fx_asset.Load("FX_SnowBattle") as GameObject;
				if( null != original ) {
					GameObject snowFX = UnityEngine.Object.Instantiate( original ) as GameObject;
					snowFX.transform.parent = plane.transform.parent;
					snowFX.transform.localPosition = Vector3.zero;
					snowFX.transform.localScale = Vector3.zero;
					snowFX.transform.localRotation = Quaternion.identity;
				}
            }
            else if (terrain == "omaha")
            {
				if( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
					var original = fx_asset.Load("FX_RainBattle") as GameObject;
					if( null != original ) {
						GameObject rainFX = UnityEngine.Object.Instantiate( original ) as GameObject;
						rainFX.transform.parent = plane.transform.parent;
						rainFX.transform.localPosition = Vector3.zero;
						rainFX.transform.localScale = Vector3.zero;
						rainFX.transform.localRotation = Quaternion.identity;
					}
				}
			}
        }
	}

	/// <summary>
	/// Uses the unit's current combat position and footprint size.
	/// </summary>
	public FieldUnit GetJsonField(BattleUnit _bunit) {
		JsonCombatUnit jcu = _bunit.jcvalue_;
		Vector2 size = _bunit.Type.size_;
		return GetJsonField(jcu.x, jcu.y, size);
	}

	/// <summary>
	/// Reads the footprint from the unit type's size string in Mode.meta.
	/// </summary>
	FieldUnit GetJsonField(JsonCombatUnitType jcut) {
		JsonUnitType jut = Mode.meta.unitTypes[jcut.unit_type];
		Vector2 size = Util._ParseSize(jut.size);
		return GetJsonField(jcut.x, jcut.y, size);
	}

	/// <summary>
	/// Maps server coordinates to the cell holding a unit's anchor, using the unit's size. Columns
	/// 5–9 map to Field2_ at x - 5. Columns 0–4 map to Field1_ mirrored, at 4 - (x + size.x - 1).
	/// Rows are flipped to 4 - (y + size.y - 1). Example: a 2x1 unit at (3,2) gives subX 1, so
	/// Field1_[0, 2]. A 1x2 unit at (7,1) gives Field2_[2, 2]. Out-of-range input returns null.
	/// </summary>
	public FieldUnit GetJsonField(int x, int y, Vector2 size){
		if (0 <= x && x <= 9 && 0 <= y && y <= 4) {
			int subX = (int)(size.x - 1);
			int subY = (int)(size.y - 1);
			if (5 <= x)
				return Field2_[x - 5, (4 - (y + subY))];
			else
				return Field1_[4 - (x + subX), (4 - (y + subY))];
		}else
			return null;
		
	}
	/// <summary>
	/// Size-free version of the mapping above. It reads through BFArea1_ and BFArea2_ instead of
	/// the Field arrays.
	/// </summary>
	public FieldUnit GetJsonField(int jx, int jy) {
		if (0 <= jx && jx <= 9 && 0 <= jy && jy <= 4) {
			if (5 <= jx)
				return BFArea2_.At(jx - 5, 4 - jy);
			else
				return BFArea1_.At(4 - jx, 4 - jy);
		}else
			return null;
	}

	public static JsonPosition GetJsonPosition(FieldUnit fu){
		return WarcloudBattlefield.GetJsonPosition( fu, true );
	}

	/// <summary>
	/// Inverse of GetJsonField. A right-side cell (direction &gt; 0) maps to column 5 + x; a
	/// left-side cell maps to 4 - (x + subX). Example: a left cell (0,2) holding a 2x1 unit gives
	/// (4 - 1, 4 - 2) = (3, 2), which matches the forward example. With checkMultiUnitSize false,
	/// or an empty cell, the size offsets stay 0.
	/// </summary>
	public static JsonPosition GetJsonPosition(FieldUnit fu, bool checkMultiUnitSize ){
		int subX = 0;
		int subY = 0;
		if( checkMultiUnitSize && (fu.bunit != null) ) {
			UnityEngine.Vector2 size = fu.bunit.Type.size_;
			subX = (int)(size.x - 1);
			subY = (int)(size.y - 1);
		}
		if (fu.area_.direction > 0)
			return new JsonPosition(5 + fu.x, 4 - (fu.y + subY));
		else
			return new JsonPosition(4 - (fu.x + subX), 4 - (fu.y + subY));
	}

	/// <summary>
	/// Same mapping without size offsets or bounds checks. pos must lie within x 0–9 and y 0–4, or
	/// the array index throws.
	/// </summary>
	public FieldUnit GetFieldUnit(JsonPosition pos){
		int y = 4 - pos.y;
		int x = -1;
		FieldUnit[,] field = null;
		if (pos.x >= 5){		
			x = pos.x - 5;
			field = Field2_;
		}else{
			x = 4 - pos.x;
			field = Field1_;
		}

		return field [x, y];
	}
	
	public FieldUnit GetFieldUnit(int x, int y, bool isLeftSide) {
		BattleFieldArea area = (isLeftSide ? BFArea1_ : BFArea2_);
		return area.At(x, y);
	}

	void LoadField1()
	{
		foreach( BattleUnit bunit in Mode.CurrentCombat.PlayerUnits ) {
			bool myUnit = true;
			// The third argument is true on combat turns 0 and 1. AddBattleUnitToField then places
			// only units whose own turn is 0; on later turns every living unit is placed.
			AddBattleUnitToField(bunit, myUnit, Warcloud.Instance.CurrentCombat.jvalue_.turn <= 1 );
		}
	}

	void LoadField2()
	{
		if( DebugHelper.enableLog ) {
			UnityEngine.Debug.Log( Mode.CurrentCombat.EnemyUnits.Count );
		}
		foreach( BattleUnit bunit in Mode.CurrentCombat.EnemyUnits ) {
			bool myUnit = false;
			AddBattleUnitToField(bunit, myUnit, Warcloud.Instance.CurrentCombat.jvalue_.turn <= 1 );
		}
	}

    /// <summary>
    /// Returns null for dead units, and for units whose own turn is not 0 when deployIfTurnIsZero
    /// is set. Otherwise it places the unit on the cell its position maps to and records it under
    /// its link key. A unit at 0 hp keeps its cell but gets no collider and is hidden.
    /// </summary>
    public FieldUnit AddBattleUnitToField(BattleUnit bunit, bool myUnit, bool deployIfTurnIsZero = false) {
        if (!bunit.IsAlive()) {
            return null;
        }
		if( bunit.jcvalue_ != null ) {
			if( deployIfTurnIsZero && (bunit.jcvalue_.turn != 0) ) {
				return null;
			}
		}

        var fu = GetJsonField(bunit);
        fu.category = myUnit ? "cat-myunit" : "enemy";
        AddUnit(bunit, fu, true);

		if (myUnit)
			myFieldUnits_.Add(bunit.jlink_.key_, fu);
		else
			enemyFieldUnits_.Add(bunit.jlink_.key_, fu);

		if ( 0 < bunit.jcvalue_.hp ){
			fu.latticeObject.collider.enabled = true;
		}else {
			fu.latticeObject.collider.enabled = false;
			HideFieldUnit( fu );
		}

		return fu;
	}

    void LoadDeployEnemyUnits( JsonCombatType _combatType, JsonInvasion JInvasion, UT.CombatIssue _issue = null ) {
    	JsonCombatUnitType[] enemyUnitTypes = null;

    	// Corps combat outside the map editor takes its enemies from the issue's enemy force and
    	// keeps only units with hp above 0. Other combats use the combat type's enemy list as is.
    	if( _combatType.isCorpsCombat && !ContentsConfig.corpsMapEditor ){
			int max_leadership = _combatType.max_unit + Util_ServerValue.Combat.GetExtraCombatLeadership();

			JsonCombatUnit[] enemyCombatUnits = _issue.corpsCombat.enemyForce.units;
	    	List<JsonCombatUnitType> liveEnemyUnits = new List<JsonCombatUnitType>();
	    	for( int ni = 0; ni < enemyCombatUnits.Length; ni++ ){
		        if(enemyCombatUnits[ni].hp>0){
		        	liveEnemyUnits.Add(JsonCombatUnitType.Create(enemyCombatUnits[ni]));
		        }
	    	}
	        enemyUnitTypes = liveEnemyUnits.ToArray();

		}else if( _combatType.enemy_units != null ){
	        enemyUnitTypes = _combatType.enemy_units;
		}

        // Having no enemy list is an error except in the PvP or corps map editors. Either way
        // nothing is deployed.
        if ( enemyUnitTypes == null ){
			if(!ContentsConfig.pvpMapEditor && !ContentsConfig.corpsMapEditor){
				UnityEngine.Debug.LogError("enemy_units is null!!!");
			}
            return;
        }

		// loop counts every entry, including the ones skipped below, so the index passed to
		// CreateDeployUnit is the unit's position in the full array.
		var loop = -1;
        foreach (var jtbt in enemyUnitTypes)
        {
			loop++;
            if ( DebugHelper.enableLog ) {
	            UnityEngine.Debug.Log("enemy unit pos (" + jtbt.x + "," + jtbt.y + ") : " + jtbt.nickname + " - " + jtbt.unit_type);
			}

			// Only units arriving on turn 0 are placed now. The battle editor places every unit
			// regardless.
			bool deployNow = jtbt.incoming_turn == 0;
			deployNow |= DebugConfig.isBattleEditor;

            if ( deployNow ) {
                Helper.Net.FixEnemyUnit( jtbt );
				CreateDeployUnit( jtbt, "enemy", false, JInvasion, _combatType, (_combatType.isTotalWar || _combatType.isCorpsCombat), _issue, loop );
            }
        }
	}

	/// <summary>
	/// Places the player's listed defense units through the UI unit handler. Sound effects of
	/// muteType are muted for the whole pass. An empty or null list returns true at once. Units
	/// missing from Mode.me.units, without a player unit, or with off-grid coordinates are skipped
	/// without affecting the result.
	/// </summary>
	bool DeployJsonDefenseUnits(JsonDefenseUnit[] defenseUnits, int max_leadership, bool skipInCombat, string muteType)
	{
		bool returnValue = true;

		if(defenseUnits == null || defenseUnits.Length == 0) {
			return true;
		}

		int supplyWeight = 0;
		int fuelWeight = 0;
		int leadership = 0;
		int supply = Mode.abs_me.force.supply;
		int fuel = Mode.abs_me.force.fuel;

		SFXTable.SetMute(true, muteType);
		
		var battleUnitHandler = WarcloudApp.BF.UI.BattleUnits.GetComponent<UI.BattleUnitHandler>();
		
		foreach(var defenseUnit in defenseUnits) {
			JsonUnit unit;
			if(Mode.me.units.TryGetValue(defenseUnit.id, out unit)) {
				// With skipInCombat, a unit must be out of combat and at full hp to be placed.
				if(!skipInCombat || (skipInCombat && string.IsNullOrEmpty(unit.combat) && unit.hp >= unit.hp_max))
				{	
					
					var TBUnit = Mode.Player.Units.GetByID(defenseUnit.id);
					
					if(TBUnit != null)
					{
						UnityEngine.Vector2 size = TBUnit.Type.size_;
						FieldUnit fu = GetJsonField(defenseUnit.x, defenseUnit.y, size);
						
						if(fu != null) {
							// Supply, fuel and leadership are totalled across the units placed so
							// far. A unit that would exceed any limit is skipped and the result
							// becomes false, but later, cheaper units can still fit. Example:
							// supply 100 and costs 60, 50, 30 places the first and third units
							// (total 90) and returns false.
							if(skipInCombat) {
								var combat_cost = TBUnit.Type.jvalue_.combat_cost;
								var leadershipCost = TBUnit.Type.jvalue_.leadership;
								if(supplyWeight + combat_cost.supply > supply || fuelWeight + combat_cost.fuel > fuel
									|| leadership + leadershipCost > max_leadership) {
									returnValue = false;
									continue;
								}
								else {
									supplyWeight += combat_cost.supply;
									fuelWeight += combat_cost.fuel;
									leadership += leadershipCost;
								}
							}
							battleUnitHandler.CreateUnit(unit, fu, true);
                        }
					}
				}
			}
		}

		// Unmutes only after the loop, so every creation above runs muted.
		SFXTable.SetMute(false, muteType);
		return returnValue;
	}

    bool inFight = false;

    bool showIncomingUnit = false;

	public bool activeFighterMoveMode;

    public bool autoCommand;
	public bool enablePopupTacticDialog;
	public string selectTacticID;
	public bool selectTacticTarget;
	bool cancelTactic; //전술선택중 cancel 했을때 
	public FieldUnit tacticTargetFU;

	public _dialog_build_dialog_Anchor tacticDialog;
	UI.TacticHandler tacticHandler;

    /// <summary>
    /// Both are set to null by BattleInit.
    /// </summary>
    private FieldUnit activeFighter_;
    private FieldUnit targetFighter_;

	WarcloudBattlefield.MineDetectState mMineDetectState;
	WarcloudBattlefield.DynamiteState mDynamiteState;
	List<JsonPosition> mDetectedMinePositions = new List<JsonPosition>();
	List<JsonPosition> mDynamitePositions = new List<JsonPosition>();
	bool mRemoveHiding;

	private static int fakeKey = -97361;
	public static List<JsonEventApplyBuff> buffs_ = new List<JsonEventApplyBuff>();

	public float grenadeHeight = 500f;


}
