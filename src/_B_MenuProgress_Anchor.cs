/*
 * Drives the in-battle menu bar. Two click handlers forward to the anchor, which builds the
 * ceasefire and retreat confirmation dialogs, steps and caps the battle speed, and reuses one skip
 * button for tutorial skip, debug config, error skip, fast forward or exit. Init runs once,
 * guarded by mInit, and records the skip and tactic-cancel buttons' authored positions before
 * anything moves them. The public Show methods call Init first, so they work even if called before
 * Start. mSkipButtonType and activeCombatErrorSkip, set by those Show methods, decide what
 * OnBattleSkip does on the next click. Replay mode also shows pause and exit buttons, which are
 * refreshed on enable and on each pause toggle and are moved a screen width aside when inactive.
 */
using System.Collections;
using UnityEngine;

public class _PauseBattle : UI.ClickHandler<_B_MenuProgress_Anchor>
{
	/// <summary>
	/// Forwards the click to the owning anchor's ceasefire dialog, then finishes after yielding one
	/// frame.
	/// </summary>
	protected override System.Collections.IEnumerator OnClickTarget()
	{
		Owner.PauseBattle();

		yield return null;
	}
}

public class _OpenCancelBattleDialog : UI.ClickHandler<_B_MenuProgress_Anchor>
{
	/// <summary>
	/// Forwards the click to the owning anchor's retreat dialog, then finishes after yielding one
	/// frame.
	/// </summary>
	protected override System.Collections.IEnumerator OnClickTarget()
	{
		Owner.PopupCancelAskDialog();

		yield return null;
	}
}

public class _B_MenuProgress_Anchor : UI.ScriptBase
{
	/// <summary>
	/// Zero means not yet captured: the refresh methods read the authored position on first use, so
	/// a button placed exactly at the origin is re-read on every call.
	/// </summary>
	Vector3 orgExitButtonPos = Vector3.zero;
	Vector3 orgPauseButtonPos = Vector3.zero;
	
	public GameObject Button_Ready;
	public TweenScale buttonTweenScale;	

	public UILabel Label_Ready;
	public UILabel	Label_Button;
	
	public GameObject Button_Skip;
	public UILocalize Local_Skip;

	public GameObject Button_ReplayExit;
	
	public GameObject Button_Pause;
	public GameObject Panel_ButtonPause;
	public GameObject Panel_ButtonContinue;
	
	Vector3 orgButtonSkipPos;
	
	public GameObject Pos_BattleSkipHidePos;
	public GameObject DebugBattleDialogPrefab;

	public GameObject Button_TacticCancel;
	public GameObject Pos_TacticCancelHidePos;
	Vector3 orgTacticCancelPos;
	

	_Main mMain;
	public bool readyCommand;
	public UILabel Label_BattleSpeed;

	bool mInit = false;


	/// <summary>
	/// Selects the action the shared skip button performs; the Show methods set it and OnBattleSkip
	/// reads it.
	/// </summary>
	enum ButtonType
	{
		None,
		Error,
		FastForward,
		Exit,
	}
	ButtonType mSkipButtonType = ButtonType.None;
	bool activeCombatErrorSkip = false;

	/// <summary>
	/// Static, so it outlives this component; it is set when the player confirms the tutorial skip.
	/// </summary>
	public static bool skipped = false;


	#region LIFE
	void Start()
	{
		Init();
	}

	/// <summary>
	/// Clears the guard so the whole setup runs again, including re-reading the buttons' current
	/// positions.
	/// </summary>
	void ForceInit()
	{
		mInit = false;
		Init();
	}

	void Init()
	{
		if (mInit)
			return;

		// Set before the body runs, so the nested Init calls made by SetReadyCommand and
		// ShowCombatFastForward below return at once instead of recursing.
		mInit = true;
		CheckMaxSpeed();

		UIHelper.HideFromStart(gameObject);

		// Captured before the skip button may be moved to its hide marker below, so the Show
		// methods can restore the authored spot.
		orgButtonSkipPos = Button_Skip.transform.localPosition;
		orgTacticCancelPos = Button_TacticCancel.transform.localPosition;

		Label_Button.text = LangConf.GetText("text_combat_tactic_button");
		Label_Ready.text = LangConf.GetText("text_combat_tactic_ready");

		SetReadyCommand(true);

		// The first tutorial battle gets a skip label and debug mode gets a config label;
		// otherwise the button is parked at the Pos_BattleSkipHidePos marker.
		if(ContentsConfig.firstTutorialBattle == true)
		{
			Local_Skip.key = "ButtonBattleSkip";
		}
		else if(DebugConfig.enableDebug)
		{
			Local_Skip.key = "ButtonBattleConfig";
		}
		else
		{
			Button_Skip.transform.localPosition = Pos_BattleSkipHidePos.transform.localPosition;
		}

		UpdateBattleSpeedLabel();

		ShowTacticCancelButton(false);
		
		// Replay mode, or corps mode with quick play enabled on the server, turns the skip button
		// into a fast-forward toggle that starts with the quick-speed label.
		if(ContentsConfig.combatReplayMode == true || (ContentsConfig.corpsCombatMode && Util_ServerValue.Corps.IsEnabledQuickPlay()))
		{
			ShowCombatFastForward(true);
		}

		RefreshButtonPause();
		RefreshReplayExitButton();	


		//
		// Transform battle speed button to left
		//
		var battleSpeedButtonwidth = new Vector3(0.0f, 0.0f, 0.0f);

		if (ContentsConfig.firstTutorialBattle == true)
		{
			// Buttons are found by the message name they send. In the tutorial the speed button is
			// hidden, since speed clicks are ignored there, and its x offset is kept for the next
			// step.
			UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>();

			foreach (UIButtonMessage entry in buttons)
			{
				if ("OnBattleSpeedClick" == entry.functionName)
				{
					battleSpeedButtonwidth = entry.transform.localPosition;
					NGUITools.SetActive(entry.gameObject, false);
					break;
				}
			}
		}

		if (ContentsConfig.firstTutorialBattle == true)
		{
			UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>();

			foreach (UIButtonMessage entry in buttons)
			{
				if ("OnBattleSkip" == entry.functionName)
				{
					// Shifts the skip button left by twice the hidden speed button's x. For
					// example, a speed button at x = 60 moves a skip button at x = 200 to x = 80.
					entry.gameObject.transform.localPosition = new Vector3((entry.gameObject.transform.localPosition.x - 2.0f * battleSpeedButtonwidth.x), entry.gameObject.transform.localPosition.y, entry.gameObject.transform.localPosition.z);
					break;
				}
			}
		}
	}
	#endregion //LIFE
	
	
	///////////////////////////////////////////////////////////////
	void Update()
	{
		
	}
	
	///////////////////////////////////////////////////////////////
	public void PauseBattle()
	{
		// Confirming sends a ceasefire request with PauseBattleHandler as its callback; declining
		// only destroys the dialog.
		Helper.View.CommonDialog.Argument argument = new Helper.View.CommonDialog.Argument();

		argument.mObjectName = "CeasefireDialog";
		argument.mShowYesNo = true;
		argument.mTitle = LangConf.GetText("text_battle_ceasefire_title");

		argument.mComment = LangConf.GetText("text_battle_ceasefire_comment");

		argument.mNotice = LangConf.GetText("text_battle_ceasefire_notice2");
		
		argument.mYesHandler = (com) =>
		{
			UI._SelectTactic.RequestCombatStatusTactic("ceasefire", new UI._SelectTactic.StartTacticHandler(PauseBattleHandler));
		};
		
		argument.mNoHandler = (com) =>
		{
			NGUITools.Destroy(com.gameObject);
		};
		
		Helper.View.CommonDialog.Show(argument);

		WCombatStatus curCombat = Mode.CurrentCombat;

		// The combat name lookup runs only when a current combat with a type exists.
		if(curCombat != null && curCombat.Type != null)
		{
			var jsonCurCombat = Mode.CurrentCombat.jvalue_;

			string bgLocKey = string.Empty;
			string bgName = string.Empty;

			StatisticsHelper.GetCombatName(jsonCurCombat, out bgLocKey, out bgName);
		}

	}

	void PauseBattleHandler(GameObject go)
	{
		StartCoroutine(CO_PauseBattleHandler(go));
	}

	IEnumerator CO_PauseBattleHandler(GameObject go)
	{
		// Resets the retry counter and shows the loading screen before the battle state is torn
		// down and the basecamp reloads.
		ContentsValue.retryCombatCount = 0;

		WarcloudApp.Main.Script.ShowLoadingSceneToBasecamp();

		// WaitForSeconds uses scaled time, so this wait depends on Time.timeScale.
		yield return new WaitForSeconds(0.3f);

		var scriptBF = WarcloudApp.BF.CoreScript;

		// PrepareRelease comes before Clear_FightList, both here and in RetreatHandler.
		scriptBF.PrepareRelease();

		scriptBF.Clear_FightList();

		Helper.View.ReloadBasecamp(true, false);
	}
	///////////////////////////////////////////////////////////////
	public void PopupCancelAskDialog()
	{
		Helper.View.CommonDialog.Argument argument = new Helper.View.CommonDialog.Argument();
		
		argument.mObjectName = "RetreatDialog";
		argument.mShowYesNo = true;
		argument.mTitle = LangConf.GetText("text_battle_retreat_title");
		
		argument.mComment = LangConf.GetText("text_battle_retreat_comment");

		string retreatNoticeText = LangConf.GetText("text_battle_retreat_notice2");

		// Total-war combats get their own notice; a null anywhere in the chain keeps the standard
		// one.
		if(Mode.CurrentCombat != null
			&& Mode.CurrentCombat.Type != null
			&& Mode.CurrentCombat.Type.isTotalWar)
		{
			retreatNoticeText = LangConf.GetText("text_battle_retreat_notice_totalwar");
		}

		argument.mNotice = retreatNoticeText;
		
		argument.mYesHandler = (com) =>
		{
			// Unlike the ceasefire request, this one also passes the dialog's object as a third
			// argument.
			UI._SelectTactic.RequestCombatStatusTactic("retreat", 
				new UI._SelectTactic.StartTacticHandler(RetreatHandler),
				com.gameObject);
		};
		
		argument.mNoHandler = (com) =>
		{
			NGUITools.Destroy(com.gameObject);
		};
		
		Helper.View.CommonDialog.Show(argument);

		
	}
	
	void RetreatHandler(GameObject go)
	{
		
		var scriptBF = WarcloudApp.BF.CoreScript;
		
		scriptBF.PrepareRelease();
		
		scriptBF.Clear_FightList();

		// Requires Mode.CurrentCombat to be non-null. Its status is set to retreat before its JSON
		// is handed to the result dialog.
		Mode.CurrentCombat.status = "retreat";

		UT.CombatViewHelper.OpenCombatResultDialog(Mode.CurrentCombat.jvalue_);

		// Destroys the GameObject handed to this callback.
		NGUITools.Destroy(go);
	}

	void OnSupportRequest()
	{
		
		
	}

	void OnTacticCommand()
	{
		SetReadyCommand(true);
	}
	
	#region Function
	/// <summary>
	/// When ready, it shows the ready label, stops the button's scale tween and disables the
	/// button. When not ready, it hides the label, runs the tween and enables the button. It calls
	/// Init first, so it works before Start.
	/// </summary>
	public void SetReadyCommand(bool ready)
	{
		Init();

		readyCommand = ready;

		UIHelper.SetActive(Label_Ready.gameObject, ready);
		buttonTweenScale.enabled = !ready;

		UIHelper.EnableButton(Button_Ready, (ready == false));
	}

	
	/// <summary>
	/// Cycles 1x, 2x, 3x, 5x and back to 1x, where battleSpeed is the inverse of the shown
	/// multiplier. Without 5x support or debug mode, 2x goes straight back to 1x.
	/// </summary>
	void OnBattleSpeedClick_Depricated()
	{
		if (ContentsValue.battleSpeed >= 1.0f)
		{
			ContentsValue.battleSpeed = 0.5f;
		} 
		else if ((UIHelper.IsSupported5XCombatSpeed() || DebugConfig.enableDebug) && ContentsValue.battleSpeed >= 0.5f)
		{
			ContentsValue.battleSpeed = 1.0f / 3.0f; 
		}
		else if ((UIHelper.IsSupported5XCombatSpeed() || DebugConfig.enableDebug) && ContentsValue.battleSpeed >= (1.0f / 3.0f))
		{
			ContentsValue.battleSpeed = 1.0f / 5.0f;
		}
		else
		{
			ContentsValue.battleSpeed = 1.0f;
		}

		ContentsValue.SaveBattleSpeed();

		UpdateBattleSpeedLabel();
	}

	/// <summary>
	/// Runs once from Init. If the saved speed's multiplier exceeds the VIP level's cap, it resets
	/// the speed to 1x, and it saves in either case. For example, a saved 1/5 gives multiplier 5,
	/// which is over a cap of 3, so the speed becomes 1.0.
	/// </summary>
	private void CheckMaxSpeed()
	{
		// The default cap is 2x when there is no VIP entry, as in OnBattleSpeedClick.
		int bonusMaxSpeed = 2;

		var vipKey = "vip" +Util_ServerValue.vip_level;

		JsonVipInfo jsonVipInfo;
		if (Mode.meta.vipInfos.TryGetValue(vipKey, out jsonVipInfo))
		{
			bonusMaxSpeed = jsonVipInfo.battle_bonus.speed;
		}

		// The added 0.01 absorbs float error, so 1/(1/3f) counts as 3 rather than 2.
		int nowSpeed = (int)(1.0f / ContentsValue.battleSpeed + 0.01f);
		if (bonusMaxSpeed < nowSpeed)
		{
			ContentsValue.battleSpeed = 1.0f;
		}

		ContentsValue.SaveBattleSpeed();
	}

	/// <summary>
	/// Steps from 1x to 2x to 3x to 5x and back to 1x, and does nothing in the first tutorial
	/// battle. A step past the VIP cap falls back to 1x: with a cap of 2, a click at 2x yields 3x,
	/// which exceeds the cap, so the speed becomes 1.0.
	/// </summary>
	void OnBattleSpeedClick()
	{
		if (ContentsConfig.firstTutorialBattle == true)
		{
			return;
		}

		int bonusMaxSpeed = 2;
		string vipKey = "vip" +Util_ServerValue.vip_level;

		JsonVipInfo jsonVipInfo;
		if (Mode.meta.vipInfos.TryGetValue(vipKey, out jsonVipInfo))
		{
			bonusMaxSpeed = jsonVipInfo.battle_bonus.speed;
		}

		float battleSpeed = ContentsValue.battleSpeed;
		if (ContentsValue.battleSpeed >= 1.0f)
		{
			battleSpeed = 1.0f / 2.0f;
		}
		else if (ContentsValue.battleSpeed >= (1.0f / 2.0f))
		{
			battleSpeed = 1.0f / 3.0f;
		}
		else if (ContentsValue.battleSpeed >= (1.0f / 3.0f))
		{
			battleSpeed = 1.0f /5.0f;
		}
		else
		{
			battleSpeed = 1.0f;
		}

		int nowSpeed = (int)(1.0f / battleSpeed + 0.01f);
		if (bonusMaxSpeed < nowSpeed)
		{
			battleSpeed = 1.0f;
		}

		ContentsValue.battleSpeed = battleSpeed;

		ContentsValue.SaveBattleSpeed();

		UpdateBattleSpeedLabel();

		// A step blocked by the cap marks the label with an asterisk.
		if (bonusMaxSpeed < nowSpeed)
		{
			// nowSpeed still holds the blocked multiplier, so this check fires even after the
			// fallback to 1x.
			Label_BattleSpeed.text = Label_BattleSpeed.text + "*";
		}
	}

	/// <summary>
	/// Sets the flag that OnBattleSkip checks after the fast-forward and exit cases, and marks the
	/// button type as Error.
	/// </summary>
	public void ShowCombatErrorSkipButton()
	{
		Init();
		
		activeCombatErrorSkip = true;
		
		UIHelper.SetActive(Button_Skip.gameObject, true);
		
		Local_Skip.key = "ButtonBattleErrorSkip";
		// Localize is called after each key change so the label matches the new key.
		Local_Skip.Localize();
		
		Button_Skip.transform.localPosition = orgButtonSkipPos;
		
		mSkipButtonType = ButtonType.Error;
	}
	
	/// <summary>
	/// Only moves the button to the hide marker; its active state and mSkipButtonType stay as they
	/// were.
	/// </summary>
	public void HideCombatFastFoward()
	{
	
		Button_Skip.transform.localPosition = Pos_BattleSkipHidePos.transform.localPosition;
	}

	public void ShowCombatFastForward(bool fastMode)
	{
		Init();
		
		UIHelper.SetActive(Button_Skip.gameObject, true);
		
		// fastMode true selects the quick-speed key. OnBattleSkip passes the negation of the flag
		// it just toggled, so after quick simulation is switched on the label shows the
		// normal-speed key.
		Local_Skip.key = !fastMode ? "ButtonCombatNormalSpeed" : "ButtonCombatQuickSpeed" ;
		
		Local_Skip.Localize();
		
		Button_Skip.transform.localPosition = orgButtonSkipPos;
		
		mSkipButtonType = ButtonType.FastForward;
	}

	public void ShowCombatExitButton()
	{
		Init();

		UIHelper.SetActive(Button_Skip.gameObject, true);
		
		Local_Skip.key = "ButtonCombatExit";
		Local_Skip.Localize();
		
		Button_Skip.transform.localPosition = orgButtonSkipPos;
		
		mSkipButtonType = ButtonType.Exit;

		// Includes inactive children. Each sprite ping-pongs between its colour and the game's
		// orange over 0.7 seconds.
		var sprites = Button_Skip.GetComponentsInChildren<UISprite>(true);
		
		foreach(var entry in sprites)
		{
			if(entry != null)
			{
				TweenColor tc = TweenColor.Begin(entry.gameObject, 0.7f, Util.ColorGameOrange);
				tc.method = UITweener.Method.EaseInOut;
				tc.style = UITweener.Style.PingPong;
			}
		}
	}

	public void HidePauseButton()
	{
		UIHelper.SetActive(Button_Pause,false);
	}

	void OnBattleSkip()
	{
		if(ContentsConfig.firstTutorialBattle == true)
		{
			var desc = "text_tutorial_battle_skip";
			Helper.View.Modal.ShowSimpleAsk(
			    desc,
			    yesCB: () => {
			    	// The forced win applies only while the current combat is in progress or
			    	// ended; otherwise confirming does nothing.
			    	if (Mode.CurrentCombat != null && Mode.CurrentCombat.IsProgressOrEnded())
			    	{
			    		//
			    		// Force Win
			    		//
			    		
			    		skipped = true;
			    		
			    		UT.CombatViewHelper.CompleteFirstCombat(Mode.CurrentCombat.jvalue_);
			    		
			    		StatisticsHelper.FireEvent_Tutorial_Complete("skipped");
			    	}
			    },
			    noCB: () => {
			    	//
			    	// No - Need Nothing
			    	//
			    }
			);
		}
		else
		{
			// The cases are checked in order: fast-forward toggle, exit, error skip, then the
			// debug dialog. The first match wins, so an error-skip flag left set does not block a
			// later fast-forward type.
			if(mSkipButtonType == ButtonType.FastForward &&  (ContentsConfig.combatReplayMode == true || (ContentsConfig.corpsCombatMode && Util_ServerValue.Corps.IsEnabledQuickPlay())))
			{
				var wbf = WarcloudApp.BF.CoreScript;

				if(ContentsConfig.combatReplayMode)
				{
					// Replay mode toggles the debug quick simulation, while corps mode toggles
					// corps quick combat.
					wbf.quickSimulForDebug = !wbf.quickSimulForDebug;

					ShowCombatFastForward(!wbf.quickSimulForDebug);
				}
				else
				{
					wbf.corpsQuickCombat = !wbf.corpsQuickCombat;

					ShowCombatFastForward(!wbf.corpsQuickCombat);
				}
			}
			else if(mSkipButtonType == ButtonType.Exit)
			{
				Helper.View.ReloadBasecamp(true, false);
			}
			else if(activeCombatErrorSkip)
			{
				Helper.View.ReloadBasecamp(true, false);
			}
			else if(DebugConfig.enableDebug )
			{
				NGUITools.AddChild(WarcloudApp.UICam.mainObject, DebugBattleDialogPrefab);
			}
		}
	}

	void OnBattleExit()
	{
		
		// Returns to the basecamp only in replay mode.
		if(ContentsConfig.combatReplayMode == true)
		{
			Helper.View.ReloadBasecamp(true, false);
		}
	}

	/// <summary>
	/// Unity also calls this before Start on first activation, so the refresh methods capture
	/// positions lazily rather than relying on Init.
	/// </summary>
	void OnEnable()
	{
		RefreshButtonPause();
		RefreshReplayExitButton();
	}

	void OnBattlePause()
	{
		// Flips the global replay pause flag, then swaps the pause and continue panels to match.
		ContentsConfig.combatReplayPause = !ContentsConfig.combatReplayPause;
		RefreshButtonPause();
	}

	void RefreshReplayExitButton()
	{
		// The button is visible only in replay mode. When it is not active in the hierarchy, it is
		// moved a screen width left of its authored position.
		UIHelper.SetActive(Button_ReplayExit, ContentsConfig.combatReplayMode);

		if (orgExitButtonPos == Vector3.zero) {
			orgExitButtonPos = Button_ReplayExit.transform.localPosition;
		}

		if (Button_ReplayExit.activeInHierarchy) {
			Button_ReplayExit.transform.localPosition = orgExitButtonPos;
		} else {
			Button_ReplayExit.transform.localPosition = orgExitButtonPos + new Vector3 (-Screen.width, 0f, 0f);
		}
	}

	void RefreshButtonPause()
	{
		// Same scheme as the exit button, but the hidden offset is a screen width to the right.
		UIHelper.SetActive(Button_Pause, ContentsConfig.combatReplayMode);

		if (orgPauseButtonPos == Vector3.zero) {
			orgPauseButtonPos = Button_Pause.transform.localPosition;
		}

		if (Button_Pause.activeInHierarchy) {
			// While paused the continue panel shows; otherwise the pause panel shows.
			UIHelper.SetActive(Panel_ButtonPause, !ContentsConfig.combatReplayPause);
			UIHelper.SetActive(Panel_ButtonContinue, ContentsConfig.combatReplayPause);

			Button_Pause.transform.localPosition = orgPauseButtonPos;
		} else {
			Button_Pause.transform.localPosition = orgPauseButtonPos + new Vector3 (Screen.width, 0f, 0f);
		}
	}

	void UpdateBattleSpeedLabel()
	{
		// For example, battleSpeed 0.2 gives (int)(5.0 + 0.01) = 5, which is formatted into the
		// localized speed text.
		int multiplier = (int)(1.0f / ContentsValue.battleSpeed + 0.01f);
		Label_BattleSpeed.text = string.Format(LangConf.GetText("battle_speed_multiply"), multiplier);
	}

	/// <summary>
	/// Does not call Init, so it relies on orgTacticCancelPos having been captured there.
	/// </summary>
	public void ShowTacticCancelButton(bool show)
	{
		if(show == true)
			Button_TacticCancel.transform.localPosition = orgTacticCancelPos;
		else
			Button_TacticCancel.transform.localPosition = Pos_TacticCancelHidePos.transform.localPosition;
	}

	void OnTacticCancel()
	{
		// Hands the cancel to the battle core script.
		var scriptBF = WarcloudApp.BF.CoreScript;
		scriptBF.CancelTactic();

	}


	#endregion		
}
