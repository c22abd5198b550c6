/*
 * Runs the ladder dialog: it shows the player's rank and animated rating, switches between
 * ranking, status and fame tabs, and starts a ladder match. Start sets up the tabs and picks the
 * first one, and SelectTab activates one TabContent, deactivates the other two and refreshes the
 * score. OnStartGame checks energy and other combat, then sends a FindLadderEnemy request. On
 * success CO_FindEnemyOK holds the search panel for fixed delays, then CO_RecoverAndDeploy prompts
 * unit recovery and starts deployment. The requested flag is set when the request is sent and
 * cleared on failure or after the ready delay, and it blocks a second request in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Helper;
using UI;
using UT;
using UnityEngine;

public class dialog_ladder_main : ScriptBase
{
	public UILabel Label_Title;

	public dialog_ladder_main.TabContent tabRanking;

	public dialog_ladder_main.TabContent tabStatus;

	public dialog_ladder_main.TabContent tabFame;

	public NPCAdjutant NPC;

	public _column_tooltip_need_cost CostColumn;

	public GameObject Button_Start;

	public UILabel Label_Score;

	public UISprite Sprite_Rank;

	public UILabel Label_Rank;

	public user_decoration_panel RankDecoPanel;

	private scrolling_text_component scrollText;

	/// <summary>
	/// Starts as Invalid so the first SelectTab call is never skipped by the same-tab check.
	/// </summary>
	private dialog_ladder_main.TAB curTab = dialog_ladder_main.TAB.Invalid;

	private interpolation_value rating_value;

	private bool requested;

	private void Start()
	{
		if (!Util_ServerValue.IsEnableConfig("ladder_enabled", false))
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		// With groupIndex 0 RefreshTitle skips the tier branch and shows the plain ladder title.
		this.RefreshTitle(0);
		this.rating_value = new interpolation_value();
		// Speed at which the displayed rating moves toward its target in Update; UpdateScore sets
		// the target.
		this.rating_value.interpolation_speed = 200f;
		ObjectTag.Tagging(base.gameObject, ObjectType.Ranking, "ladder_main_ui");
		this.scrollText = base.GetComponent<scrolling_text_component>();
		this.tabRanking.Init(false);
		// Only the status tab takes custom text, because RecvLadderHistory appends an
		// unchecked-count suffix to its label through SetAddonText.
		this.tabStatus.Init(true);
		this.tabFame.Init(false);
		this.NPC.Init();
		UIHelper.SetMyNPC(this.NPC);
		this.UpdateScore();
		ladder_tab_status statusScript = this.tabStatus.content.GetComponent<ladder_tab_status>();
		if (statusScript != null)
		{
			statusScript.RequestHistoryData();
		}
		// The replay flag is used once here: the status tab opens this time, and later openings
		// fall back to the ranking tab.
		if (ContentsConfig.popupLadderReplayUI)
		{
			this.SelectTab(dialog_ladder_main.TAB.Status);
			ContentsConfig.popupLadderReplayUI = false;
		}
		else
		{
			this.SelectTab(dialog_ladder_main.TAB.Ranking);
		}
		this.OnScrollingTextFinished();
	}

	private void RefreshTitle(int groupIndex)
	{
		string titleText = string.Empty;
		string rankCode = Mode.abs_me.force.rank;
		JsonRankInfo rankInfo;
		// The tier title needs a positive group index, a known rank code and a tier from 1 to 4;
		// otherwise the generic title below is used. For example, tier 2 with group 3 formats the
		// rank_tier_2 text with 3, then puts that into the tier title format.
		if (groupIndex > 0 && !string.IsNullOrEmpty(rankCode) && Mode.meta.rankInfo.TryGetValue(rankCode, out rankInfo) && rankInfo.tier >= 1 && rankInfo.tier <= 4)
		{
			string tierName = string.Format(LangConf.GetText("rank_tier_" + rankInfo.tier), groupIndex);
			titleText = string.Format(LangConf.GetText("ladder_ui_title_tier"), tierName);
		}
		if (string.IsNullOrEmpty(titleText))
		{
			titleText = LangConf.GetText("ladder_ui_title");
		}
		this.Label_Title.text = titleText;
	}

	private bool isNoRank
	{
		get
		{
			return string.IsNullOrEmpty(Mode.abs_me.force.rank);
		}
	}

	private void Update()
	{
		this.NPC.Update();
		// The label is rewritten only when the interpolator reports a change, and an unranked
		// player sees "?" instead of the number.
		if (this.rating_value.Update())
		{
			this.Label_Score.text = ((!this.isNoRank) ? this.rating_value.curValue.ToString() : "?");
		}
	}

	private void UpdateScore()
	{
		if (Mode.abs_me.rating == null || this.isNoRank)
		{
			this.Label_Score.text = "?";
		}
		else
		{
			this.rating_value.targetValue = Mode.abs_me.rating.value;
		}
		UIHelper.SetRank(Mode.abs_me.force.rank, this.Sprite_Rank, this.Label_Rank);
	}

	private void SelectTab(dialog_ladder_main.TAB t)
	{
		// Reselecting the current tab does nothing, so its open tween and OnActivated are not
		// replayed.
		if (this.curTab == t)
		{
			return;
		}
		this.curTab = t;
		switch (t)
		{
		case dialog_ladder_main.TAB.Ranking:
		{
			this.tabRanking.Activate();
			this.tabStatus.Deactivate();
			this.tabFame.Deactivate();
			ladder_tab_ranking rankingScript = this.tabRanking.content.GetComponent<ladder_tab_ranking>();
			if (rankingScript != null)
			{
				rankingScript.OnActivated();
			}
			// Only the ranking tab refreshes the start button, so the energy cost and button state
			// are recomputed each time it opens.
			this.RefreshStartButton();
			break;
		}
		case dialog_ladder_main.TAB.Status:
		{
			this.tabRanking.Deactivate();
			this.tabStatus.Activate();
			this.tabFame.Deactivate();
			ladder_tab_status statusScript = this.tabStatus.content.GetComponent<ladder_tab_status>();
			if (statusScript != null)
			{
				statusScript.OnActivated();
			}
			break;
		}
		case dialog_ladder_main.TAB.Fame:
		{
			this.tabRanking.Deactivate();
			this.tabStatus.Deactivate();
			this.tabFame.Activate();
			ladder_tab_fame fameScript = this.tabFame.content.GetComponent<ladder_tab_fame>();
			if (fameScript != null)
			{
				fameScript.OnActivated();
			}
			break;
		}
		}
		this.UpdateScore();
	}

	/// <summary>
	/// True when current energy is at least the server-defined energy cost of one ladder match.
	/// </summary>
	private bool canStart
	{
		get
		{
			return Mode.abs_me.force.energy.current >= Util_ServerValue.Ladder.GetPlayEnergy();
		}
	}

	private void RefreshStartButton()
	{
		bool bEnableStart = this.canStart;
		int playEnergy = Util_ServerValue.Ladder.GetPlayEnergy();
		// The fourth argument is true when energy is short of the cost.
		this.CostColumn.SetColumn(CostValue.Energy, UI.TooltipUtil.GetCostIcon(CostValue.Energy), playEnergy, !bEnableStart, false);
		UIHelper.EnableButton(this.Button_Start, bEnableStart);
	}

	private void OnRankingTab()
	{
		this.SelectTab(dialog_ladder_main.TAB.Ranking);
	}

	private void OnStatusTab()
	{
		this.SelectTab(dialog_ladder_main.TAB.Status);
	}

	private void OnFameTab()
	{
		this.SelectTab(dialog_ladder_main.TAB.Fame);
	}

	private void OnCloseBtn()
	{
		this.CloseDialog();
	}

	private void CloseDialog()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Guards run in order: enough energy, no request pending, no total war in progress, no other
	/// combat underway. Each guard after the pending check shows a message when it fails, and no
	/// request is sent.
	/// </summary>
	private void OnStartGame()
	{
		if (!this.canStart)
		{
			return;
		}
		if (this.requested)
		{
			return;
		}
		JsonTotalWar totalWarInProgress = DefenseHelper.getTotalWarInProgress();
		if (totalWarInProgress != null)
		{
			Helper.View.Modal.ShowSimpleConfirm("CannotStartCombatDueToTotalWarInProgress", null);
			return;
		}
		CombatIssue combatIssue = Util.CheckCombatsUnderway();
		if (combatIssue != null)
		{
			Helper.View.Modal.ShowSimpleConfirm("text_already_combat_underway", null);
			return;
		}
		this.requested = true;
		SFXTable.Play(SFX.BUILDING_PRODUCE);
		// Real time is recorded so CO_FindEnemyOK can pad the search panel to a minimum display
		// time, independent of time scale.
		float requestStartTime = Time.realtimeSinceStartup;
		global::UnityEngine.GameObject searchPanel = base.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.LadderSearchPrefab, "ladder_search_panel");
		FindLadderEnemy findLadderEnemy = new FindLadderEnemy();
		// Success hands the request to CO_FindEnemyOK as a coroutine; failure goes straight to
		// FindEnemyFailed with the same search panel.
		Util.RPC_Send(findLadderEnemy, new RPCHandlers(delegate(object req, RPCClient client)
		{
			FindLadderEnemy req_find = (FindLadderEnemy)req;
			base.StartCoroutine(this.CO_FindEnemyOK(req_find, searchPanel, requestStartTime));
		}, delegate(object req, RPCClient client)
		{
			this.FindEnemyFailed(searchPanel, (FindLadderEnemy)req);
		}));
	}

	/// <summary>
	/// Shared by the RPC failure path and by a success reply with no enemy. It clears requested so
	/// the player can try again, and it removes the search panel.
	/// </summary>
	private void FindEnemyFailed(global::UnityEngine.GameObject searchPanel, FindLadderEnemy req)
	{
		this.requested = false;
		UnityEngine.Object.Destroy(searchPanel);
		// A "ladder-disabled" error message gets its own notice; any other failure, including a
		// null error, shows the generic search failure.
		if (req != null && req.error != null && req.error.message == "ladder-disabled")
		{
			Helper.View.Modal.ShowSimpleConfirm("LadderDisabledNow", null);
			return;
		}
		Helper.View.Modal.ShowSimpleConfirm("LadderSearchFailed", null);
	}

	private IEnumerator CO_FindEnemyOK(FindLadderEnemy rcv, global::UnityEngine.GameObject searchPanel, float requestStartTime)
	{
		float minSearchDelay = 3f;
		float readyDelay = 4f;
		float curTime = Time.realtimeSinceStartup;
		float elapsedTime = curTime - requestStartTime;
		// Keeps the search panel up for at least minSearchDelay seconds: a reply after 1.2 s waits
		// 1.8 s more, and a reply after 5 s does not wait.
		if (elapsedTime < minSearchDelay)
		{
			yield return new WaitForSeconds(minSearchDelay - elapsedTime);
		}
		JsonLadderForce enemy = rcv.response.enemy_force;
		if (enemy == null)
		{
			this.FindEnemyFailed(searchPanel, rcv);
			yield break;
		}
		SFXTable.Play(SFX.EXPLOSION2);
		// The panel shows its ready state for readyDelay seconds while requested stays true, so
		// further start presses are ignored.
		searchPanel.SendMessage("ShowReady", rcv, SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(readyDelay);
		this.requested = false;
		// A failure while applying the returned force is only logged, and only when logging is
		// enabled, so the match still proceeds.
		try
		{
			Helper.Net.update_force(rcv.response.force);
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(ex);
			}
		}
		UnityEngine.Object.Destroy(searchPanel);
		ladder_tab_ranking.ClearCache();
		ladder_tab_status.ClearHistoryCache();
		base.StartCoroutine(this.CO_RecoverAndDeploy(rcv));
		yield break;
	}

	/// <summary>
	/// Counts field units the player owns that are below full hp, looking each up in
	/// Mode.abs_me.units; field units missing there are not counted. Two or more damaged units open
	/// the recover-all dialog, and exactly one opens a heal or revive command for that unit. In
	/// both cases the coroutine polls each frame until the related dialogs close, then deploys.
	/// </summary>
	private IEnumerator CO_RecoverAndDeploy(FindLadderEnemy rcv)
	{
		JsonLadderForce enemy = rcv.response.enemy_force;
		int needRecoverCount = 0;
		JsonUnit firstUnit = null;
		JsonLadderField myField = rcv.response.field;
		if (myField != null && myField.units != null)
		{
			foreach (JsonDefenseUnit unit in myField.units)
			{
				JsonUnit ju;
				if (Mode.abs_me.units.TryGetValue(unit.id, out ju) && ju.hp < ju.hp_max)
				{
					if (firstUnit == null)
					{
						firstUnit = ju;
					}
					needRecoverCount++;
				}
			}
		}
		if (needRecoverCount > 1)
		{
			Util.AddHelpPanel(string.Empty, "NeedRecoverAllForLadder", null);
			Helper.View.Modal.ShowRecoverAllUnits();
			// The first yield gives the dialogs a frame to appear before the tag check; the loop
			// ends once neither the recovery dialog nor a confirm dialog is active.
			for (;;)
			{
				yield return null;
				if (!ObjectTag.IsActive(ObjectType.Dialog, "unit_recover") && !ObjectTag.IsActive(ObjectType.Dialog, "SimpleConfirmDialog"))
				{
					break;
				}
			}
		}
		else if (needRecoverCount == 1 && firstUnit != null)
		{
			Util.AddHelpPanel(string.Empty, "NeedRecoverOneForLadder", null);
			for (;;)
			{
				yield return null;
				if (!ObjectTag.IsActive(ObjectType.Dialog, "help"))
				{
					break;
				}
			}
			global::UnityEngine.GameObject unit = TagUtil.FindUnit(firstUnit.id);
			if (unit != null)
			{
				UnitControl uc = Util.GetUnitControl(unit);
				if (uc != null)
				{
					// A unit at 0 hp or below gets the revive command; a damaged unit that is
					// still alive gets the heal command.
					if (firstUnit.hp <= 0)
					{
						UI.TooltipHelper.UnitCommand.ShowRevive(uc);
					}
					else
					{
						UI.TooltipHelper.UnitCommand.ShowHeal(uc);
					}
				}
			}
			for (;;)
			{
				yield return null;
				if (!ObjectTag.IsActive(ObjectType.Dialog, "unit_command"))
				{
					break;
				}
			}
		}
		if (ContentsConfig.ladder_adjust_enemy_unit_by_leadership)
		{
			Helper.Net.FixLadderEnemyDeploy(enemy);
		}
		LadderHelper.StartDeploy(myField, enemy, CombatSimulator.CURRENT_VERSION, -1, rcv.response.random_seed);
		yield break;
	}

	private void OnScrollingTextFinished()
	{
		this.scrollText.BeginScroll(LangConf.GetText(TextTable.ladderNPCChat.getText()), 1f);
	}

	private void OnClose()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnClickRank()
	{
		Helper.View.Modal.ShowRankInfoDialog();
	}

	private void RecvLadderHistory(GetLadderHistory.Response data)
	{
		// Null, missing or empty history returns without touching the tab, so any earlier suffix
		// stays.
		if (data == null || data.history == null || data.history.Length == 0)
		{
			return;
		}
		// Counts entries not yet applied. With 5 entries of which 2 are unapplied, 2 is put into
		// the format and appended to the status tab label; when none are unapplied the suffix is
		// cleared.
		int uncheckCount = 0;
		foreach (GetLadderHistory.LadderHistory ladderHistory in data.history)
		{
			if (!ladderHistory.applied)
			{
				uncheckCount++;
			}
		}
		if (uncheckCount > 0)
		{
			string format = LangConf.GetText("unchecked_ladder_history_count_format");
			string addonText = string.Format(format, uncheckCount);
			this.tabStatus.SetAddonText(addonText);
		}
		else
		{
			this.tabStatus.SetAddonText(string.Empty);
		}
	}

	/// <summary>
	/// When the player is not logged in, FBCallback posts only after a login that reports no error,
	/// so a failed login posts nothing.
	/// </summary>
	private void OnFacebookShare()
	{
		if (!FB.IsLoggedIn)
		{
			ExternalAPIModule.FacebookLogin(new global::Facebook.FacebookDelegate(this.FBCallback));
		}
		else
		{
			this.PostOnFacebook();
		}
	}

	private void PostOnFacebook()
	{
		// The post happens only if the player confirms, and the screenshot feed gets the player's
		// nickname as its name parameter.
		Helper.View.Modal.ShowSimpleAsk("text_ask_for_screenshot_posting_to_fb", "fb_icon", "facebook", delegate
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("name", Mode.abs_me.force.nickname);
			base.StartCoroutine(FBHelper.CO_FacebookScreenShotFeed("share_wargame_ranking", dictionary));
		}, delegate
		{
		});
	}

	private void FBCallback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			return;
		}
		this.PostOnFacebook();
	}

	/// <summary>
	/// Invalid serves only as the initial curTab value and has no case in SelectTab.
	/// </summary>
	public enum TAB
	{
		Ranking,
		Status,
		Fame,
		Invalid
	}

	/// <summary>
	/// Pairs a tab button with its content. Init must run before Activate, Deactivate or
	/// SetAddonText, because it caches the background, its original scale and the label.
	/// </summary>
	[Serializable]
	public class TabContent
	{
		public GameObject tab;

		public GameObject content;

		public UIGrid grid;

		private UISlicedSprite background;

		private Vector3 background_org_scale;

		private UILabel text;

		private string text_key;

		public void Init(bool useCustomText)
		{
			Transform bg = this.tab.transform.FindChild("bg/bg");
			if (bg != null)
			{
				this.background_org_scale = bg.localScale;
				this.background = bg.gameObject.GetComponent<UISlicedSprite>();
			}
			Transform textTransform = this.tab.transform.FindChild("text");
			if (textTransform != null)
			{
				this.text = textTransform.gameObject.GetComponent<UILabel>();
			}
			// With custom text, the localization key is kept and the UILocalize component is
			// destroyed after one pass. SetAddonText can then rebuild the label as base text plus
			// suffix without the component overwriting it.
			if (useCustomText && this.text != null)
			{
				UILocalize local = this.text.gameObject.GetComponent<UILocalize>();
				if (local != null)
				{
					this.text_key = local.key;
					local.Localize();
					UnityEngine.Object.Destroy(local);
				}
			}
			// Content starts hidden at zero scale, ready for the grow tween in Activate.
			if (this.content != null)
			{
				UIHelper.SetActive(this.content, false);
				this.content.transform.localScale = Vector3.zero;
			}
		}

		public void SetAddonText(string txt)
		{
			// Does nothing unless Init found a localization key, which requires useCustomText.
			if (!string.IsNullOrEmpty(this.text_key))
			{
				string text = LangConf.GetText(this.text_key);
				this.text.text = text + txt;
			}
		}

		public void Activate()
		{
			if (this.background != null)
			{
				this.background.color = new Color(1f, 1f, 1f);
				// The active tab's background is 4 units wider in x than its original scale, and
				// Deactivate restores the original.
				this.background.gameObject.transform.localScale = this.background_org_scale + new Vector3(4f, 0f, 0f);
			}
			if (this.text != null)
			{
				this.text.color = new Color(1f, 1f, 1f);
			}
			if (this.content != null)
			{
				UIHelper.SetActive(this.content, true);
				// Content is set to full scale so the grid lays out at its real size, then it
				// collapses to zero and tweens back to full over 0.15 s.
				this.content.transform.localScale = Vector3.one;
				this.grid.Reposition();
				this.content.transform.localScale = Vector3.zero;
				TweenScale tweenScale = TweenScale.Begin(this.content, 0.15f, Vector3.one);
			}
		}

		public void Deactivate()
		{
			if (this.background != null)
			{
				this.background.color = new Color(0.77f, 0.77f, 0.77f);
				this.background.gameObject.transform.localScale = this.background_org_scale;
			}
			if (this.text != null)
			{
				this.text.color = new Color(0.77f, 0.77f, 0.77f);
			}
			// Only active content is tweened closed. It is deactivated when the shrink tween
			// finishes, and the null check covers content destroyed in the meantime.
			if (this.content != null && this.content.activeInHierarchy)
			{
				TweenScale tweenScale = TweenScale.Begin(this.content, 0.15f, Vector3.zero);
				tweenScale.onFinished = delegate(UITweener tween)
				{
					if (this.content != null)
					{
						UIHelper.SetActive(this.content, false);
					}
				};
			}
		}
	}
}
