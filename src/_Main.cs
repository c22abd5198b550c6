/*
 * Runs the whole client from one scene: startup, login, and switching between a basecamp view and
 * a battlefield view by swapping camera groups, root components, prefab instances and UI widgets
 * instead of loading new scenes. Start sets up the UI camera and then calls StartProc, which
 * publishes this object and its serialized groups through WarcloudApp statics and starts the
 * splash and loading coroutines; loading waits for RPC metadata, then the asset-bundle dialog,
 * then shows the login dialog. Basecamp entry goes through CO_ReloadBasecamp, ClearBasecamp,
 * LoadBasecamp and LoadBasecampUI, and battle entry through CO_LoadBattlefield, LoadBattlefield
 * and LoadBattlefieldUI. WarcloudApp.loadedLevelName is the shared state that ResetCamera,
 * ResetRootComponent, isBasecamp and isBattle all read. A static asset-bundle registry keyed by
 * type string and a static play-time counter advanced in Update are also kept here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class _Main : UI.ScriptBase
{
	/// <summary>
	/// Length of one play-time tick in seconds; Update adds one to the play count for every 60
	/// seconds of accumulated frame time.
	/// </summary>
	public const float	_game_play_check_interval = 60.0f;
	
	/// <summary>
	/// Within this class only ServerLogin (StartProc), LoadBasecamp (EnterBasecampStart) and InGame
	/// (EnterBasecampComplete) are assigned; InGame gates pinch zoom in FixedUpdate and the
	/// basecamp loading panel.
	/// </summary>
	public enum Phase
	{
		PMangLogin,
		KakaoLogin,
		Title,
		ServerLogin,
		LoadBasecamp,
		InGame
	}
	
	/// <summary>
	/// Plain pass-through to mPhase; other code in this file reads and writes it through
	/// WarcloudApp.Main.Script.phase.
	/// </summary>
	public Phase phase
	{
		get
		{
			return mPhase;
		}
		
		set
		{
			mPhase = value;
		}
	}
	
	private Phase mPhase;
	public GameObject	uiCameraObject;
	
	public GameObject	RPCClientOwner;
	public GameObject	Cursor;
	public UIState		uiState;
	
	/// <summary>
	/// Set by LoadBattlefield before its early return, so LoadBattlefieldUI and CO_LoadBattlefield
	/// see the latest issue even when the battlefield is not rebuilt.
	/// </summary>
	public UT.CombatIssue combatIssue;
	public _CommonObjects		Common;
	public _FontObjects			FontObject;
	
	public _BasecampObjects		Basecamp;
	public _BattlefieldObjects	Battlefield;

	public GameObject			DebugConsolePrefab;
	private dialog_debug_console debugConsole;
	
	public enum NationAtlas
	{
		Building,
		MAX
	}
	
	/// <summary>
	/// Lazily filled caches behind the atlas properties below; each is loaded on first read and
	/// then reused.
	/// </summary>
	private UIAtlas	mAtlasBasecamp;
	private UIAtlas mAtlasBuilding;
	private UIAtlas mAtlasNPC;
	private UIAtlas mAtlasRank;
	private UIAtlas mAtlasUIUnits;
	
	private tk2dSpriteCollectionData mCollectionNPC;
	
	[HideInInspector]
	public tk2dSpriteCollectionData atlasBuildingCommon;
	
	/// <summary>
	/// One-slot arrays per nation; LoadBuildingAtlas fills the slot for the player's nationality
	/// and nulls the other, so at most one of the two holds a collection afterwards.
	/// </summary>
	[HideInInspector]
	public tk2dSpriteCollectionData[] atlasUS = new tk2dSpriteCollectionData[1];
	[HideInInspector]
	public tk2dSpriteCollectionData[] atlasGER = new tk2dSpriteCollectionData[1];
	
	/// <summary>
	/// Local positions of the two camera groups, captured in Start before any ResetCamera call
	/// moves them, and written back at the end of each ResetCamera branch.
	/// </summary>
	private Vector3 basecampCameraPos;
	private Vector3 battlefieldCameraPos;
	
	private float blockToggleConsoleTime;
	private GameObject genericEventHandler;
	
	 /// <summary>
	 /// Static, so registered bundles outlive this component; the key is a type string such as
	 /// "anim", which collectionNPC and LoadBuildingAtlas read.
	 /// </summary>
	 private static Dictionary<string, AssetBundle> assets = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Returns null for an unregistered key instead of throwing, whereas LoadBuildingAtlas indexes
	/// the dictionary directly and gets a KeyNotFoundException for a missing key.
	/// </summary>
	public static AssetBundle GetAsset(string type)
    {
		AssetBundle ret;
		if (assets.TryGetValue(type, out ret))
		{
			return ret;
		}

        return null;
    }

	/// <summary>
	/// Dictionary.Add throws ArgumentException on a duplicate key, so each type string can be
	/// registered only once until UnloadAllAssets clears the registry.
	/// </summary>
	public static void AddAsset(string type, AssetBundle ab)
    {
		assets.Add(type, ab);
	}

	/// <summary>
	/// Unload(true) also destroys objects already loaded from each bundle; the registry is then
	/// emptied so the same keys can be added again.
	/// </summary>
	public static void UnloadAllAssets()
	{
		foreach(AssetBundle ab in assets.Values)
		{
			ab.Unload(true);
		}

		assets.Clear();
	}

	/// <summary>
	/// The prefab is loaded from Resources but never instantiated; it is read only to reach the
	/// atlas its UISprite references, and the result is cached in mAtlasBasecamp.
	/// </summary>
	public UIAtlas atlasBasecamp
	{
		get
		{
			if (mAtlasBasecamp == null)
			{
				GameObject go = (GameObject)Resources.Load("Prefabs/DummyForBasecampAtlas");
				mAtlasBasecamp = go.GetComponent<UISprite>().atlas;
			}

			return mAtlasBasecamp;
		}
	}

	public UIAtlas atlasBuilding
	{
		get
		{
			if (mAtlasBuilding == null)
			{
				GameObject go = (GameObject)Resources.Load("Prefabs/DummyForBuildingAtlas");
				mAtlasBuilding = go.GetComponent<UISprite>().atlas;
			}

			return mAtlasBuilding;
		}
	}

	public UIAtlas atlasUIUnits
	{
		get
		{
			if (mAtlasUIUnits == null)
			{
				GameObject go = (GameObject)Resources.Load("Prefabs/ui_units_dummy");
				mAtlasUIUnits = go.GetComponent<UISprite>().atlas;
			}
			
			return mAtlasUIUnits;
		}
	}

	public UIAtlas atlasNPC
	{
		get
		{
			if (mAtlasNPC == null)
			{
				GameObject go = (GameObject)Resources.Load("Prefabs/DummyForNPCAtlas");
				mAtlasNPC = go.GetComponent<UISprite>().atlas;
			}
			
			return mAtlasNPC;
		}
	}

	public UIAtlas atlasRank
	{
		get
		{
			if (mAtlasRank == null)
			{
				GameObject go = (GameObject)Resources.Load("Prefabs/DummyForRankAtlas");
				mAtlasRank = go.GetComponent<UISprite>().atlas;
			}
			
			return mAtlasRank;
		}
	}

	/// <summary>
	/// Unlike the atlas getters, this loads from the "anim" asset bundle, so that bundle must be
	/// registered through AddAsset before the first read.
	/// </summary>
	public tk2dSpriteCollectionData collectionNPC
	{
		get
		{
			if (mCollectionNPC == null)
			{
				GameObject go = GetAsset("anim").Load("DummyNPC") as GameObject;
				mCollectionNPC = go.GetComponent<tk2dSprite>().collection;
			}
			
			return mCollectionNPC;
		}
	}

	/// <summary>
	/// Holds the UI camera's own clear flags while Start forces a white solid-colour clear for the
	/// splash; ShowSplash restores this value afterwards.
	/// </summary>
	CameraClearFlags			uiCamClearFlag = CameraClearFlags.Depth;

	/// <summary>
	/// Runs as a coroutine, yielding one frame between the setup steps; StartProc runs only after
	/// the camera group positions have been captured.
	/// </summary>
	IEnumerator Start ()
	{
		Camera uiCam = uiCameraObject.GetComponent<Camera>();
		if(uiCam != null)
		{
			uiCamClearFlag = uiCam.clearFlags;
			uiCam.clearFlags = CameraClearFlags.Color;
			uiCam.backgroundColor = Color.white;
		}

		// Muted with the "MainStart" label; ShowSplash unmutes once the splash has gone and an RPC
		// client exists.
		SFXTable.SetMute(true, "MainStart");

		CrittercismConfig config = new CrittercismConfig();
		config.SetLogcatReportingEnabled(true);
		config.SetCustomVersionName(Version.version);
		
		CrittercismAndroid.Init("YOUR_CRITTERCISM_APP_ID", config);

		yield return null;

		GameObject ko = GameObject.Find("_Kochava Analytics");

		// Attaches EnmasseModule to the scene object found by name, so that object must already be
		// present in the scene when Start runs.
		ko.AddComponent<EnmasseModule>();

		yield return null;
		
		DebugHelper.CheckClearDump();

		yield return null;
		
		basecampCameraPos = Basecamp.Cameras.groupObject.transform.localPosition;
		battlefieldCameraPos = Battlefield.Cameras.groupObject.transform.localPosition;

		StartProc();

		BaseExternalAPICaller.Initialize(); // 원스토어 결제 처리를 위한 외부 API 초기화

		yield return null;
	}
	
	/// <summary>
	/// Order matters: the WarcloudApp statics must be set before ShowSplash and CO_StartLoading,
	/// which add children to WarcloudApp.UICam.mainObject, and languages must be loaded before
	/// CheckDefaultLanguage reads them. StartCoroutine runs ShowSplash up to its first yield before
	/// uiState is created, and that stretch touches only WarcloudApp.UICam.
	/// </summary>
	public void StartProc()
	{
		// Container for tooltips: a depth-pass UIPanel on the "sky" layer parented to this object
		// and handed to _MainObject as its third argument.
		GameObject tooltips = new GameObject();
		tooltips.transform.localPosition = Vector3.zero;
		tooltips.transform.localScale = Vector3.one;
		tooltips.transform.parent = gameObject.transform;
		
		UIPanel panel = tooltips.AddComponent<UIPanel>();
		tooltips.layer = LayerMask.NameToLayer("sky");
		tooltips.name = "Tooltips";
		panel.depthPass = true;
		mPhase = Phase.ServerLogin;
		
		WarcloudApp.Main	= new _MainObject(gameObject, this, tooltips);
		WarcloudApp.UICam	= new _UICameraObjects(uiCameraObject);
		WarcloudApp.Common	= Common;
		WarcloudApp.FONT	= FontObject;
		WarcloudApp.BC		= Basecamp;
		WarcloudApp.BF		= Battlefield;

		InitLocalizationLanguage();
		
		CheckDefaultLanguage();

		UIHelper.ChangeLanguage(Localization.instance.currentLanguage);
		
		StartCoroutine(ShowSplash());

		uiState = new UIState();
		StartCoroutine(CO_StartLoading());
	}

	/// <summary>
	/// Loads each listed name from Resources under "Text/" into the slot with the same index, then
	/// makes the first listed name the current language.
	/// </summary>
	private void InitLocalizationLanguage()
	{
		string[] languages = new string[] {
			"L_English",
		};

		TextAsset[] languageAssets = new TextAsset[languages.Length];

		var i = 0;

		foreach (string language in languages)
		{
			TextAsset asset = (TextAsset)Resources.Load("Text/" + language);
			languageAssets[i++] = asset;
		}

		Localization.instance.languages = languageAssets;
		Localization.instance.currentLanguage = languages[0];
	}

	/// <summary>
	/// Writes the "Language" preference only when none is stored yet: "L_English" if an asset with
	/// that name was loaded, otherwise the name of the first loaded asset. With the single
	/// "L_English" entry it stores "L_English". It does not change Localization's current language.
	/// </summary>
	public void CheckDefaultLanguage()
	{
		if (!PlayerPrefs.HasKey("Language"))
		{
			var defaultLang = "L_English";

			bool exist = false;
			foreach(TextAsset lang in Localization.instance.languages)
			{
				if(lang.name == defaultLang)
				{
					exist = true;
					break;
				}
			}
			
			if(!exist)
				defaultLang = Localization.instance.languages[0].name;
			
			PlayerPrefs.SetString("Language", defaultLang);
		}
	}
	
	/// <summary>
	/// Adds the splash panel, then waits in turn for the splash to finish and for an RPC client,
	/// unmutes sound, waits for any asset-bundle dialog to close, restores the UI camera's clear
	/// flags and finally creates the loading-wait object.
	/// </summary>
	IEnumerator ShowSplash()
	{
		GameObject prefab = (GameObject)Resources.Load("Prefabs_UI/splash_panel");
		NGUITools.AddChild(WarcloudApp.UICam.mainObject, prefab);

		yield return null;

		Util.isBeforeSplash = false;

		while (Util.IsShowSplash())
			yield return null;

		while (Util.RPC == null)
			yield return null;

        while (Util.RPC == null)
			yield return null;
		
		SFXTable.SetMute(false, "ShowSplash");
	
		// The null check covers the case where no loading-wait object exists yet; in this class it
		// is created only by CreateLoadingWait at the end of this coroutine.
		if (WarcloudApp.Common.LoadingWait != null)
		{
			_modal_loading_wait comp = WarcloudApp.Common.LoadingWait.GetComponent<_modal_loading_wait>();
			if (comp != null)
			{
				comp.SetForSplash(false);
			}
		}

		// LoadAssetBundle 결과 창이 남아 있는 경우 기다림
		while (true)
		{
			// "assetbundle_load" is the dialog tag that CO_LoadAssetBundle and CO_ReloadBasecamp
			// also poll; the loop checks once per frame until no such dialog is found.
			ObjectTag ot = ObjectTag.Find(ObjectType.Dialog, "assetbundle_load");
			if (ot == null)
			{
				break;
			}
			yield return null;
		}

		while (true)
		{
			ObjectTag ot = ObjectTag.Find(ObjectType.Dialog, "assetbundle_load");
			if (ot == null)
            {
                break;
            }
			yield return null;
		}

		// Restores the clear flags saved in Start, ending the white background used during the
		// splash.
		Camera uiCam = uiCameraObject.GetComponent<Camera>();

		if (uiCam != null)
		{
			uiCam.clearFlags = uiCamClearFlag;
		}

		CreateLoadingWait();
	}

	/// <summary>
	/// Started from CO_StartLoading after metadata is loaded: waits for the splash, adds the
	/// asset-bundle dialog, polls each frame until it is gone, then shows the login dialog as a
	/// first login.
	/// </summary>
	IEnumerator CO_LoadAssetBundle()
	{
		while (Util.IsShowSplash())
			yield return null;

		GameObject prefab = (GameObject)Resources.Load("Prefabs_UI/load_assetbundle_dialog");
		NGUITools.AddChild(WarcloudApp.UICam.mainObject, prefab);
		
		yield return null;
		
		while (true)
		{
			ObjectTag ot = ObjectTag.Find(ObjectType.Dialog, "assetbundle_load");
			if (ot == null)
			{
				break;
			}
			yield return null;
		}

		ShowLoginDialog(true);
		
		yield return null;
	}

	/// <summary>
	/// Brings the client back to a login state: closes dialogs, resets static state, clears WJson,
	/// sets the level name to "Login", switches cameras so neither scene group is active, shows the
	/// login dialog and frees memory. A firstLogin of false also opens the login panel at once.
	/// </summary>
	public void ShowLoginDialog(bool firstLogin)
	{
		ResetUI();
		ResetStaticVariables();

		WJson.ResetAll();
		LoadLogin();
		SetLoginCamera();
		_ShowFacebookLoginDialog(firstLogin);

		ClearMemory();
	}

	void ResetUI()
	{
		Helper.View.Modal.CloseLoadingDialogs();
		ObjectTag.DestroyObject(ObjectType.Dialog, "nationality");
	}

	/// <summary>
	/// Resets static state across many systems; Mode.SetMyBasecamp runs right after
	/// Mode.ResetStatic so the mode starts from the player's own basecamp.
	/// </summary>
	void ResetStaticVariables()
	{
		Helper.View.ResetLoadForceFlag();

		Helper.Net.ClearStaticQueue();

		BuildingControl.ResetStatic();
		UnitControl.ResetStatic();

		Util_ServerValue.ResetStatic();

		DebugHelper.Reset();

		Mode.ResetStatic();
		Mode.SetMyBasecamp();

		AccountConfig.Reset();

		ranking_dialog.Reset();

		UI.FriendHandler.ClearLastIndex();
		UI.FriendHandler.ResetSearchedNeighbors();

		_modal_cash_charge_Anchor.cashChargeInProgress = false;
		WarstoryBillingGuard.SessionExpired = false;
        
		// must wait for getting metadata
		StartCoroutine(CO_ResetStaticVariablesFromMeta());
	}

	/// <summary>
	/// Resets ContentsConfig and ContentsValue only once an RPC client exists and its metadata is
	/// loaded. If both already hold when StartCoroutine is called, the resets run immediately
	/// inside ResetStaticVariables, before any yield.
	/// </summary>
	IEnumerator CO_ResetStaticVariablesFromMeta()
	{
		while (Util.RPC == null)
			yield return null;

		while (!Util.RPC.metadata_loaded)
		{
			yield return null;
		}

		ContentsConfig.Reset();
		ContentsValue.Reset();
	}
	/// <summary>
	/// Cleared by RequestFacebookSetup and set by OnInitComplete once FB.Init calls back.
	/// </summary>
	public static bool isFBInit = false;
	/// <summary>
	/// The dialog object is created once and cached in Common.LoginDialog; Init runs on every call,
	/// and the dialog and its Panel_Login are then shown and activated.
	/// </summary>
	public void _ShowFacebookLoginDialog(bool firstLogin)
	{
		if (Common.LoginDialog == null)
		{
			Common.LoginDialog = NGUITools.AddChild(WarcloudApp.UICam.mainObject, Common.FacebookLoginDialogPrefab);
			Common.LoginDialog.name = "modal_login_facebook";
		}

		_modal_login_facebook loginDialog = Common.LoginDialog.GetComponent<_modal_login_facebook>();
		loginDialog.Init();

		if (!firstLogin)
		{
			loginDialog.ShowLoginPanel(true);
		}

		UIHelper.ShowByLayer(Common.LoginDialog, true);

		NGUITools.SetActive(Common.LoginDialog,                                 true);
		NGUITools.SetActive(loginDialog.Panel_Login.gameObject,                 true);

		Debug.Log("do something here for facebook login");
	}

	/// <summary>
	/// Hides the loading wait only when the login dialog carries a _modal_login_facebook component.
	/// </summary>
	public void CompleteLoadMeta()
	{
		_modal_login_facebook loginDialog = WarcloudApp.Common.LoginDialog.GetComponent<_modal_login_facebook>();
		
		if (null != loginDialog)
		{
			Util.ShowLoadingWait(false);
		}
	}

	/// <summary>
	/// Clears isFBInit and starts FB.Init with this class's callbacks; the msg argument is not
	/// read.
	/// </summary>
	public void RequestFacebookSetup(string msg)
    {
        isFBInit = false;
		FB.Init(OnInitComplete, OnHideUnity, null);
    }

    /// <summary>
    /// Logs the login state and user id, then marks initialization complete.
    /// </summary>
    void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);

        if (FB.IsLoggedIn)
        {
            Debug.Log("FB.UserID " + FB.UserId);
        }
        isFBInit = true;
    }

    void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }
	/// <summary>
	/// Waits one frame, shows the loading wait only when no splash is up, starts FB setup, adds the
	/// RPC client, initializes Util, then blocks until metadata is loaded before running
	/// CO_LoadAssetBundle to completion.
	/// </summary>
	IEnumerator CO_StartLoading()
	{
		yield return null;

		if (!Util.IsShowSplash()){
			Util.ShowLoadingWait(true);
		}

        RequestFacebookSetup("kakao");
		RPCClientOwner.AddComponent<RPCClient>();

		Util.Initialize();
		Util.CreateTextures();
		Util.InitZeroGround();

		// Reads Util.RPC right after the RPCClient component is added and Util is initialized.
		while (!Util.RPC.metadata_loaded)
			yield return null;

		yield return StartCoroutine(CO_LoadAssetBundle());
	}

	void OnApplicationFocus(bool focus)
	{
	}

	/// <summary>
	/// A pause records the time and marks FocusOut. On resume from FocusOut the state becomes
	/// FocusIn, and a relogin starts only if the pause lasted at least reconnectFocusOutTime. With
	/// the default 2400 s, a 2500 s pause relogins and a 100 s pause does not; resuming without an
	/// earlier pause does nothing.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		Log.Print ("pause:" + pause);
		
		bool isFocus = !pause;
		
		if (!isFocus)
		{
			mFocusState = FocusState.FocusOut;
			focusChangeTime = Time.realtimeSinceStartup;
		}
		else if (isFocus && mFocusState == FocusState.FocusOut)
		{
			mFocusState = FocusState.FocusIn;
			
			float timespan = Time.realtimeSinceStartup - focusChangeTime;
			
			if (timespan >= reconnectFocusOutTime)
			{
				Helper.View.Modal.ReloginProcess(false);
			}
		}
	}

	private enum FocusState
	{
		None,
		FocusOut,
		FocusIn
	}

	private FocusState mFocusState;
	private float focusChangeTime;

	/// <summary>
	/// Seconds of pause before resuming forces a relogin; 2400 s is 40 minutes, and the value can
	/// be changed in the inspector.
	/// </summary>
	public float reconnectFocusOutTime = 2400f;

	void OnDestroy()
	{
		ClearPrefabs();
	}

	/** !!
	 * 현재 게임의 시간을 측정한다. 접속중인 상태에서 게임상의 이벤트로 인해 발생한 로딩 화면 등의 시간도 고려되지 않는다.
	 * 단, 일정 시간 경과가 없으면 현재 진행중인 게임 시간을 기록하던 값을 폐기한다.
	 * resetTimer가 true일 경우 Network Latency로 인한 플레이시간만을 기록하게 되므로
	 * 추후 별도의 처리 방법을 찾아볼 필요가 있음.
	 */
	private static float _game_play_check_timer = 0;
	/// <summary>
	/// Number of play-time ticks counted since the last reset; shared statically with the timer
	/// above.
	/// </summary>
	private static int	 _game_play_check_count = 0;

	/// <summary>
	/// Always zeroes the tick count; the partial timer is zeroed only when resetTimer is true, so
	/// passing false keeps progress toward the next tick.
	/// </summary>
	public static void ResetGamePlayTimer(bool resetTimer)
	{
		_game_play_check_count = 0;
		
		if (resetTimer)
		{
			_game_play_check_timer = 0;
		}
	}
	
	public static int GetGamePlayCount()
	{
		return _game_play_check_count;
	}

	/// <summary>
	/// World-space rectangle the UI camera shows, recomputed each frame by UpdateScreenSize.
	/// </summary>
	private Rect mUIRect = new Rect();
	
	public Rect uiRect
	{
		get
		{
			return mUIRect;
		}
	}
	
	/// <summary>
	/// Starts empty, so the first Update frame only records the language and never broadcasts a
	/// change.
	/// </summary>
	private string prevLang = string.Empty;

	/// <summary>
	/// Maps the screen corners (0,0) and (width,height) through the UI camera, then uses Min and
	/// Max per axis so width and height come out non-negative even if an axis is flipped. Corners
	/// mapping to (-1,-0.5) and (1,0.5) give x -1, y -0.5, width 2, height 1.
	/// </summary>
	private void UpdateScreenSize()
	{
		if (WarcloudApp.UICam == null)
		{
			return;
		}
		
		Vector3 min = new Vector3(0.0f, 0.0f);
		Vector3 max = new Vector3(Screen.width, Screen.height);
		Vector3 worldOfMax = WarcloudApp.UICam.uiCamera.camera.ScreenToWorldPoint(max);
		Vector3 worldOfMin = WarcloudApp.UICam.uiCamera.camera.ScreenToWorldPoint(min);	
		
		float minX = Mathf.Min(worldOfMin.x, worldOfMax.x);
		float maxX = Mathf.Max(worldOfMin.x, worldOfMax.x);
		float minY = Mathf.Min(worldOfMin.y, worldOfMax.y);
		float maxY = Mathf.Max(worldOfMin.y, worldOfMax.y);
		
		mUIRect.Set(minX, minY, maxX - minX, maxY - minY);
	}

	void Update()
	{
		UpdateScreenSize();

		// The timer advances only while an RPC client and the player's force data exist; otherwise
		// both timer and count are reset every frame.
		if (Util.RPC != null && Mode.abs_me != null && Mode.abs_me.force != null)
		{
			_game_play_check_timer += Time.deltaTime;
			
			if (_game_play_check_timer > _game_play_check_interval)
			{
				// Subtracting keeps the overshoot, so 60.02 s leaves 0.02 s. Only one tick is
				// counted per frame: a timer of 150 s ticks once to 90 s, and the next frame ticks
				// again.
				_game_play_check_timer -= _game_play_check_interval;
				
				++ _game_play_check_count;
				
				ObjectTag.SendMessage(ObjectType.ListItem, "accum-playtime", "OnPlayTimeCounted");
				
				// The count is not reset here, so once it reaches the threshold a send happens on
				// each later tick until ResetGamePlayTimer zeroes it. With a threshold of 5, sends
				// happen at ticks 5, 6, 7 and so on.
				if (_game_play_check_count >= ContentsConfig.playtime_send_interval)
				{
					Util.SendPlayTimeCount();
				}
			}
		}
		else
		{
			ResetGamePlayTimer(true);
		}

		// Escape, which is also the Android back button, opens the exit dialog except when the map
		// editor is on.
		if (Input.GetKeyDown(KeyCode.Escape) && !DebugConfig.isMapEditor)
		{
			Helper.View.Modal.ShowExitDialog();
		}
		
		string currentLang = Localization.instance.currentLanguage;

		// A language change is detected by comparing with the previous frame; OnLocalize is
		// broadcast to this object and its children, and the common tooltip is refreshed only in
		// the basecamp while it exists and is inactive.
		if(!String.IsNullOrEmpty(prevLang) && currentLang != prevLang) 
		{
			BroadcastMessage("OnLocalize",  Localization.instance, SendMessageOptions.DontRequireReceiver);
			
			if(isBasecamp && UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip != null && 
			   !UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip.gameObject.activeInHierarchy) 
			{
				UI.TooltipHelper.CommonTooltip.RefreshText();
			}
		}
		
		prevLang = currentLang;
	}

	void FixedUpdate()
	{
		// The pinch zoom is only tried while both touches are held down, so frames where a finger
		// begins or lifts do not zoom.
		if (phase == Phase.InGame && WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.DragMap) && Input.touchCount == 2)
		{
			Touch touch = Input.GetTouch(0);
			
			if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				if (Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
				{
					ProcessPinchZoom();
				}
			}
		}
		
		Picking();
	}
	
	void SetLoginCamera()
	{
		ResetCamera("Login");
	}

	/// <summary>
	/// Activates only the camera group whose name matches, so "Login" leaves both off. The
	/// DragCamera is destroyed and re-added so no drag state carries over. Destroy is deferred to
	/// the end of the frame, so the old and new components exist together until then. The UI
	/// AudioListener is enabled only for "Login".
	/// </summary>
	void ResetCamera(string _name)
	{
		if (DebugHelper.enableLog)
			Debug.Log("================ ResetCamera : " + _name);

		Util.SetActiveRecursively(Basecamp.Cameras.groupObject, _name == "Basecamp");
		Util.SetActiveRecursively(Battlefield.Cameras.groupObject, _name == "Battlefield");

		if ("Basecamp" == _name)
		{
			Destroy(Basecamp.Cameras.groupObject.GetComponent<DragCamera>());
			DragCamera dragCam = Basecamp.Cameras.groupObject.AddComponent<DragCamera>();

			Destroy(Battlefield.Cameras.groupObject.GetComponent<DragCamera>());
			Destroy(Battlefield.Cameras.groupObject.GetComponent<UnitDragScene>());
			Destroy(Battlefield.Cameras.groupObject.GetComponent<Scene_Dark>());

			WarcloudApp.Cam = Basecamp.Cameras;
			WarcloudApp.Cam.Sync();
			dragCam.Sync();

			Util.UpdateBasecampBoundary(dragCam);
			
			Basecamp.Cameras.groupObject.transform.localPosition = basecampCameraPos;
		}
		else
		if ("Battlefield" == _name)
		{
			Destroy(Battlefield.Cameras.groupObject.GetComponent<DragCamera>());
			Destroy(Battlefield.Cameras.groupObject.GetComponent<UnitDragScene>());
			Destroy(Battlefield.Cameras.groupObject.GetComponent<SpringPanel>());

			// Temporary position while the new DragCamera is added and synced; the position
			// captured in Start is written back a few lines below.
			Battlefield.Cameras.groupObject.transform.localPosition = new Vector3(0, -900f, -1600f);
			DragCamera dragCam = Battlefield.Cameras.groupObject.AddComponent<DragCamera>();

			WarcloudApp.Cam = Battlefield.Cameras;
			WarcloudApp.Cam.Sync();
			dragCam.Sync();

			Rect boundary = Util.DefaultBattleBoundary;
			dragCam.SetBoundary(boundary);
			
			Battlefield.Cameras.groupObject.transform.localPosition = battlefieldCameraPos;
			
			// The battlefield camera group must carry a BattleCameraZoom; its original zoom is
			// reset on every battlefield entry before the optional fullscreen zoom-out.
			BattleCameraZoom bcz = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();

			// 전장 시작시 다시 초기화
			bcz.ResetOrgZoom();

			// 전장 맵의 사이즈가 충분히 큰 경우, 초기 줌아웃 크기를 세팅
			bool enoughMap = Util.IsEnoughBattleFullscreenSize();

			if (enoughMap)
			{
				Util.FitBattleCameraCustomZoom(BattleCameraZoom.MaxZoomCenter);
			}
		}
		
		AudioListener listener = WarcloudApp.UICam.mainObject.GetComponent<AudioListener>();
		
		if (null != listener)
		{
			listener.enabled = "Login" == _name;
		}
		
		SFXInfo.ResetAudioListener();
	}
	
	/// <summary>
	/// Removes both core scripts, forces a collection, then adds only the one matching the name and
	/// publishes it through WarcloudApp; the other side's CoreScript becomes null, and for "Login"
	/// both do. Because Destroy is deferred, an old and a new script of the same type can coexist
	/// until the frame ends.
	/// </summary>
	void ResetRootComponent(string _name)
	{
		if (DebugHelper.enableLog)
			Debug.Log("================ ResetRootComponent : " + _name);

		WarcloudBasecamp basecamp = gameObject.GetComponent<WarcloudBasecamp>();
		WarcloudBattlefield battlefield = gameObject.GetComponent<WarcloudBattlefield>();

		if(basecamp != null)
		{
			Destroy(basecamp);
		}

		if(battlefield != null)
		{
			Destroy(battlefield);
		}

		System.GC.Collect();

		wbc = (_name == "Basecamp") ? gameObject.AddComponent<WarcloudBasecamp>() : null;
        wbf = (_name == "Battlefield") ? gameObject.AddComponent<WarcloudBattlefield>() : null;

		WarcloudApp.BC.CoreScript = wbc;
		WarcloudApp.BF.CoreScript = wbf;
	}

	WarcloudBasecamp	 wbc;
	WarcloudBattlefield  wbf;
	
	/** NGUI 객체를 생성하여 붙인다.	
	 * */
	public GameObject CreateObject(GameObject _prefab, string _name)
	{
		return CreateObject(gameObject, _prefab, _name);
	}
	
	/// <summary>
	/// Delegates creation to UI.ControlCenter with AddPrefab as the instantiation callback; the
	/// overload above uses this object as the parent.
	/// </summary>
	public GameObject CreateObject(GameObject parent, GameObject _prefab, string _name)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, parent, _prefab, _name);
	}

	/// <summary>
	/// Instantiates the loading-wait prefab under the UI root and pushes it to world z -300.
	/// </summary>
	void CreateLoadingWait()
	{
		Common.LoadingWait = NGUITools.AddChild(WarcloudApp.UICam.mainObject, Common.LoadingWaitPrefab);
		Common.LoadingWait.name = "LoadingWait";
		
		Vector3 pos = Common.LoadingWait.transform.position;
		pos.z = -300f;
		
		Common.LoadingWait.transform.position = pos;
	}

	/// <summary>
	/// The string forms of Stop and Start are used together, so a second call stops a reload
	/// already running and restarts it instead of running two at once.
	/// </summary>
	public void ReloadBasecamp()
	{
		StopCoroutine("CO_ReloadBasecamp");
		StartCoroutine("CO_ReloadBasecamp");
	}

	/// <summary>
	/// Waits for any asset-bundle dialog to close, then sets the basecamp camera to clear nothing
	/// for the frame in which the old basecamp is torn down, so that frame's previous image stays
	/// on screen. The saved flags are restored before the new basecamp and its UI are loaded.
	/// </summary>
	IEnumerator CO_ReloadBasecamp()
	{
		while (true)
		{
			ObjectTag ot = ObjectTag.Find(ObjectType.Dialog, "assetbundle_load");
			if (ot == null)
			{
				break;
			}
			yield return null;
		}
		
		Camera bcCam = Basecamp.Cameras.groupObject.camera;
		CameraClearFlags oldClearFlag = bcCam.clearFlags;
		bcCam.clearFlags = CameraClearFlags.Nothing;

		ShowLoadingSceneToBasecamp();

		ClearBasecamp();
		yield return null;

		bcCam.clearFlags = oldClearFlag;

		LoadBasecamp();
		LoadBasecampUI();

		ClearMemory();
	}

	/// <summary>
	/// Releases asset-bundle objects held by the basecamp and battlefield effects first, so that
	/// UnloadUnusedAssets can then find them unreferenced; the forced collection and finalizer wait
	/// follow.
	/// </summary>
	void ClearMemory()
	{
		WarcloudApp.BC.ClearAssetBundleObjects();
		WarcloudApp.BF.FX.ClearAssetBundleObjects();

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
	}

	public void ShowLoadingSceneToBasecamp()
	{
		ShowLoadingSceneToBasecamp(null);
	}

	/// <summary>
	/// Does nothing during the first tutorial battle, before the InGame phase, or while a loading
	/// panel is already recorded, which prevents duplicates. The very long showTime keeps the panel
	/// up until FadeOutLoadingPanel fades it. An empty or null text falls back to the localized
	/// default.
	/// </summary>
	public void ShowLoadingSceneToBasecamp(string _text)
	{
		// enable fade loading
		if(ContentsConfig.firstTutorialBattle) 
		{
			return;
		}

		if (WarcloudApp.Main.Script.phase == Phase.InGame && Basecamp.LoadingScene == null)
		{
			string text = !string.IsNullOrEmpty(_text) ? _text : LangConf.GetText("txt_loading_scene_to_basecamp");

			fade_title_panel fadePanel = Util.AddFadeLoadingPanel(text, null);

			if (fadePanel != null)
			{
				ObjectTag.Tagging(fadePanel.gameObject, ObjectType.Environment, "loading_basecamp");
				fadePanel.fadeInTime = 0.2f;
				fadePanel.showTime   = 999999f;
				fadePanel.StartFadeIn();

				Basecamp.LoadingScene = fadePanel.gameObject;
			}
		}
	}

	public void EnterBasecampStart()
	{
		WarcloudApp.Main.Script.phase = Phase.LoadBasecamp;
	}
	
	/// <summary>
	/// 건물 sprite 로딩 
	/// </summary>
	public void LoadBuildingAtlas()
	{
		GameObject go = assets["anim"].Load("DummyBuildingCommon") as GameObject;
		atlasBuildingCommon = go.GetComponent<tk2dSprite>().collection;

		if (Mode.me.force.nationality == "us")
		{
			atlasGER[0] = null;
			GameObject goUS = assets["anim"].Load("DummyBuildingUS") as GameObject;
			atlasUS[0] = goUS.GetComponent<tk2dSprite>().collection;
		}
		else
		{
			atlasUS[0] = null;
			GameObject goGER = assets["anim"].Load("DummyBuildingGER") as GameObject;

			atlasGER[0] = goGER.GetComponent<tk2dSprite>().collection;
		}
	}

	/// <summary>
	/// Starts a 0.5 s fade-out and drops the reference at once; the panel keeps fading on its own,
	/// and ShowLoadingSceneToBasecamp can create a new panel straight away.
	/// </summary>
	public void FadeOutLoadingPanel()
	{
		if (Basecamp.LoadingScene != null)
		{
			fade_title_panel fpt = Basecamp.LoadingScene.GetComponent<fade_title_panel>();
			if (fpt != null)
			{
				fpt.fadeOutTime = 0.5f;
				fpt.SetPhase(fade_title_panel.Phase.FadeOut);
			}
			
			Basecamp.LoadingScene = null;
		}
	}
	
	/// <summary>
	/// Entering InGame enables pinch zoom and the basecamp loading panel; the event, notification
	/// and invasion displayers are started through Util, and the invasion update is sent to the
	/// camera group with a 0.3 argument only when that group exists.
	/// </summary>
	public void EnterBasecampComplete(int basecampIndex)
	{		
		WarcloudApp.Main.Script.phase = Phase.InGame;
		Util.ShowMissionArrow(false);
		Util.StartCoroutine(Helper.Net.EventDisplayer());
		Util.StartCoroutine(Helper.Net.NotificationDisplayer());
		Util.StartCoroutine(Helper.Net.InvasionDisplayer(basecampIndex));

		Tutorial.SendEvent(Tutorial.Event.EnterBasecamp);
		
		Helper.View.RefreshCashEventButton();

		if (Mode.AtHome)
		{
			Helper.View.NotifyGameEvent();
		}
		
		if (WarcloudApp.Cam != null && WarcloudApp.Cam.groupObject != null)
		{
			WarcloudApp.Cam.groupObject.SendMessage("DO_UpdateInvasions", 0.3f, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Each step has its own try block, so a failure in one does not skip the later ones;
	/// exceptions are logged only when debug logging is on and are otherwise discarded.
	/// </summary>
	public void ClearBasecamp()
	{
		try
		{
			// 건물
			Mode.Player.Buildings.LDict.Clear();
		}
		catch(Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}

		try
		{
			// 유닛
			Mode.Player.Units.ClearAll();
		}
		catch(Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}

		try
		{
			CancelRewardPanels();
			ObjectTag.Destroy(ObjectType.Dialog);
			TagUtil.Clear();
		}
		catch(Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}

		try
		{
			ClearPrefabs();
		}
		catch(Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
	}

	/// <summary>
	/// Cancels every reward panel found under the tile panel by GetComponentsInChildren, which by
	/// default skips inactive children.
	/// </summary>
	public void CancelRewardPanels()
	{
		if (WarcloudApp.TilePanel != null)
		{
			_reward_item_panel[] rewards = WarcloudApp.TilePanel.GetComponentsInChildren<_reward_item_panel>();

			foreach (_reward_item_panel item in rewards)
			{
				item.CancelReward();
			}
		}
	}
	
	public void ShowBasecampObjects(bool active)
	{
		GameObject[] objs = new GameObject[] { WarcloudApp.TilePanel, GameObject.Find("MapCovers"), GameObject.Find("ZeroCube") };
		
		// 주의 : gameObject.active를 사용하지 않고 layer 속성을 변경한다.
		int layer = LayerMask.NameToLayer(active ? "object" : "null");

		foreach (GameObject go in objs)
		{
			if (go != null)
			{
				NGUITools.SetLayer(go, layer);
			}
		}
		
		// The surroundings use the "Water" layer when shown rather than "object"; hiding moves
		// them to "null" like the other objects.
		layer = LayerMask.NameToLayer(active ? "Water" : "null");

		GameObject surroundings = GameObject.Find("Surroundings");
		
		if (surroundings != null)
		{
			NGUITools.SetLayer(surroundings, layer);
		}

		// When shown, whether the clouds appear is left to CheckShowCloudsPanel; when hidden they
		// are always turned off.
		if (active)
		{
			Util.CheckShowCloudsPanel();
		}
		else
		{
			Util.ShowCloudsPanel(false);
		}
	}

	/// <summary>
	/// Set from SFXTable.Play when a basecamp or battlefield loads, and cleared by
	/// RemoveAllAudioSources.
	/// </summary>
	private AudioSource mMainBGM;
	
	public AudioSource mainBGM { get { return mMainBGM; } }
	
	/// <summary>
	/// Disables and destroys every AudioSource on the object holding the first AudioListener found,
	/// then clears SFXTable; with no listener found only the table is cleared.
	/// </summary>
	public void RemoveAllAudioSources()
	{
		mMainBGM = null;
		
		AudioListener comp = FindObjectOfType(typeof(AudioListener)) as AudioListener;
		
		if (comp != null)
		{
			AudioSource[] comps = comp.gameObject.GetComponents<AudioSource>();
			
			foreach (AudioSource comp2 in comps)
			{
				comp2.enabled = false;
				Destroy(comp2);
			}
		}

		SFXTable.Clear();
	}

	public void LoadLogin()
	{
		WarcloudApp.loadedLevelName = "Login";
	}

	/// <summary>
	/// The level name is set first because ResetCamera and ResetRootComponent read it.
	/// RemoveAllAudioSources runs both before and after ResetCamera, which switches the active
	/// camera groups and the UI listener, so the listener found, and the sources cleared, can
	/// differ between the two calls.
	/// </summary>
	public void LoadBasecamp()
	{
		WarcloudApp.loadedLevelName = "Basecamp";
		
		WarcloudApp.InitMapHelpers();
		
		AddPrefab(Basecamp.FloorLight, "FloorLight");
		AddPrefab(Basecamp.FloorTile, "FloorTile");
		AddPrefab(Basecamp.MapCovers, "MapCovers");
		GameObject go = AddPrefab(Basecamp.Surroundings, "Surroundings");
		AddPrefab(Basecamp.ZeroCube, "ZeroCube");
		
		// Initializes every ObjectTag inside the new Surroundings instance.
		foreach (ObjectTag tag in go.GetComponentsInChildren<ObjectTag>())
		{
			tag.Init();
		}
		
		RemoveAllAudioSources();
		
		ResetCamera(WarcloudApp.loadedLevelName);

		RemoveAllAudioSources();

		// The tile panel is created before ResetRootComponent adds the WarcloudBasecamp script.
		WarcloudApp.TilePanel = AddPrefab(gameObject, Basecamp.TilePanelPrefab, "TilePanel");
		ResetRootComponent(WarcloudApp.loadedLevelName);

		Util.ResetBasecampCameraSize(PConf.Ins.Value.bc_zoom_val);
		Util.InitFloorTile();
		Util.InitSelectTile();

		GameObject armyCampGO = GameObject.Find("ArmyCamp");

		// The army camp is optional; when it is present it must carry both CampManager and
		// CemeteryManager, which are initialized with the same tile dimensions.
		if(armyCampGO != null)
        {
			CampManager cm = armyCampGO.GetComponent<CampManager>();
			CemeteryManager chm = armyCampGO.GetComponent<CemeteryManager>();

			WarcloudApp.BC.camp = cm;
			cm.InitCamp(WarcloudApp.TileWidth, WarcloudApp.TileHeight);

			WarcloudApp.BC.cemetery = chm;
			chm.InitCamp(WarcloudApp.TileWidth, WarcloudApp.TileHeight);
		}

		ShowBasecampObjects(true);

		ContentsConfig.battleTutorial = false;

		// During an invasion the basecamp plays the battle music; otherwise it plays the basecamp
		// music. The environment sound plays in both cases.
		if (Mode.AtInvasion)
		{
			mMainBGM = SFXTable.Play(SFX.BGM_BATTLE);
		}
		else
		{
			mMainBGM = SFXTable.Play(SFX.BGM_BASECAMP);
		}

		SFXTable.Play(SFX.ENV_BASECAMP);
	}

    /// <summary>
    /// Sound is muted while the widgets are built. The shared-object holder is created once, but
    /// every call instantiates fresh tooltip objects into its fields. Arsenal and UnitCount are
    /// built through CreateObject under the tooltip container; the rest go directly under the UI
    /// root.
    /// </summary>
    public void LoadBasecampUI()
	{
		UIHelper.ResetVIPCache();
		
		SFXTable.SetMute(true, "Load Basecamp");
		
		if (Basecamp.SH == null)
		{
			Basecamp.SH = new _BasecampSharedObjects();
		}
		
		Basecamp.SH.BuildSell = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.BuildSellPrefab, "tooltip_build_sell");
		Basecamp.SH.BuildSellUnit = AddPrefab (WarcloudApp.UICam.mainObject, Basecamp.TT.BuildSellUnitPrefab, "tooltip_build_sell_unit");
		Basecamp.SH.ProductCancel = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.ProductCancelPrefab, "tooltip_product_cancel");
		Basecamp.SH.ConstructCancel = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.ConstructCancelPrefab, "tooltip_construct_cancel");
		Basecamp.SH.BuildInstant = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.BuildInstantPrefab, "tooltip_build_instant");		
		Basecamp.SH.BuildUpgrade = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.BuildUpgradePrefab, "tooltip_build_upgrade");		
		Basecamp.SH.Arsenal = CreateObject(WarcloudApp.Main.ToolTipObject, Basecamp.TT.BuildArsenelPrefab, "tooltip_build_arsenal");
		Basecamp.SH.UnitCount = CreateObject(WarcloudApp.Main.ToolTipObject, Basecamp.TT.BuildUnitPrefab, "tooltip_build_unit");
		
		Basecamp.SH.UnitCommand = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.UnitCommandPrefab, "tooltip_unit_command");
		Basecamp.SH.CommonTooltip = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.CommonTooltipPrefab, "tooltip_common_anchor");
		Basecamp.SH.MapExpand = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.MapExpandPrefab, "dialog_map_expand");
		Basecamp.SH.ExchangePurchase = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.ExchangePurchasePrefab, "tooltip_exchange_purchase");
		
		NGUITools.SetActive(Basecamp.SH.CommonTooltip, false);

		Basecamp.SH.UnitInfoDialog = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.TT.UnitInfoDialogPrefab, "dialog_unit_info_anchor");
		NGUITools.SetActive(Basecamp.SH.UnitInfoDialog, false);
		Basecamp.UI.Top = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.UI.TopPrefab, "main_top_Anchor");
		Basecamp.UI.Menu = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.UI.MenuPrefab, "main_menu_btns_Anchor");
		_main_menu_btns_Anchor menu = Basecamp.UI.Menu.GetComponent<_main_menu_btns_Anchor>();
		menu.Main = gameObject;
		Basecamp.UI.BottomLeft = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.UI.BottomLeftPrefab, "bottom_left_Anchor");
		Basecamp.UI.Notification = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.UI.NotificationPrefab, "notification_panel");
		Basecamp.UI.ScrollNotice = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.UI.ScrollNoticePrefab, "notice_scolling_panel");

		Basecamp.SH.CenterHelp = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.UI.CenterHelpPrefab, "center_help_panel");
		NGUITools.SetActive(Basecamp.SH.CenterHelp, false);

		SFXTable.SetMute(false, "Load Basecamp");
	}
	
	/// <summary>
	/// Derived from the shared level name; in the "Login" state both this and isBattle are false.
	/// </summary>
	public bool isBasecamp
	{
		get
		{
			return WarcloudApp.loadedLevelName == "Basecamp";
		}
	}
	
	public bool isBattle
	{
		get
		{
			return WarcloudApp.loadedLevelName == "Battlefield";
		}
	}

	/// <summary>
	/// Clearing the name stops the next LoadBattlefield from taking its early return, so the
	/// battlefield is rebuilt.
	/// </summary>
	public void PrepareReloadBattlefield()
	{
		if (WarcloudApp.loadedLevelName == "Battlefield")
		{
			WarcloudApp.loadedLevelName = "";
		}
	}
	
	/// <summary>
	/// The combat issue is stored first, so even when the battlefield is already loaded and the
	/// method returns early, the UI load that follows uses the new issue.
	/// </summary>
	public void LoadBattlefield(UT.CombatIssue _combatIssue)
	{
		Helper.Net.InitializeEventDisplayFlagForSceneChange();
		
		Helper.View.ResetLoadForceFlag();

		combatIssue = _combatIssue;

		if ("Battlefield" == WarcloudApp.loadedLevelName)
		{
			return;
		}

		WarcloudApp.loadedLevelName = "Battlefield";
		
		RemoveAllAudioSources();
		
		ResetCamera(WarcloudApp.loadedLevelName);

		RemoveAllAudioSources();
		
		ClearPrefabs();

		AddPrefab(gameObject, Battlefield.Surroundings, "Surroundings");
		AddPrefab(gameObject, Battlefield.WarcloudBattlefield, "WarcloudBattlefield");
		
		ResetRootComponent(WarcloudApp.loadedLevelName);
		
		Util.ShowCloudsPanel(false);

		ContentsConfig.battleZoomLock = false;
		mMainBGM = SFXTable.Play(SFX.BGM_BATTLE);
	}

	/// <summary>
	/// Sound is muted while the battle widgets are built. When units can be deployed, widgets are
	/// created only if missing and reused across battles, with the combat issue wired on every
	/// load. Otherwise the deploy-only widgets are destroyed and the turn widgets recreated.
	/// </summary>
	public void LoadBattlefieldUI()
	{
		SFXTable.SetMute(true, "Load battlefield");

		WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);

		ObjectTag operation_ot = ObjectTag.Find(ObjectType.Dialog, "operation");
		if(operation_ot != null)
		{
			operation_ot.gameObject.SendMessage("CloseDialog", SendMessageOptions.DontRequireReceiver);
		}

		if (Battlefield.SH == null)
		{
			Battlefield.SH = new _BattlefieldSharedObjects();
		}

		if (combatIssue.battleState.IsEnable(BattleProperty.DeployUnit))
		{
			if (Battlefield.UI.CombatName == null)
				Battlefield.UI.CombatName = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.CombatNamePrefab, "CombatName");
			else
				NGUITools.SetActive(Battlefield.UI.CombatName, true);

            // In a corps combat outside the corps map editor, no capacity widget is created, and
            // commandCap stays null below.
            if (combatIssue.JCombatType != null && combatIssue.JCombatType.isCorpsCombat && !ContentsConfig.corpsMapEditor)
			{
				// not create if Corps combat type
			}
			else
			if (Battlefield.UI.Capacity == null)
				Battlefield.UI.Capacity = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.CapacityPrefab, "Capacity");

			if (Battlefield.UI.MenuNew == null)
				Battlefield.UI.MenuNew = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.MenuNewPrefab, "MenuNew");

			if (Battlefield.UI.ReadyTurnBar == null)
				Battlefield.UI.ReadyTurnBar = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.ReadyTurnBarPrefab, "ReadyTurnBar");

			if (Battlefield.SH.DeployUnitCommand == null)
                Battlefield.SH.DeployUnitCommand = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.DeployUnitCommandPrefab, "tooltip_unit_deploy_command");


			if (Battlefield.SH.ExchangePurchase == null)
				Battlefield.SH.ExchangePurchase = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.ExchangePurchasePrefab, "tooltip_exchange_purchase");

			_B_CombatName_PC_Anchor commandName = Battlefield.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor>();
			_B_Capacity_unit_PC_Anchor commandCap = null;
			_B_MenuNew_Anchor commandMenu = Battlefield.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
			_B_Production_PC_Anchor commandPro = Battlefield.UI.ReadyTurnBar.GetComponent<_B_Production_PC_Anchor>();
			
			commandName.mCombatIssue = combatIssue;

			if(Battlefield.UI.Capacity != null)
			{
				commandCap = Battlefield.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
				if (commandCap != null)
					commandCap.mCombatIssue = combatIssue;
			}

			commandMenu.mCombatIssue = combatIssue;
			commandPro.mCombatIssue = combatIssue;

            commandName.RefreshCombatName();
			
			NGUITools.SetActive(commandName.corpsPanel, false);

			if (combatIssue.JCombatType != null && combatIssue.JCombatType.isTotalWar) {
				NGUITools.SetActive(commandName.miniPanel, false);
			}

			UIHelper.SetActive(commandName.corpsChatPanel, !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()));

			if (Battlefield.UI.BattleUnits == null)
			{
                Battlefield.UI.BattleUnits = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.BattleUnitsPrefab, "dialog_build_dialog_Anchor");
			}

            Battlefield.UI.BattleUnits.transform.localScale = new Vector3(1, 1, 1);
            _dialog_build_dialog_Anchor comp2 = Battlefield.UI.BattleUnits.GetComponent<_dialog_build_dialog_Anchor>();
            UI.BattleUnitHandler handler = Battlefield.UI.BattleUnits.GetComponent<UI.BattleUnitHandler>();

			// The handler is added once and given the current combatIssue on every load.
			if (handler == null)
			{
				handler = Battlefield.UI.BattleUnits.AddComponent<UI.BattleUnitHandler>();
			}			
			
			handler.mCombatIssue = combatIssue;
			// 스크롤리스트 핸들러
			handler.Owner = comp2;			

			comp2.adjustGridWidth = -140f;
			string textKey = ContentsConfig.pvpMapEditor ? "text_defense_unit_dialog_name" : "text_battle_unit_dialog_name";
			comp2.SetDialogName(LangConf.GetText(textKey), true);
			ObjectTag.Tagging(Battlefield.UI.BattleUnits, ObjectType.Dialog, "battleUnit");

			// The battle unit list is deactivated only on the first attempt, when the retry count
			// is zero.
			if (ContentsValue.retryCombatCount == 0)
				Helper.View.Combat.ActivateBattleUnitList(false);

			UIHelper.ShowByLayer(WarcloudApp.BF.UI.BattleUnits, false);
			NGUITools.SetActive(Battlefield.UI.MenuNew, false);
		}
		else
		{
			// 편성 가능 상태가 아닌 전투임
			// 불필요한 객체 제거

			UnitDragScene unitDragScene = WarcloudApp.Cam.groupObject.GetComponent<UnitDragScene>();

			// Destroy is deferred, and the Capacity, MenuNew and BattleUnits fields keep pointing
			// at the destroyed objects; Unity's == null reports destroyed objects as null, so the
			// deploy branch recreates them in a later battle.
			NGUITools.Destroy (unitDragScene);
			NGUITools.Destroy (Battlefield.UI.Capacity);
			NGUITools.Destroy (Battlefield.UI.MenuNew);
			NGUITools.Destroy (Battlefield.UI.ReadyTurnBar);
			NGUITools.Destroy (Battlefield.UI.BattleUnits);
			NGUITools.Destroy (Battlefield.UI.TurnCounter);
			NGUITools.Destroy (Battlefield.UI.WaveCounter);
			
			// 편성 제한 유무에 상관없이 생성
			if (Battlefield.UI.CombatName == null)
				Battlefield.UI.CombatName = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.CombatNamePrefab, "CombatName");
			else
				NGUITools.SetActive(Battlefield.UI.CombatName, true);
			
			Battlefield.UI.ReadyTurnBar = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.ReadyTurnBarPrefab, "ReadyTurnBar");
			Battlefield.UI.TurnCounter = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.TurnCounterPrefab, "TurnCounter");

			_B_CombatName_PC_Anchor 	comp  = Battlefield.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor>();
			_B_Production_PC_Anchor 	comp3 = Battlefield.UI.ReadyTurnBar.GetComponent<_B_Production_PC_Anchor>();
			_B_Combat_Turn_Anchor		comp4 = Battlefield.UI.TurnCounter.GetComponent<_B_Combat_Turn_Anchor>();
			
			comp.mCombatIssue = combatIssue;
			comp3.mCombatIssue = combatIssue;
			comp4.mCombatIssue = combatIssue;

			NGUITools.SetActive(comp.corpsPanel, false);

			if (combatIssue.JCombatType != null)
			{
				if (combatIssue.JCombatType.isTotalWar)
				{
					// Total-war battles get a wave counter set to the current wave and to the
					// number of combat types in its combat group, for example wave 2 of 5.
					Battlefield.UI.WaveCounter = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.WaveCounterPrefab, "WaveCounter");
			
					_B_Combat_Wave_Anchor comp5 = Battlefield.UI.WaveCounter.GetComponent<_B_Combat_Wave_Anchor>();
					
					if (comp5 != null)
					{
						comp5.SetCurWave(combatIssue.JCombatType.wave);
						comp5.SetTotalWave(DefenseHelper.getNumCombatTypesInCombatGroup(combatIssue.JCombatType.combat_group_type));
					}
					
					NGUITools.SetActive(comp.miniPanel, false);
					NGUITools.SetActive(comp.detailPanel, false);
				}
				else
				{
					comp.ShowTotalWar(false, 0, true);
				}
			}

			UIHelper.SetActive(comp.corpsChatPanel, !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()));

			if (Battlefield.UI.MenuProgress == null)
			{
				Battlefield.UI.MenuProgress = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.MenuProgressPrefab, "MenuProgress");
			}
			
			NGUITools.SetActive(Battlefield.UI.MenuProgress, false);
			
		}
		
		if (Battlefield.UI.MenuProgress != null)
		{			
			UIAnchor anchor = Battlefield.UI.MenuProgress.GetComponent<UIAnchor>();
			
			if (anchor != null)
			{
				anchor.uiCamera = WarcloudApp.UICam.uiCamera.camera;
			}
		}

		// The battle command tooltip is destroyed and recreated on every load.
		Destroy(Battlefield.SH.BattleCommand);
		Battlefield.SH.BattleCommand = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.BattleCommandPrefab, "tooltip_common_anchor");
		NGUITools.SetActive(Battlefield.SH.BattleCommand, false);
		
		Battlefield.SH.BottomHelp = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.BottomHelpPrefab, "bottom_help_panel");
		NGUITools.SetActive(Battlefield.SH.BottomHelp, false);

		Battlefield.SH.CenterHelp = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.CenterHelpPrefab, "center_help_panel");
		NGUITools.SetActive(Battlefield.SH.CenterHelp, false);
		
		Battlefield.UI.CombatUnitInfo = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.CombatUnitInfoPrefab, "combat_unit_info_panel");
		NGUITools.SetActive(Battlefield.UI.CombatUnitInfo, false);

		if (DebugConfig.isBattleEditor)
		{
			Destroy(Battlefield.SH.BattleEditCommand);
			Battlefield.SH.BattleEditCommand = AddPrefab(WarcloudApp.UICam.mainObject, Battlefield.UI.BattleCommandPrefab, "battle_edit_command_anchor");
			NGUITools.SetActive(Battlefield.SH.BattleEditCommand, false);
		}
		
		// ReadyTurnBar exists after either branch above, so its ready sprite can always be
		// switched on here.
		_B_Production_PC_Anchor script = WarcloudApp.BF.UI.ReadyTurnBar.GetComponent<_B_Production_PC_Anchor>();
		script.mReadySprite.SetActive(true);


		// The top bar is created only once, from the basecamp's top prefab, with the mission
		// button hidden.
		if (null == Battlefield.UI.Top)
		{
			Battlefield.UI.Top = AddPrefab(WarcloudApp.UICam.mainObject, Basecamp.UI.TopPrefab, "main_top_Anchor");
			_main_top_Anchor topScript = Battlefield.UI.Top.GetComponent<_main_top_Anchor>();
			topScript.Mission_Button.SetActive(false);

			if (combatIssue.JCombatType != null && combatIssue.JCombatType.isTotalWar)
			{
				topScript.HideInCombatPanels();
			}

			if (topScript.panelGameEvent != null)
            {
                topScript.panelGameEvent.SetActive(false);
            }
        }
		
		SFXTable.SetMute(false, "Load battlefield");
	}

	/// <summary>
	/// Shows a fade panel whose text depends on the editor mode (none for the first tutorial
	/// battle) and waits out its fade-in. It then clears prefabs, loads the battlefield and its UI,
	/// and frees memory. Next it starts a local combat or a new or continued network combat, waits
	/// for the combat response and the core script, and fades both loading panels out.
	/// </summary>
	public IEnumerator CO_LoadBattlefield(UT.CombatIssue _combatIssue)
	{
        Util.ShowLoadingWait(true);
		CancelRewardPanels();

		fade_title_panel fadePanel = null;

		if (!ContentsConfig.firstTutorialBattle)
		{
			string key = string.Empty;
			
			if (ContentsConfig.pvpMapEditor)
			{
				key = "txt_loading_scene_to_pvp_defense_map";
			}
			else if (ContentsConfig.corpsMapEditor)
			{
				key = "txt_loading_scene_to_corps_map";
			}
			else
			{
				key = "txt_loading_scene_to_battle";
			}

			string text = LangConf.GetText(key);
			
			fadePanel = Util.AddFadeLoadingPanel(text, null);
			ObjectTag.Tagging(fadePanel.gameObject, ObjectType.Environment, "loading_tutorial");
			fadePanel.fadeInTime = 0.3f;
			fadePanel.showTime = 999999f;
			fadePanel.fadeOutTime = 0.5f;
			fadePanel.StartFadeIn();
			
			yield return new WaitForSeconds(fadePanel.fadeInTime);
		}

		yield return null;
		
		ClearPrefabs();
		
		yield return null;

		// 1. 로드 객체 생성 및 준비.
		WarcloudApp.Main.Script.LoadBattlefield(_combatIssue);

		// 2. 로드 UI 수행.
		WarcloudApp.Main.Script.LoadBattlefieldUI();

		ClearMemory();

		if (ContentsConfig.firstTutorialBattle || ContentsConfig.testLocalCombat)
		{
			if (ContentsConfig.firstTutorialBattle)
			{
				if (!ObjectTag.IsActive(ObjectType.Environment, "tutorial"))
				{
					GameObject tutorialPrefab = (GameObject)Resources.Load("Prefabs_UI/Tutorial");
					GameObject tutorial = AddPrefab(gameObject, tutorialPrefab, "Tutorial");
					tutorial.AddComponent<FirstBattleTutorial>();
				}
			}

			WarcloudBattlefield wcbf = WarcloudApp.BF.CoreScript;

			// A local combat starts only after WarcloudBattlefield reports that its start has
			// completed; there is no time limit on this wait.
			while (!wcbf.mCompleteStart)
			{
				yield return null;
			}

			UT.CombatNetworkHelper.LocalCombat(combatIssue, null);
		}
		else
		{
			// A null JCombat means no combat is in progress, so a new one is initialized;
			// otherwise the existing combat is continued.
			if (_combatIssue.JCombat == null)
			{
				UT.CombatViewHelper.InitCombatNew(_combatIssue);
			}
			else
			{
				UT.CombatViewHelper.InitCombatContinue(_combatIssue);
			}
		}

		yield return null;

		ObjectTag ot = ObjectTag.Find(ObjectType.Environment, "battleZeroGround");
		if (ot != null)
		{
			// Clicking the battle ground sends "CloseTooltip" to the battle unit dialog.
			UIButtonMessage bm = ot.gameObject.AddComponent<UIButtonMessage>();

			bm.target = WarcloudApp.BF.UI.BattleUnits;
			bm.functionName = "CloseTooltip";
		}

		// The wait sums frame times and stops after about 30 s even if the combat response never
		// arrives.
		float waitTime = 0.0f;

		while (UT.CombatNetworkHelper.waitResponseForCombat && waitTime < 30.0f)
		{
			waitTime += Time.deltaTime;
			yield return null;
		}

		if (fadePanel != null)
		{
			WarcloudBattlefield wcbf = WarcloudApp.BF.CoreScript;
			
			while (!wcbf.mCompleteStart)
			{
				yield return null;
			}

			fadePanel.SetPhase(fade_title_panel.Phase.FadeOut);
		}

		FadeOutLoadingPanel();

		// 회고모드 최초 실행시에는 전장 시작 직후에 편성 패널이 검게 표시되어
		// 유저 입장에서는 배틀 로딩 과정에서 검게 변하는 것 처럼 보이기 때문에 해당 현상을 숨김 처리
		if (ContentsConfig.combatReplayMode &&
		    _combatIssue.JCombatType != null &&
		    _combatIssue.JCombatType.isCorpsCombat)
		{
			UT.CombatViewHelper.DestroyDeployMenu();
		}
	}
	
	/// <summary>
	/// Casts a ray from the given screen position through the current scene camera with unlimited
	/// range; returns false when there is no camera or no hit.
	/// </summary>
	private static bool Raycast(Vector3 inPos, ref RaycastHit hit)
	{
		if (WarcloudApp.Cam == null)
		{
			return false;
		}
		
		if (null == WarcloudApp.Cam.mainCamera)
		{
			return false;
		}
		
		Camera cam = WarcloudApp.Cam.mainCamera;

		Ray ray = cam.ScreenPointToRay(inPos);
		float maxDistance = float.MaxValue;


		if (Physics.Raycast(ray, out hit, maxDistance))
		{
			return true;
		}
		
		return false;
	}

	public RaycastHit	lastHit;
	
	void Picking()
	{
	}
	
	/// <summary>
	/// Compares the current distance between the two touches with their previous distance, found by
	/// subtracting each deltaPosition. Fingers now 300 px apart that were 280 px apart give (300 -
	/// 280) * 2 = 40, and the basecamp zoom changes by -40. Pinching only acts in the basecamp.
	/// </summary>
	void ProcessPinchZoom()
	{
		Touch touch = Input.GetTouch(0);

		Vector2 v1 = touch.position - Input.GetTouch(1).position;
		Vector2 v2 = ((touch.position - touch.deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition));

		float ratio = 2.0f;
		float zoomVal = (v1.magnitude - v2.magnitude) * ratio;

		if (zoomVal != 0 && isBasecamp)
		{
			Util.ChangeBasecampCameraZoom(-zoomVal);
		}
	}
	
	/// <summary>
	/// Each Create_tooltip method instantiates one basecamp tooltip prefab under the given parent,
	/// with its own fixed name, through the same ControlCenter path as CreateObject.
	/// </summary>
	public GameObject Create_tooltip_build_complete(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.BuildCompletePrefab, "tooltip_build_complete");
	}
	
	public GameObject Create_tooltip_build_progress(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.BuildProgressPrefab, "tooltip_build_progress");
	}

	public GameObject Create_tooltip_unit_balloon(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.BalloonPrefab, "tooltip_balloon");
	}
	
	public GameObject Create_tooltip_unit_chat(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.UnitChatPrefab, "tooltip_unit_chat");
	}
	
	public GameObject Create_tooltip_build_state(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.BuildStatePrefab, "tooltip_build_state");
	}

	public GameObject Create_tooltip_build_refinery(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.BuildRefineryPrefab, "tooltip_refinery");
	}

	public GameObject Create_tooltip_build_gather(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.BuildGatherPrefab, "tooltip_build_gather");
	}
	
	public GameObject Create_tooltip_invade(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.InvadePrefab, "tooltip_invade");
	}

	public GameObject Create_tooltip_help_build(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.HelpBuildPrefab, "tooltip_help_build");
	}
	
	public GameObject Create_tooltip_help_unit(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.HelpUnitPrefab, "tooltip_help_unit");
	}

	public GameObject Create_tooltip_help_neighbor_support(GameObject _go)
	{
		return UI.ControlCenter.CreateNGUIWidget(AddPrefab, _go, Basecamp.TT.HelpNeighborSupportPrefab, "tooltip_help_neighbor_support");
	}

	/// <summary>
	/// Re-enables the UIAnchor on the tweened object once the tween calls back.
	/// </summary>
	private void MainMenuSlideUpDone(UITweener tw)
	{
		UIAnchor anchor = tw.gameObject.GetComponent<UIAnchor>();

		if (anchor != null)
		{
			anchor.enabled = true;
		}
	}
}
