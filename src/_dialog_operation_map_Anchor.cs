/*
 * Shows the campaign operation map with flag buttons, path trails, town names, clear counts and
 * entry buttons for other combat modes. Start builds allOperations by following previous links
 * from the nationality's tutorial, picks the last open operation or the last played one, and calls
 * SelectMap. SelectMap is the central rebuild: it swaps the map atlas, recycles flag buttons,
 * redraws trails and town names and refills the clear totals through GetCombatClearCount, which
 * Update shows each frame. Difficulty lives in the static isEasy, and SelectMap skips work when
 * neither map nor difficulty changed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Helper;
using UI;

public class _dialog_operation_map_Anchor : ScriptBase
{
	#region create
	/// <summary>
	/// Flag buttons are pooled: the using list holds those on the map now and the free list holds
	/// hidden ones ready for reuse, so a rebuild first moves all of using into free.
	/// </summary>
	[HideInInspector]
	private List<GameObject> combatGroupButtonsUsing = new List<GameObject>();
	[HideInInspector]
	private List<GameObject> combatGroupButtonsFree = new List<GameObject>();
	[HideInInspector]
	private List<GameObject> createdSpotIcons = new List<GameObject>();
	
	/// <summary>
	/// Built lazily on first use and then reused; both stay null when the shader is missing or
	/// unsupported.
	/// </summary>
	private Material deactivatedTrailMaterial;
	private Material activatedTrailMaterial;
	
	[HideInInspector]
	public GameObject[] HideTargets;
	
	// 맵 이름.
	public UILabel labelMapName;
	// 맵 스프라이트.
	public UISprite mapSprite;
	// 닫기 버튼.
	public GameObject closeButton;
	// pvp 패널.	
	public GameObject Panel_PVP;
	public GameObject Panel_Shield;			// 쉴드 패널.
	public UILabel Label_ShieldTime;		// 쉴드 시간.
	
	// 맵 이미지 위치.
	public GameObject viewMapImagePos;
	// 맵 이미지.
	public GameObject viewMapImage;
	// 맵 패널 이미지.
	public UIPanel viewMapImagePanel;
	// 맵 이미지 스케일 타겟.
	public GameObject viewMapImageScaleTarget;
	
	public GameObject Button_DefenseMode;	// 수비 모드 버튼.
	public GameObject Button_Ladder;		// 래더 버튼.
	
	public GameObject combatGroupView;
	public GameObject combatGroupFlagPrefab;
	public GameObject combatStartDialogPrefab;
	public GameObject combatTotalWarDialogPrefab;			// 데이드레이 디펜스 모드 시작 프리팹.
	public GameObject combatSecretWeaponDialogPrefab;		// 숨겨진 무기 프리팹.
	[HideInInspector] private string mOperationType;
	public GameObject mapChangeDialogPrefab;
	public Shader trailShader = null;
	public Texture TrailShaderBlankingPattern = null;
	public Texture TrailTexture = null;
	public GameObject trailPanel;
	public GameObject trailPrefab;
	public GameObject cityNamePrefab;
	public UIAtlas koreanTownNameAtlas;
	public UIAtlas englishTownNameAtlas;
	public UIAtlas taiwanTownNameAtlas;
	
	//이지아이콘.
	public UISprite easyIcon;
	//하드아이콘.
	public UISprite hardIcon;
	
	//이지인지 하드인지.
	private static bool isEasy_ = false;
	//임시.
	private bool mLastEasy;
	
	//Count.
	public UILabel clearCount;
	/// <summary>
	/// Filled as a side effect of GetCombatClearCount while SelectMap places the flags.
	/// </summary>
	public int CurclearCount = 0;
	public int MaxclearCount = 0;
	/// <summary>
	/// Static, so every instance and other classes read the same difficulty; Start resets it
	/// through SetDifficulty.
	/// </summary>
	public static bool isEasy
	{
		get { return isEasy_; }
		set { isEasy_ = value; }
	}
	[HideInInspector]
	private List<GameObject> nameSprites = new List<GameObject>();
	
	/// <summary>
	/// While true, the next LateUpdate starts the one-off scaling of the map to the screen.
	/// </summary>
	public bool applyStretch = true;
	/// <summary>
	/// Ordered from the tutorial along the previous links; an operation's 1-based position here is
	/// the map index SelectMap uses.
	/// </summary>
	public List<JsonOperationType> allOperations = new List<JsonOperationType>();
	
	void Start()
	{
		// 이지인지 하드인지 체크.
		SetDifficulty(true);
		// At this point mOperationType is still empty, so CanShowHard is false and SetDifficulty
		// has forced easy; setting mLastEasy to the opposite keeps the first SelectMap from taking
		// its no-change shortcut.
		mLastEasy = !isEasy;
		
		OperationHelper.CheckInitialize();
		OperationHelper.RefreshOperation(Mode.abs_me.force.nationality);
		
		// Each hide target is hidden by layer now and shown again in CloseDialog.
		foreach (var itr in HideTargets)
		{
			UIHelper.ShowByLayer(itr, false);
		}
		
		// 닫기 켄슬.
		_CloseOperationDialog closeBtn = closeButton.AddComponent<_CloseOperationDialog>();
		closeBtn.SetOwner(this);
		
		// PVP.
		UIHelper.SetActive(Panel_PVP, ContentsConfig.enablePVP && ContentsConfig.enablePlayerPVP);
		
		// 오퍼레이션 타입.
		string curOperationTypeId = Mode.nationality == "us" ? "us-tutorial" : "ger-tutorial";
		// The tutorial id comes from the nationality, "us-tutorial" or "ger-tutorial", and starts
		// the chain.
		JsonOperationType tutorialOperationType = Mode.meta.operationTypes[curOperationTypeId];
		allOperations.Add(tutorialOperationType);
		
		var targetOperation = tutorialOperationType;
		// Walks the chain one link per pass: each pass looks for the operation whose previous is
		// the current one, appends it and moves on, and the loop ends when nothing follows.
		// targetOperation ends as the last one in the chain that is open on the current difficulty
		// and not disabled, and stays the tutorial when none is.
		while (true)  
		{
			bool hasNext = false;
			//이전 오퍼레이션 타입.
			foreach (var itr in Mode.meta.operationTypes.Values)
			{
				if (tutorialOperationType.id == itr.previous)
				{
					allOperations.Add(itr);
					tutorialOperationType = itr;
					hasNext = true;
					
					var operationInfo = OperationHelper.GetOperationInfo(itr.id, isEasy);
					if (operationInfo != null && operationInfo.isOpen && !itr.disabled)
					{
						targetOperation = itr;
					}
					break;
				}
			}
			if (!hasNext) break;
		}
		
		// 마지막으로 주둔한 지역 혹은 오픈된 가장 최신의 지역 선택.
		string combatType = PlayerPrefs.GetString("LastCombatType", string.Empty);
		// A stored LastCombatType wins over that choice when its combat group's operation is open
		// and not disabled.
		JsonCombatType jCombatType;
		JsonCombatGroupType jCombatGroupType;
		if (!string.IsNullOrEmpty(combatType) &&
			Mode.meta.combatTypes.TryGetValue(combatType, out jCombatType) &&
			Mode.meta.combatGroupTypes.TryGetValue(jCombatType.combat_group_type, out jCombatGroupType))
		{
			OperationInfo opInfo = OperationHelper.GetOperationInfo(jCombatGroupType.operation_type, isEasy);
			if (opInfo != null && opInfo.isOpen && !opInfo.jot.disabled)
			{
				Mode.meta.operationTypes.TryGetValue(jCombatGroupType.operation_type, out targetOperation);
			}
		}
		
		// The map index comes from the scene name after "operationmap": "operationmap3" gives 3,
		// and a scene without that text keeps 1.
		int tmpIndex = 1;
		int index = targetOperation.scene.IndexOf("operationmap");
		if (index >= 0)
		{
			tmpIndex = int.Parse(targetOperation.scene.Substring(index + 12));
		}
		
		SelectMap( targetOperation.id, tmpIndex );
		Tutorial.SendEvent(Tutorial.Event.PopupOperationMap);
		
		// The shield timer runs only when the PvP panel was active at start.
		if ( Panel_PVP.activeInHierarchy )
			StartCoroutine( CO_UpdateShieldTime() );
		
		// With the ladder disabled its button is hidden and the defense button moves to a fixed x.
		if (false == Util_ServerValue.IsEnableConfig("ladder_enabled"))
		{
			UIHelper.SetActive( Button_Ladder, false );
			Vector3 defenseButtonPos = Button_DefenseMode.transform.localPosition;
			defenseButtonPos.x = 7.760f;
			Button_DefenseMode.transform.localPosition = defenseButtonPos;
		}
		Util.CheckFirstForthBattle();
	}
	
	/// <summary>
	/// Closes a combat start dialog that may still be open and, in the base camp, shows the objects
	/// ApplyStretch hid.
	/// </summary>
	void OnDestroy()
	{
		if (ObjectTag.IsActive(ObjectType.Dialog, "combat_start"))
		{
			ObjectTag.DestroyGameObject(ObjectType.Dialog, "combat_start");
		}
		if (WarcloudApp.loadedLevelName == "Basecamp" && WarcloudApp.Main != null && WarcloudApp.Main.Script != null)
		{
			WarcloudApp.Main.Script.ShowBasecampObjects(true);
		}
	}
	
	/// <summary>
	/// The activated material sets _GradVal to 1 and the deactivated one to 0; otherwise the two
	/// are built alike.
	/// </summary>
	private Material GetActivatedTrailMaterial()
	{
		if (activatedTrailMaterial != null)
			return activatedTrailMaterial;
		
		if (trailShader != null && trailShader.isSupported)
		{
			activatedTrailMaterial = new Material(trailShader);
			activatedTrailMaterial.SetTexture("_MainTex", TrailTexture);
			activatedTrailMaterial.SetTexture("_GradTex", TrailShaderBlankingPattern);
			activatedTrailMaterial.SetFloat("_GradVal", 1.0f);
			return activatedTrailMaterial;
		}
		
		return null;
	}
	
	private Material GetDeactivatedTrailMaterial()
	{
		if (deactivatedTrailMaterial != null)
			return deactivatedTrailMaterial;
		
		if (trailShader != null && trailShader.isSupported)
		{
			deactivatedTrailMaterial = new Material(trailShader);
			deactivatedTrailMaterial.SetTexture("_MainTex", TrailTexture);
			deactivatedTrailMaterial.SetTexture("_GradTex", TrailShaderBlankingPattern);
			deactivatedTrailMaterial.SetFloat("_GradVal", 0.0f);
			return deactivatedTrailMaterial;
		}
		
		return null;
	}
	
	/// <summary>
	/// Object.Destroy waits until the end of the frame, so the restoring below still runs; a
	/// failure there is logged and the UI state is still set back to normal.
	/// </summary>
	public void CloseDialog()
	{
		// #1 이동 시 캠페인 화면을 지움.
		UnityEngine.Object.Destroy(gameObject);
		
		try
		{
			foreach (var itr in HideTargets)
			{
				UIHelper.ShowByLayer(itr, true);
			}
		}
		catch (System.Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}
		
		WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
	}
	
	void LateUpdate()
	{
		if (applyStretch)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}
	
	/// <summary>
	/// Updates the shield label right away and then once a second for as long as the dialog lives.
	/// </summary>
	private IEnumerator CO_UpdateShieldTime()
	{
		while ( true )
		{
			UpdateShield();
			
			yield return new WaitForSeconds( 1.0f );
		}
	}
	
	private void UpdateShield()
	{
		// The remaining shield time shows only from the NPC enable level on; a missing shield
		// counts as 0 and shows the no-time text.
		if(Panel_PVP.activeInHierarchy)
		{
			UIHelper.SetActive( Panel_Shield, true );
			int enableLevel = Util_ServerValue.PVP.NPCEnableLevel;
			if ( Mode.abs_me.force.level >= enableLevel )
			{
	            float ShieldRemainTime = Mode.abs_me.shield == null ? 0 : Mode.abs_me.shield.shield_remain_time;

	            if (ShieldRemainTime <= 0)
	            {
					Label_ShieldTime.text = LangConf.GetText( "text_pvp_shield_no_time" );
	            }
	            else
	            {
	                Label_ShieldTime.text = Util.GetTimeString(ShieldRemainTime);
	            }
			}
			else
			{
				Label_ShieldTime.text = LangConf.GetText( "text_pvp_shield_not_yet_level" );
			}
		}
	}
	
	/// <summary>
	/// Scales the map so its width fills the screen: a map scaled 1024 wide on a 1280 pixel screen
	/// gives 1.25, and the scale target's x and y position are multiplied by the same factor while
	/// the clip area takes the screen size. After one more frame the base camp objects are hidden
	/// behind the map.
	/// </summary>
	IEnumerator ApplyStretch()
	{
		yield return null;
		
		// 맵 사이즈.
		var mapOrgScale = mapSprite.gameObject.transform.localScale.x;
		float newScale = Screen.width / mapOrgScale;
		Vector4 clipRange = viewMapImagePanel.clipRange;
		viewMapImagePanel.clipRange = new Vector4(
							clipRange.x, clipRange.y,
							Screen.width, Screen.height);
		viewMapImageScaleTarget.transform.localScale = new Vector3(newScale, newScale, 1);
		Vector3 scaleTargetPos = viewMapImageScaleTarget.transform.localPosition;
		scaleTargetPos.x *= newScale;
		scaleTargetPos.y *= newScale;
		viewMapImageScaleTarget.transform.localPosition = scaleTargetPos;
		
		yield return null;
		
		WarcloudApp.Main.Script.ShowBasecampObjects(false);
	}
	
	/// <summary>
	/// Factor between map-data coordinates and the displayed map, used for flag, trail and town
	/// name placement and for flag scale.
	/// </summary>
	float mainScale = 0.6666667f;
	
	private void ClearSpotIcons()
	{
		foreach (var itr in createdSpotIcons)
		{
			// Unparented first because Destroy is deferred, so the icons leave the hierarchy at
			// once.
			itr.transform.parent = null;
			UnityEngine.Object.Destroy(itr);
		}
		createdSpotIcons.Clear();
	}
	
	private GameObject CreateSpotIcon(string combatGroupType)
	{
		return null;
	}
	
	/// <summary>
	/// Reuses a hidden button from the free pool when one exists, otherwise instantiates a new one
	/// named by the running total, e.g. "CGFlag3" when two already exist. The button's handler
	/// targets this object and carries the group id as its value, and the tag "combatGroupFlag#"
	/// plus the id lets other code find the flag.
	/// </summary>
	private GameObject CreateCombatGroupFlagButton(string combatGroupType)
	{
		GameObject button = null;
		UIButtonHandler uiBtnHandler = null;
		
		if (combatGroupButtonsFree.Count == 0)
		{
			int createCount = combatGroupButtonsFree.Count + combatGroupButtonsUsing.Count + 1;
			string buttonName = "CGFlag" + createCount;
			
			button = AddPrefab(combatGroupView, combatGroupFlagPrefab, buttonName);
			uiBtnHandler = button.GetComponentInChildren<UIButtonHandler> ();
			uiBtnHandler.targetObject = this.gameObject;
		}
		else
		{
			foreach (var itr in combatGroupButtonsFree)
			{
				button = itr;
				combatGroupButtonsFree.Remove(itr);
				NGUITools.SetActive(button, true);
				// Inactive children are included, since the handler may sit on an object still
				// disabled inside the reused button.
				var uiBtnHandlers = button.GetComponentsInChildren<UIButtonHandler>(true);
				if (uiBtnHandlers != null && uiBtnHandlers.Length > 0) {
					uiBtnHandler = uiBtnHandlers[0];
				}
				break;
			}
		}
		
		combatGroupButtonsUsing.Add(button);
		ObjectTag.Tagging(button, ObjectType.Button, "combatGroupFlag#" + combatGroupType);
		
		if (uiBtnHandler != null)
		{
			uiBtnHandler.value = combatGroupType;
		}
		
		button.transform.localScale = new Vector3(mainScale, mainScale, button.transform.localScale.z);
		
		return button;
	}
	
	/// <summary>
	/// Buttons are hidden and untagged, not destroyed, and wait in the free pool for the next map.
	/// </summary>
	private void ClearCombatGroupFlagButtons()
	{
		foreach (var itr in combatGroupButtonsUsing)
		{
			NGUITools.SetActive(itr, false);
			ObjectTag.RemoveTag(itr);
			combatGroupButtonsFree.Add(itr);
		}
		combatGroupButtonsUsing.Clear();
	}
	
	/// <summary>
	/// Rebuilds the map for one operation. Any operation11 id is sent to the nationality's
	/// operation10 with index 10, whose map also shows the operation11 groups. Nothing happens when
	/// the same map and difficulty are already shown or when the index is beyond
	/// ContentsValue.openMapCount.
	/// </summary>
	public void SelectMap(string operationType, int tmpIndex)
	{
		UIHelper.SetActive(Button_DefenseMode, ContentsConfig.enableDefenseMode);
		
		if (operationType.Contains("operation11"))
		{
			operationType = Mode.nationality == "us" ? "us-operation10" : "ger-operation10";
			tmpIndex = 10;
		}
		
		if (mOperationType == operationType && mLastEasy == isEasy)
		{
			return;
		}
		
		if (tmpIndex > ContentsValue.openMapCount)
		{
			return;
		}
		
		// 보스 미션를 3개 깼으면 다음 맵이 열림.
		// 줄사탕 미션을 3개 깼으면 다음 맵이 열림.
		int sCount = 0;
		// Counts the boss groups of the player's nationality, outside operation11, that were
		// played today; only when that count equals openMapCount is the IsPicnekoBoss group
		// allowed a flag further down.
		foreach (JsonCombatGroupType itr in Mode.meta.combatGroupTypes.Values)
		{
			if (TypeUtil.isUS(Mode.nationality)) { if(!itr.id.Contains("boss-us")) continue; }
			else if (TypeUtil.isGermany(Mode.nationality)) { if(!itr.id.Contains("boss-ger")) continue; }
			if (itr.operation_type.Contains("operation11")) continue;
			
			BossHelper.OpenState openState = BossHelper.GetCombatGroupOpenState(itr);
			
			if(openState == BossHelper.OpenState.PlayedToday)
				++sCount;
		}
		bool unlockOtherMap = sCount == ContentsValue.openMapCount;
		
		// Stored only after the early returns, so a rejected call leaves the current map in place.
		mOperationType = operationType;
		mLastEasy = isEasy;
		
		JsonOperationType jOperationType = Mode.meta.operationTypes[operationType];
		if(jOperationType != null)
		{
			labelMapName.text = jOperationType.name;
			
			ClearCombatGroupFlagButtons();
			CurclearCount = 0;
			MaxclearCount = 0;
			
			// Atlas and sprite names come from the index with two digits: index 3 gives "map03"
			// and loads "map03_atlas".
			string mapName = String.Format("map{0:d2}", tmpIndex);
			GameObject loadedAtlasObject = _Main.GetAsset("map").Load(mapName+"_atlas") as GameObject;
			if (loadedAtlasObject != null)
			{
				UIAtlas atlas = loadedAtlasObject.GetComponent<UIAtlas>();
				// The map sprite's atlas is redirected through its replacement, so the sprite
				// keeps its own atlas reference.
				mapSprite.atlas.replacement = atlas;
			}
			else
			{
				// When the atlas asset is missing the error is logged and the sprite name is still
				// set.
				Debug.LogError("cannot load map " + mapName);
			}
			mapSprite.spriteName = mapName;

			_button_combat_group_flag wave = null;
			_button_combat_group_flag curWave = null;
			_button_combat_group_flag newWave = null;
		
			Vector3 totalPos = Vector3.zero;
			int groupCount = 0;
			
			// 다음 맵으로 간 후에 현재 맵의 컨트롤러가 다시 호출되어서 발생하는 현상!.
			// 어차피 여기서 보여 줘야할 맵은 한정되어 있으니 이정도는 강제로 처리함.
			var combatGroups = new List<JsonCombatGroupType>();
			
			// For operation10 maps the groups of the nationality's operation11 are added to the
			// same list.
			bool isUSEasterMap = false;
			if(operationType.Contains("operation10"))
				isUSEasterMap = true;
			foreach(var elem in Mode.meta.combatGroupTypes.Values)
			{
				if(operationType == elem.operation_type ||
					(TypeUtil.isUS(Mode.nationality) && isUSEasterMap && elem.operation_type == "us-operation11") ||
					(TypeUtil.isGermany(Mode.nationality) && isUSEasterMap && elem.operation_type == "ger-operation11"))	// 이스터
					combatGroups.Add(elem);
			}
			
			// Sorted by order so trails and flags follow the group order.
			combatGroups.Sort((JsonCombatGroupType l, JsonCombatGroupType r) => l.order.CompareTo(r.order) );
			
			ClearTrails();
			ClearCityNames();
			ClearSpotIcons();
			bool isLast = true;
			// Walks backwards, so the first group that draws a path is the highest-order open
			// regular group; boss, total war and secret weapon groups draw no trails.
			for(int i = combatGroups.Count - 1; i >= 0 ; --i)
			{
				var jCombatGroup = combatGroups[i];
				
				CombatGroupInfo info = OperationHelper.GetCombatGroupInfo(jCombatGroup.id, isEasy);
				if (info == null || !info.isOpen) {
					continue;
				}
				
				if (BossHelper.IsBossCombatGroup(jCombatGroup)) continue;
				if (DefenseHelper.IsTotalWarCombatGroup(jCombatGroup)) continue;
				if (TypeUtil.isSecretWeaponCombatGroup(jCombatGroup.category)) continue;
				
				int trailIndex = 0;
				foreach(Vector2[] trailPositions in jCombatGroup.pathPositions)
				{
					if(trailPositions == null || trailPositions.Length <= 0) continue;
					
					var itr = CreateTrails(trailPositions, new Color(1.0f, 1.0f, 1.0f, 1.0f));
					if ( itr != null )
					{
						itr.name = "move_path_" + jCombatGroup.id + trailIndex;
					}
					
					++trailIndex;
					
					// Only the first path handled gets the activated material, and only when its
					// group is not the last one in the sorted list and the trail was created;
					// every other path uses the deactivated one. isLast is cleared after that
					// first path even when no trail was made.
					float markerTrailValue = 0.0f;
					if ( isLast )
					{
						if ( i < combatGroups.Count - 1 && itr != null)
						{
							markerTrailValue = 1.0f;
						}
						isLast = false;
					}
					
					if ( itr != null )
					{
						Material tr_m = null;
						if ( markerTrailValue > 0.5f )
							tr_m = GetActivatedTrailMaterial();
						else
							tr_m = GetDeactivatedTrailMaterial();
					
						// With no supported shader the renderer keeps the prefab's material.
						if ( tr_m != null )
							itr.GetComponent<MeshRenderer>().material = tr_m;
					}
				}
				
			}
		
			// 도시명 추가.
			AddCityLabels();
		

			foreach (var itr in combatGroups)
			{
				var jCombatGroupInfo = OperationHelper.GetCombatGroupInfo(itr.id, isEasy);
				if (jCombatGroupInfo == null) continue;
				
				bool isBossCombat = jCombatGroupInfo.jcgt.id.IndexOf("boss") >= 0;
				bool isTotalWarCombat = DefenseHelper.IsTotalWarCombatGroup(jCombatGroupInfo.jcgt);
				bool isOpen = jCombatGroupInfo.isOpen;
				
				// Boss groups are dropped when boss combat is off, except in the battle editor,
				// and total war and secret weapon groups never get a flag.
				if (!ContentsConfig.enableBossCombat && isBossCombat && !DebugConfig.isBattleEditor) continue;
				if (isTotalWarCombat) continue;
				if (TypeUtil.isSecretWeaponCombatGroup(itr.category)) continue;
				
				var spot = new Vector2(itr.x, itr.y);
				
				// The IsPicnekoBoss group needs both the unlock count above and its own Opened
				// state, except in the battle editor.
				if (BossHelper.IsPicnekoBoss(itr) && !DebugConfig.isBattleEditor)
				{
					if( ! unlockOtherMap ) continue;
					
					var bossState = BossHelper.GetCombatGroupOpenState( itr );
					if( bossState != BossHelper.OpenState.Opened )
						continue;
				}

				var combatGroupFlagButton = CreateCombatGroupFlagButton(itr.id);
				
				var scripts = combatGroupFlagButton.GetComponent<_button_combat_group_flag>();
				
				if( scripts != null )
				{
					scripts.Init();
					
					if (DebugConfig.IsOpenAllOperation() || DebugConfig.isBattleEditor)
					{
						isOpen = true;
					}
					
					// Closed boss flags stay enabled, and SelectCombatGroup then shows the closed
					// guide for them; other closed flags are disabled.
					scripts.SetEnable(isOpen ? true : isBossCombat);
					scripts.ShowNew(jCombatGroupInfo.isNew);
					scripts.SetGroupClear(jCombatGroupInfo.isClear);
					// 어떤 장소에 왔는지에 대한 표시.
					scripts.ShowWave(false);
					// wave ends as the last open group in order, a boss group counting only when
					// Opened; newWave and curWave likewise keep the last new group and the last
					// group with a combat that can continue.
					if (jCombatGroupInfo.isOpen)
					{
						var bossCombat = BossHelper.IsBossCombatGroup(itr);
						if (bossCombat)
						{
							var bossOpenState = BossHelper.GetCombatGroupOpenState(itr);
							if (bossOpenState == BossHelper.OpenState.Opened)
							{
								wave = scripts;
							}
						}
						else wave = scripts;
					}
					if (jCombatGroupInfo.isNew) newWave = scripts;
					if (HasCombat(jCombatGroupInfo.jcgt)) curWave = scripts;
					
					// Also adds this group to the running clear totals.
					var clearGrade = GetCombatClearCount(itr.id);
					scripts.ShowClearGrade(clearGrade);
					scripts.ShowForceIcon(isBossCombat, false);
					// Only open flags add to the average used for scrolling below.
					if (isOpen)
					{
						totalPos += new Vector3(spot.x, spot.y, 0);
						++groupCount;
					}
					if (!isBossCombat && !isTotalWarCombat)
					{
						if (isOpen)
						{
							foreach (var combat in Mode.abs_me.combats.Values)
							{
								var combatType = Mode.meta.combatTypes[combat.combat_type];
								// A regular open group whose order-4 combat has an elite win shows
								// the force icon at the clear grade's position with its color
								// tween stopped.
								if (combatType.combat_group_type == jCombatGroupInfo.jcgt.id && combatType.order == 4 && 0 < combat.win_elite)
								{
									scripts.ShowForceIcon(true, true);
									scripts.Sprite_ForceIcon.transform.localPosition = scripts.Sprite_ClearGrade.transform.localPosition;
									TweenColor tweenColor = scripts.Sprite_ForceIcon.GetComponent<TweenColor>();
									tweenColor.enabled = false;
								}
							}
						}
					}
				}
				
				// Every flag built, open or not, is placed at its data position.
				Vector3 spotPos = GetPosInMap(spot.x, spot.y);
				combatGroupFlagButton.transform.localPosition = spotPos;
			}
			
			// Only one flag shows the wave marker: a continuable combat first, then a new group,
			// then the latest open one.
			if (null != curWave)
				curWave.ShowWave(true);
			else if (null != newWave)
				newWave.ShowWave(true);
			else if (null != wave)
				wave.ShowWave(true);
			
			// Scrolls the map toward the average position of open flags. With a cell height of
			// 1200, an average y of 500 and the panel at y 100, newY is 700 inside the 0 to 720
			// range, so the gap is 600 and Scroll gets -600.
			if (groupCount > 0)
			{
				// 평균 작전지역 pos.
				Vector3 centerOpenPos = totalPos / groupCount;
				Debug.Log("centerOpenPos-----------------------------------" + centerOpenPos);
				
				UIGrid grid = viewMapImageScaleTarget.GetComponent<UIGrid>();
				if (grid != null)
				{
					float deviceYPos = 480;
					// 이동 할수 있는 최대치.
					float totalMove = grid.cellHeight - deviceYPos;
					Debug.Log("totalMove------------------------------------------" + totalMove);
					
					// 현재 객체 y pos.
					Vector3 curPos = viewMapImagePanel.transform.localPosition;
					Debug.Log("curPos------------------------------------------" + curPos.y);

					float newY = Mathf.Clamp(grid.cellHeight - centerOpenPos.y, 0.0f, totalMove);
					Debug.Log("newY------------------------------------------" + newY);
					float yGap = newY - curPos.y;
					Debug.Log("yGap------------------------------------------" + yGap);


					// 이동 함수.
					UIDraggablePanel draggablePanel = viewMapImagePanel.GetComponent<UIDraggablePanel>();
					if (draggablePanel != null)
					{
						draggablePanel.Scroll(-yGap);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Converts map-data coordinates, measured from the top-left, into local positions around the
	/// sprite's center. With a 1024 by 768 sprite, no padding and mainScale about 0.667, flag (300,
	/// 556) lands at x -512 + 200 = -312 and y 384 - 200 = 184. Data y is offset by 256 before
	/// scaling, and z is one less than the map's.
	/// </summary>
	private Vector3 GetPosInMap(float flagX, float flagY)
	{
		Transform maps = mapSprite.gameObject.transform;
		var mapTextureRect = mapSprite.GetAtlasSprite().outer;
		// UI의 피봇은 left-bottom 이고, 내가 원하는 피봇은 top-left 임. 그러니 변환해줌.
		float posX = -mapTextureRect.width * (1.0f + mapSprite.GetAtlasSprite().paddingRight) * 0.5f + (flagX) * mainScale;
		float posY = mapTextureRect.height * (1.0f + mapSprite.GetAtlasSprite().paddingTop) * 0.5f - (flagY-256) * mainScale;
		Vector3 vector = new Vector3(posX, posY, maps.localPosition.z - 1);
		return vector;
	}
	
	/// <summary>
	/// Returns how many combats in the group are cleared on the current difficulty.
	/// </summary>
	private int GetCombatClearCount(string combatGroupType)
	{
		int count = 0;
		
		var jcgt = SingletonListedDictionary<WCombatGroupType>.Instance.Get(combatGroupType);
		
		for (int i = 0; i < jcgt.Combats.Count; ++i)
		{
			var jct = jcgt.Combats[i];
			var combatType = jct.jvalue_;
			var info = OperationHelper.GetCombatInfo(combatType.id, isEasy);
			if (info != null && info.isClear)
				++count;
		}
		
		// Groups with exactly one combat are left out of both the cleared count and the maximum.
		// Both totals are reset by SelectMap before each map rebuild.
		if (jcgt.Combats.Count != 1)
		{
			MaxclearCount = MaxclearCount + jcgt.Combats.Count;
			CurclearCount = CurclearCount + count;
		}
		
		return count;
	}
	
	/// <summary>
	/// True when the player has any combat that can continue whose type belongs to this group.
	/// </summary>
	private bool HasCombat(JsonCombatGroupType _jcgt)
	{
		foreach (var jCombat in Mode.abs_me.combats.Values)
		{
			if (UT.CombatHelper.CanContinue(jCombat))
			{
				var combatType = Mode.meta.combatTypes[jCombat.combat_type];
				if (_jcgt.id == combatType.combat_group_type)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Ignored while a combat start dialog is open or outside the base camp. Boss groups that are
	/// closed or already played today show a guide or help panel instead of the dialog, except in
	/// the battle editor.
	/// </summary>
	public void SelectCombatGroup(string combatGroupType)
	{
		if (ObjectTag.IsActive(ObjectType.Dialog, "combat_start"))
			return;
		
		if(!WarcloudApp.Main.Script.isBasecamp)
			return;
		
		JsonCombatGroupType jCombatGroupType;
		if(Mode.meta.combatGroupTypes.TryGetValue(combatGroupType, out jCombatGroupType))
		{
			if (DebugHelper.enableLog) Debug.Log("Select CombatGroup : " + jCombatGroupType.name);
			
			if (BossHelper.IsBossCombatGroup(jCombatGroupType) && !DebugConfig.isBattleEditor)
			{
				var openState = BossHelper.GetCombatGroupOpenState(jCombatGroupType);
				if (openState == BossHelper.OpenState.Closed) {
					Util.AddGuidePanel("text_guide_boss_combat_closed", "icon_unit_revive");
					return;
				} else if (openState == BossHelper.OpenState.PlayedToday) {
					Util.AddHelpPanel("help_boss_combat_played_today_title", "help_boss_combat_played_today_desc", null, combatGroupType);
					return;
				}
			}
			
			var modal = AddPrefab(WarcloudApp.UICam.mainObject, combatStartDialogPrefab, "modal_combat_start");
			var modeScript = modal.GetComponent<_modal_combat_start>();
			if (modeScript != null)
			{
				modeScript.combatGroupType = combatGroupType;
				modeScript.isEasy = isEasy;
			}
		}
	}
	
	/// <summary>
	/// With no id given it takes the boss group of the current operation, the last match when there
	/// are several, and offers a retry for the group's first combat only when its cost check
	/// passes.
	/// </summary>
	private void OnAskRetryBoss(string combatGroupType)
	{
		if (string.IsNullOrEmpty(combatGroupType))
		{
			foreach (JsonCombatGroupType jot in Mode.meta.combatGroupTypes.Values)
			{
				if (jot.operation_type == mOperationType && BossHelper.IsBossCombatGroup(jot))
				{
					combatGroupType = jot.id;
				}
			}
		}
		
		var jcgt = SingletonListedDictionary<WCombatGroupType>.Instance.Get(combatGroupType);
		if (jcgt.Combats.Count > 0)
		{
			var jct = jcgt.Combats[0];
			var jct_v = jct.jvalue_;
			string combatType = jct_v.id;
			if (BossHelper.CheckCombatCost(jct_v))
			{
				View.PopupRetryBossAskDialog(combatType);
			}
		}
	}
	
	private void PopupMapChange()
	{
		// The tag check keeps a second map change dialog from opening while one is active.
		if (!ObjectTag.IsActive(ObjectType.Dialog, "map_change"))
		{
			GameObject modal = AddPrefab(this.gameObject, mapChangeDialogPrefab, "dialog_map_change");
			_dialog_map_change scripts = modal.GetComponent<_dialog_map_change>();
			scripts.SetOperationMapDialog(this, mOperationType);
		}
	}
	
	/// <summary>
	/// Each check_ method returns false, with a guide panel when guide is true, if its mode is off
	/// or the player fails a requirement; the battle editor skips the level and building checks.
	/// Raid also caps running invasions at the server maximum.
	/// </summary>
	public bool check_raid ( bool guide=true )
	{
		if (!ContentsConfig.enablePVP || !ContentsConfig.enablePlayerPVP) return false;
		
		// log
		if (DebugHelper.enableLog) Debug.Log("click PVP");
		
		// 임무 버튼
		if (DebugConfig.isBattleEditor)
		{
			// 게임없이 돌릴 때
		}
		else
		{
			// 레벨 제한
			int maxLevel = Util_ServerValue.PVP.EnableLevel;
			if (Mode.abs_me.force.level < maxLevel)
			{
				string msg = String.Format( LangConf.GetText("text_guide_invasion_level"), maxLevel );
				if ( guide )
				{
					Util.AddGuidePanel( msg, "order_OP" );
				}
				return false;
			}
		}
		
		// 진행중 숙제 수 제한
		if (Mode.abs_me.invasions.Values.Count >= Util_ServerValue.PVP.MaxInvasionCount)
		{
			string msg = LangConf.GetText("text_guide_invasion_max_count");
			if ( guide )
			{
				Util.AddGuidePanel( msg );
			}
			return false;
		}
		
		return true;
	}
	
	// PVP 버튼
	private void OnClickPVP()
	{
		if (!check_raid()) return;
		
		// 레이드 설명 표시.
		Util.StartCoroutine( Helper.Combatmode.ModeDescDisplayer("raid") );
		
		if (!ObjectTag.IsActive(ObjectType.Dialog, "pvp_start"))
		{
			AddPrefab(this.gameObject, WarcloudApp.BC.UI.PVPStartPrefab, "pvp_start_panel");
		}
	}
	
	/// <summary>
	/// Returns the id of the first total war group of the operation, or null; OnClickDefenseMode
	/// and OnClickBossMode both pass it to their dialogs.
	/// </summary>
	private string GetTotalWarCombatGroupName(string operationType)
	{
		foreach (var itr in Mode.meta.combatGroupTypes.Values)
		{
			if (itr.operation_type == operationType)
			{
				if (TypeUtil.isTotalWarCombatGroup(itr.category))
				{
					return itr.id;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Siege needs defense mode on and, outside the battle editor, the total war required level.
	/// </summary>
	public bool check_siege( bool guide=true )
	{
		if (!ContentsConfig.enableDefenseMode) return false;
		
		// 임무 버튼
		if (DebugConfig.isBattleEditor)
		{
			// 게임없이 돌릴 때
		}
		else
		{
			// 레벨 제한
			int maxLevel = Util_ServerValue.GetTotalWarRequiredLevel();
			if (Mode.abs_me.force.level < maxLevel)
			{
				string msg = String.Format( LangConf.GetText("text_guide_totalwar_level"), maxLevel );
				if ( guide )
				{
					Util.AddGuidePanel( msg, "order_OP" );
				}
				return false;
			}
		}
		return true;
	}
	
	// Defense Mode
	private void OnClickDefenseMode()
	{
		if( ! check_siege() ) return;
		
		// 좌측 하단 이미지.
		Util.StartCoroutine( Helper.Combatmode.ModeDescDisplayer("siege") );
		
		// log
		if (DebugHelper.enableLog) Debug.Log("click DefenseMode");
		
		if (!ObjectTag.IsActive(ObjectType.Dialog, "combat_start"))
		{
			GameObject modal = AddPrefab(WarcloudApp.UICam.mainObject, combatTotalWarDialogPrefab, "modal_totalwar_start");
			_modal_totalwar_start scripts = modal.GetComponent<_modal_totalwar_start>();
			if (scripts != null)
			{
				scripts.initCombatGroupTypeId = GetTotalWarCombatGroupName(mOperationType);
			}
		}
	}
	
	public bool check_secretmission( bool guide=true )
	{
		if (!ContentsConfig.enableSecretWeapon)
		{
			if( guide )
				Util.AddGuidePanel( LangConf.GetText( "text_secret_weapon_disabled" ), "main_button_secret" );
			
			return false;
		}
		
		if (DebugConfig.isBattleEditor)
		{
		}
		else
		{
			// 레벨 제한
			int maxLevel = Util_ServerValue.SecretWeapon.GetSecretWeaponCombatRequiredLevel();
			if (Mode.abs_me.force.level < maxLevel)
			{
				string msg = String.Format( LangConf.GetText("text_guide_secret_weapon_level"), maxLevel );
				if( guide )
				{
					Util.AddGuidePanel( msg, "order_OP" );
				}
				return false;
			}
		}
		return true;
	}
	
	// Boss Mode
	private void OnClickBossMode()
	{
		if( ! check_secretmission() ) return;
		
		// 좌측 하단 이미지.
		Util.StartCoroutine( Helper.Combatmode.ModeDescDisplayer("secretmission") );
		
		if (!ObjectTag.IsActive(ObjectType.Dialog, "combat_start") &&
			!ObjectTag.IsActive(ObjectType.Dialog, "combat_secretweapon"))
		{
			GameObject modal = AddPrefab(WarcloudApp.UICam.mainObject, combatSecretWeaponDialogPrefab, "modal_secretweapon_start");
			_modal_secretweapon_start scripts = modal.GetComponent<_modal_secretweapon_start>();
			if (scripts != null)
			{
				scripts.initCombatGroupTypeId = GetTotalWarCombatGroupName(mOperationType);
			}
		}
	}
	
	// 래더(?) 버튼
	public bool check_pvp( bool guide=true )
	{
		// Outside the battle editor the ladder needs the required level and a ladder building in
		// the base.
		if( DebugConfig.isBattleEditor )
		{
			// 게임없이 돌릴 때
		}
		else
		{
			// 레벨 제한
			int maxLevel = ContentsConfig.required_level_for_ladder;
			if (Mode.abs_me.force.level < maxLevel)
			{
				string msg = String.Format( LangConf.GetText("text_guide_cannot_start_ladder_due_to_ladder_required_level"), maxLevel );
				if( guide )
				{
					Util.AddGuidePanel( msg, "order_OP" );
				}
				return false;
			}
			
			// 기지에 래더 건물이 있는지 확인
			if( LadderHelper.GetLadderBuilding() == null )
			{
				if( guide )
				{
					Util.AddGuidePanel( "text_guide_cannot_start_ladder_due_to_absence_of_building", "order_OP" );
				}
				return false;
			}
		}
		
		return true;
	}
	
	// 워게임 버튼
	private void OnClickWarGameMode()
	{
		if( ! check_pvp() ) return;
		
		// 좌측 하단 이미지.
		Util.StartCoroutine( Helper.Combatmode.ModeDescDisplayer("pvp") );
		
		BuildingCommand.Popup_Ladder();
	}
	
	/// <summary>
	/// Besides the required level, the player must own a corps building.
	/// </summary>
	public bool check_coalition( bool guide=true )
	{
		if( DebugConfig.isBattleEditor )
		{
			// 게임없이 돌릴 때
		}
		else
		{
			// 레벨 제한
			int requiredLevel = Util_ServerValue.Corps.GetRequiredLevel();
			if (Mode.abs_me.force.level < requiredLevel)
			{
				string msg = String.Format( LangConf.GetText("text_guide_cannot_start_corps_due_to_corps_required_level"), requiredLevel );
				if( guide )
				{
					Util.AddGuidePanel( msg, "order_OP" );
				}
				return false;
			}

			if( ! CorpsHelper.IsOwnCorpsBuilding() )
			{
				if( guide )
				{
					Util.AddGuidePanel( "text_guide_cannot_start_corps_due_to_absence_of_building", "order_OP" );
				}
				return false;
			}

		}
		
		return true;
	}
	
	// Coalition 버튼
	private void OnClickCorpsMode()
	{
		if( ! check_coalition() ) return;
		
		// 좌측 하단 이미지.
		Util.StartCoroutine( Helper.Combatmode.ModeDescDisplayer("coalition") );
		
		BuildingCommand.Popup_Corps();
	}
	
	// 이지모드 버튼.
	private void OnClickCampaignEasy()
	{
		// SelectMapById finds the operation's index again; SelectMap rebuilds only when the
		// difficulty actually changed.
		SetDifficulty(true);
		SelectMapById( mOperationType, true );
	}
	
	// 하드모드 버튼.
	private void OnClickCampaignHard()
	{
		// When hard mode is not yet allowed, SetDifficulty keeps easy and the player gets a
		// message instead.
		SetDifficulty(false);
		SelectMapById( mOperationType, true );
		if (!CanShowHard())
		{
			string msg = LangConf.GetText("cannot_elite_operation");
			View.Modal.ShowSimpleAsk(msg, string.Empty, string.Empty, null, null);
		}
	}
	
	/// <summary>
	/// Returns without change when the id is not in allOperations.
	/// </summary>
	public void SelectMapById(string id, bool forced)
	{
		int index = 1;
		foreach(var itr in allOperations)
		{
			if(itr.id == id)
			{
				SelectMap(id, index);
				return;
			}
			++index;
		}
	}
	
	private void SetDifficulty(bool is_easy)
	{
		// Hard is accepted only when CanShowHard allows it; otherwise easy is forced.
		isEasy = CanShowHard() ? is_easy : true;
		NGUITools.SetActive(easyIcon.gameObject, isEasy);
		NGUITools.SetActive(hardIcon.gameObject, !isEasy);
	}
	
	/// <summary>
	/// Looks at the current operation's hard-difficulty info: with the server's
	/// elite_combat_check_clear flag it must be cleared, otherwise only open. False while no
	/// operation is selected.
	/// </summary>
	private bool CanShowHard()
	{
		if (string.IsNullOrEmpty(mOperationType) == false)
		{
			var opInfo = OperationHelper.GetOperationInfo(mOperationType, false);
			if (opInfo != null)
			{
				if (Util_ServerValue.elite_combat_check_clear)
				{
					return opInfo.isClear;
				}
				else return opInfo.isOpen;
			}
		}
		return false;
	}
#endregion
	
#region 도시명.
	/// <summary>
	/// Update rewrites the label every frame, so it shows the totals from the latest rebuild, e.g.
	/// "12/30".
	/// </summary>
	private void update_clearCount()
	{
		int cur = CurclearCount;
		int max = MaxclearCount;
		
		clearCount.text = cur + "/" + max;
	}
	
	private void ClearCityNames()
	{
		foreach (var itr in nameSprites)
		{
			itr.transform.parent = null;
			UnityEngine.Object.Destroy(itr);
		}
		nameSprites.Clear();
	}
	
	void Update()
	{
		update_clearCount();
	}
	
	/// <summary>
	/// Reads town name positions from a text resource. A line starting with '&lt;' whose second
	/// token equals the current operation starts its section, and a line starting with '&gt;' ends
	/// it; each line in between with at least three tokens reads "x y spriteName", e.g. "120 340
	/// town_a". The atlas follows the current language with English as fallback, and the sprite is
	/// scaled to its atlas size times mainScale.
	/// </summary>
	private void AddCityLabels()
	{
		var posDataTextAsset = Resources.Load("Test/operationmap_cityname/city_name_pos") as TextAsset;
		
		if (posDataTextAsset != null)
		{
			string[] lines = posDataTextAsset.text.Split('\n');
			
			bool found = false;
			foreach (string line in lines)
			{
				string trimmedLine = line.Trim();
				int tagLeft = trimmedLine.IndexOf('<');
				int tagRight = trimmedLine.IndexOf('>');
				if (tagLeft == 0)
				{
					string[] tokens = trimmedLine.Split(' ');
					if (tokens.Length == 2 && mOperationType == tokens[1])
					{
						found = true;
						continue;
					}
				}
				
				if (found && tagRight == 0) break;
				if (!found) continue;
				
				string[] elemTokens = trimmedLine.Split(' ');
				if (elemTokens.Length >= 3)
				{
					GameObject go = AddPrefab(combatGroupView, cityNamePrefab, elemTokens[2]);
					if (go != null)
					{
						UISprite sprite = go.GetComponent<UISprite>();
						string language = Localization.instance.currentLanguage;
						if (language == "L_Korean")
						{							
							sprite.atlas = koreanTownNameAtlas;
						}
						else if (language == "L_English")
						{
							sprite.atlas = englishTownNameAtlas;
						}
	                    else if (language == "L_Chinese")
	                    {
	                        sprite.atlas = taiwanTownNameAtlas;
	                    }
						else
						{
							sprite.atlas = englishTownNameAtlas;
						}
						
						sprite.spriteName = elemTokens[2];
						go.transform.localPosition = GetPosInMap(float.Parse(elemTokens[0]), float.Parse(elemTokens[1]));
						Vector3 spriteScale = new Vector3();
						spriteScale.x = sprite.GetAtlasSprite().outer.width * mainScale;
						spriteScale.y = sprite.GetAtlasSprite().outer.height * mainScale;
						spriteScale.z = 1.0f;
						go.transform.localScale = spriteScale;
						nameSprites.Add(go);
					}
				}
			}
		}
	}
#endregion
	
#region Trail(x)
	/// <summary>
	/// Detaching after the destroy calls removes the old trails from the hierarchy at once, since
	/// Destroy only takes effect at frame end.
	/// </summary>
	private void ClearTrails()
	{
		for (int i = 0; i < trailPanel.transform.childCount; ++i)
		{ 
			Transform child = trailPanel.transform.GetChild(i);
			Destroy(child.gameObject);
		}
		trailPanel.transform.DetachChildren();
	}
	
	/// <summary>
	/// Needs at least two points and returns null otherwise; points are converted with GetPosInMap
	/// and lowered 0.1 in z so the trail sits apart from the map. The mesh width is 5 times
	/// mainScale.
	/// </summary>
	private GameObject CreateTrails(Vector2[] trailPositions, Color c)
	{
		if(trailPositions != null && trailPositions.Length > 1)
		{
			Vector3[] positions = new Vector3[trailPositions.Length];
			for (int i = 0; i < trailPositions.Length; ++i)
			{
				positions[i] = GetPosInMap(trailPositions[i].x, trailPositions[i].y);
				positions[i].z -= 0.1f;
				
			}
			
			GameObject go = UnityEngine.Object.Instantiate(trailPrefab) as GameObject;
			go.GetComponent<MeshFilter>().mesh = MeshUtil.CreateTrailMesh(positions, c, 5.0f * mainScale, 0.05f / mainScale);
			go.transform.parent = trailPanel.transform;
			go.transform.localPosition = trailPrefab.transform.localPosition;
			go.transform.localScale = trailPrefab.transform.localScale;
			return go;
		}
		return null;
	}
#endregion
}
