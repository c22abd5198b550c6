/*
 * Drives the top HUD strip that shows level, fame, experience, supply, fuel, energy, gold, cash,
 * VIP level, unit count and mission badges. Start wires or destroys buttons depending on whether
 * the player is at home, in an invasion battle or elsewhere, and caches labels, slider entries and
 * the cash button's collider. Update then refreshes labels, progress sliders, the energy
 * countdown, the mission badge, the unit count and the PVP shield notice. Each shown value is
 * lowered by pending drop rewards that ApplyDropRewardValue accumulates. A review-mission check
 * runs as a coroutine guarded by two static flags shared with the reward RPC. A second coroutine
 * polls corps chat on a timer, and a scrolling ticker shows the newest message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static WarcloudApp;
using static Delegate;

public class _main_top_Anchor : MonoBehaviour {
	public _HudObjects Exp;
	public GameObject Level_Label;
	public _HudObjects Fame;
	public GameObject FameLevel_Label;
	public GameObject Vip_Button;
	public GameObject EnergyGroup;
	public GameObject EnergyTime_Label;
	public GameObject Panel_Energy;
	public GameObject Panel_Supply;
	public GameObject Pos_EnergyInBattle;
	public GameObject Pos_EnergyInTotalwar;
	public GameObject Pos_SupplyInBattle;
	public GameObject Pos_SupplyInTotalwar;
	public _HudObjects Munition;
	public _HudObjects Fuel;
	public _HudObjects Energy;
	public GameObject GoldGroup;
	public GameObject Gold;
	public GameObject Cash;
	public GameObject Cash_Button;
	public GameObject CashEvent_Button;
	public UI.LabelButton Mission_Button;
	public UISprite MissionCount_Sprite;
	public GameObject Panel_MissionEvent;
	public UI.SpriteButton Return_Button;
	public GameObject UnitCountPanel;
	public UILabel Label_UnitCount;
	public UISprite Sprite_UnitIcon;
	public GameObject Ranking_Button;
	public GameObject Panel_ExtendedCash;
	/// <summary>
	/// Collider center and size captured in Start, so ShowExtendedCashPanel can restore the cash
	/// button's hit area after enlarging it.
	/// </summary>
	private Vector3 orgCashColliderPos;
	private Vector3 orgCashColliderSize;
	public GameObject[] HideInCombat;
	public UISprite vipSpriteSupply;
	public UISprite vipSpriteFuel;
	public UISprite vipSpriteCoin;
	public GameObject panelGameEvent;

	// CORPS CHAT
	public scrolling_text_component chatText;

	public GameObject[] HideInOperation;

	/// <summary>
	/// Not serialized, so the inspector never sets it; Start overwrites the default of 5 with the
	/// server-provided chat refresh interval.
	/// </summary>
	[NonSerialized]
	private float chat_refresh_interval = 5;
	private UILabel level_;
	private UILabel slevel_;
	private UILabel sexp_;
	private UILabel energyTime_;
	private UILabel gold_;
	private UILabel cash_;
	/// <summary>
	/// Stays false until update_hud first runs while neither the operation nor the corps_main
	/// dialog is active; at that point the HUD layer is switched from "null" to "Default".
	/// </summary>
	private bool isValid;
	/// <summary>
	/// Update returns early whenever interval.Pass is true, and Refresh and ApplyDropRewardValue
	/// call SetOneTimePass on this same checker.
	/// </summary>
	private IntervalChecker interval = new IntervalChecker(1);
	/// <summary>
	/// -1 marks "not read yet", so the first energy reading is only stored and does not broadcast
	/// an inventory refresh.
	/// </summary>
	private int lastCheckedEnergy = -1;
	/// <summary>
	/// Per-RewardValue amounts subtracted from the server totals before display, indexed by casting
	/// the enum, so every RewardValue used must fall in 0..6.
	/// </summary>
	private int[] dropRewardValues = new int[7];
	/// <summary>
	/// Slider entries by index: 0 exp, 3 energy, 4 munition, 5 fuel, 6 fame; Start assigns no
	/// slider to entries 1 and 2.
	/// </summary>
	private SLIDERCHECK[] cacheSliderValues = new SLIDERCHECK[7];
	private float mission_update_time_elapsed = 0f;
	/// <summary>
	/// Static, so mission ids already announced with a notification sound stay remembered across
	/// HUD instances.
	/// </summary>
	private static readonly Dictionary<string, JsonAchievement> UncheckedMissions = new Dictionary<string, JsonAchievement>();
	/// <summary>
	/// Last shield time seen by update_pvp; -1 ensures the first non-positive reading counts as a
	/// change.
	/// </summary>
	private float prev_shield_remain_time = -1f;
	private float mission_update_time_interval = 0.5f;
	/// <summary>
	/// Holds only the newest chat line waiting to scroll; each newer arrival overwrites it.
	/// </summary>
	string pending_chat_message = string.Empty;

	/// <summary>
	/// Static re-entry guards: one covers a running check_event_missions, the other covers an
	/// outstanding review-reward request.
	/// </summary>
	private static bool in_check_event = false;
	private static bool in_event_reward = false;

	void Start () {
		// The server interval replaces the field default before CO_UpdateChat starts below,
		// because the coroutine reads it.
		chat_refresh_interval = Util_ServerValue.Corps.GetChatRefreshInterval();
		UIHelper.SetActive(chatText.gameObject, false);

		UIHelper.HideFromStart(this.gameObject);
		this.level_			= this.Level_Label.GetComponent<UILabel>();
		this.slevel_		= this.FameLevel_Label.GetComponent<UILabel>();
		this.energyTime_	= this.EnergyTime_Label.GetComponent<UILabel>();
		this.gold_			= this.Gold.GetComponent<UILabel>();
		this.cash_			= this.Cash.GetComponent<UILabel>();

		// Must run before the ShowExtendedCashPanel call near the end of Start, which relies on
		// these saved values.
		BoxCollider collider = Cash_Button.GetComponent<BoxCollider>();
		orgCashColliderPos = collider.center;
		orgCashColliderSize = collider.size;

		UIHelper.SetActive(this.Ranking_Button, Main.Script.isBasecamp);
		// The game event panel survives only in basecamp at home; elsewhere it is destroyed and
		// nulled, and ShowCashEventButton then returns immediately.
		if (!Main.Script.isBasecamp || !Mode.AtHome) {
			NGUITools.Destroy(panelGameEvent);
			panelGameEvent = null;
		}
		if(Mode.AtHome == true)
		{
			this.Cash_Button.AddComponent<_OpenCashDialog>();
			this.Mission_Button.mButton.AddComponent<_OpenMissionDialog>();
			NGUITools.Destroy(this.Return_Button.mButton);
			NGUITools.Destroy(this.Return_Button.mSprite);
			this.Return_Button = null;
		}
		else
		{
			this.Cash_Button.AddComponent<_OpenCashDialog>();
			// During an invasion battle there is no return button, so later null checks such as
			// EnableReturnButton's apply.
			if(Mode.AtInvasion && Main.Script.isBattle)
			{
				NGUITools.Destroy(this.Return_Button.mButton);
				NGUITools.Destroy(this.Return_Button.mSprite);
				this.Return_Button = null;
			}
			else
			{
				this.Return_Button.mButton.AddComponent<_ReturnBasecamp>();
				UIImageButton comp = this.Return_Button.mButton.GetComponent<UIImageButton>();
				// Any nationality other than "us" gets the germany sprite set, and MarkAsChanged
				// makes the target sprite redraw with the new name.
				if(Mode.nationality == "us")
				{
					comp.hoverSprite		= "btn_returnhome_Normal";
					comp.normalSprite		= "btn_returnhome_Normal";
					comp.pressedSprite		= "btn_returnhome_Push";
					comp.target.spriteName	= "btn_returnhome_Normal";
					comp.target.MarkAsChanged();
				}
				else
				{
					comp.hoverSprite		= "btn_returnhome_germany_Normal";
					comp.normalSprite		= "btn_returnhome_germany_Normal";
					comp.pressedSprite		= "btn_returnhome_germany_Push";
					comp.target.spriteName	= "btn_returnhome_germany_Normal";
					comp.target.MarkAsChanged();
				}
			}
			// Outside home the mission button, its label and count sprite and the ranking button
			// are destroyed, and the references are nulled where later code tests them.
			NGUITools.Destroy(Mission_Button.mButton);
			Mission_Button.mButton = null;

			// 3.0 맵에서 랭킹버튼 제거
			NGUITools.Destroy(this.Ranking_Button);
			this.Ranking_Button = null;

			NGUITools.Destroy(this.Mission_Button.mLabel);
			this.Mission_Button.mLabel = null;

			NGUITools.Destroy(this.MissionCount_Sprite.gameObject);
		}

        Sprite_UnitIcon.spriteName = Util.GetUnitIcon();

        // The HUD starts on the "null" layer; update_hud moves it to "Default" once the isValid
        // condition is met.
        NGUITools.SetLayer(this.gameObject, LayerMask.NameToLayer("null"));

        // Clears pending drop rewards so the first update shows raw server totals.
        ResetDropRewardValues();
        this.Refresh();

        for (int i = 0 ; i < this.cacheSliderValues.Length; i++) {
            this.cacheSliderValues[i] = new SLIDERCHECK();
        }
        this.cacheSliderValues[0].slider = Exp.Progress;
        this.cacheSliderValues[6].slider = Fame.Progress;
        this.cacheSliderValues[4].slider = Munition.Progress;
        this.cacheSliderValues[5].slider = Fuel.Progress;
        this.cacheSliderValues[3].slider = Energy.Progress;

        JsonForce force = Mode.abs_me.force;
        // Sliders are set directly here, so they open at current values rather than animating from
        // zero.
        Exp.Progress.sliderValue = force.exp / (float)force.exp_max;
        Fame.Progress.sliderValue = force.fame / (float)force.fame_max;
        Munition.Progress.sliderValue = force.supply / (float)force.supply_max;
        Fuel.Progress.sliderValue = force.fuel / (float)force.fuel_max;
        Energy.Progress.sliderValue = force.energy.current / (float)force.energy.max;

        // Each child anchor is pointed at the UI camera so positions resolve against that camera.
        UIAnchor[] anchors = GetComponentsInChildren<UIAnchor>();
        foreach (UIAnchor a in anchors) {
            a.uiCamera = WarcloudApp.UICam.uiCamera.camera;
        }
		// Starts collapsed, which also resets the collider and decides the cash event button
		// through ShowCashEventButton.
		ShowExtendedCashPanel(false);
		UIHelper.SetActive(Vip_Button, true);

		StartCoroutine(CO_UpdateChat());

		string adManagerName = ADCAdManager.Instance.name;
	}

    /// <summary>
    /// Call when pending rewards have been applied to the server totals, otherwise the HUD keeps
    /// subtracting them.
    /// </summary>
    public void ResetDropRewardValues() {
        for (int i = 0 ; i < dropRewardValues.Length ; i++)
            dropRewardValues[i] = 0;
    }

	void Update () {
		if (interval.Pass)
		    return;

		// While either loading screen is active, Refresh is called and the HUD, mission, unit and
		// PVP updates are skipped for that frame.
		ObjectTag loading = ObjectTag.Find(ObjectType.Environment, "loading");
		ObjectTag loading_basecamp = ObjectTag.Find(ObjectType.Environment, "loading_basecamp");
		//로딩화면 혹은 힘을 갱신하지 못했을 경우 리프레쉬
		if (null != loading && loading.gameObject.activeInHierarchy)
        {
			this.Refresh();
            return;
        }
        else if (null != loading_basecamp && loading_basecamp.gameObject.activeInHierarchy)
        {
            this.Refresh();
            return;
        }

        update_hud();
        update_social();
        // Mission badges are only updated in the BASECAMP_MINE state.
        if(Mode.IsState(Mode.STATE.BASECAMP_MINE))
            update_mission();
        update_unit();
        update_pvp();
	}

    /// <summary>
    /// Accumulates and clamps at zero, so a negative value can cancel earlier additions but never
    /// push the total below zero; e.g. 30 then -50 leaves 0.
    /// </summary>
    public void ApplyDropRewardValue(RewardValue _type, int _value) {
        dropRewardValues[(int)_type] = Mathf.Max(0, dropRewardValues[(int)_type] + _value);
        this.interval.SetOneTimePass();
    }

	public void Refresh() {
		this.interval.SetOneTimePass();
	}

	public void HideInCombatPanels() {
		if (HideInCombat != null) {
			for (int i = 0; i < HideInCombat.Length; i++) {
				UIHelper.SetActive(HideInCombat[i], false);
			}
		}

		bool isTotalWar = false;
		// Each link is null-checked, so outside a combat with a known type this stays false.
		if (Main != null && Main.Script != null && Main.Script.combatIssue != null && Main.Script.combatIssue.JCombatType != null) {
			isTotalWar = Main.Script.combatIssue.JCombatType.isTotalWar;
		}

		// The supply panel is hidden when tactics need no supply, or in total war.
		if (ContentsConfig.tactic_require_supply == false || isTotalWar == true) {
			UIHelper.SetActive(Panel_Supply, false);
		}

		// Replay, ladder and corps combat hide the energy panel; otherwise both panels move to the
		// total war or the normal battle anchor. Energy is placed by local position and supply by
		// world position.
		if(ContentsConfig.combatReplayMode == true || ContentsConfig.ladderCombatMode == true || ContentsConfig.corpsCombatMode == true)
		{
			UIHelper.SetActive(Panel_Energy.gameObject, false);
		}
		else if (isTotalWar == true) {
			Panel_Energy.transform.localPosition = Pos_EnergyInTotalwar.transform.localPosition;
			Panel_Supply.transform.position = Pos_SupplyInTotalwar.transform.position;
		}
		else {
			Panel_Energy.transform.localPosition = Pos_EnergyInBattle.transform.localPosition;
			Panel_Supply.transform.position = Pos_SupplyInBattle.transform.position;
		}
	}

	private void update_hud() {
		if(null == Util.RPC) return;
		if(null == Mode.me) return;

		JsonForce force = Mode.abs_me.force;
		if(null == force) return;

		// Shown value = server value minus pending drop reward, floored at 0; e.g. cash 100 with
		// 30 pending shows 70.
		int cash	   = Mathf.Max(0, force.cash - dropRewardValues[(int)RewardValue.Cash]);
		int coin	   = Mathf.Max(0, force.coin - dropRewardValues[(int)RewardValue.Coin]);
		int fuel	   = Mathf.Max(0, force.fuel - dropRewardValues[(int)RewardValue.Fuel]);
		int supply	   = Mathf.Max(0, force.supply - dropRewardValues[(int)RewardValue.Supply]);
		int exp		   = Mathf.Max(0, force.exp - dropRewardValues[(int)RewardValue.Exp]);
		int energy     = Mathf.Max(0, force.energy.current - dropRewardValues[(int)RewardValue.Energy]);

		this.cash_.text       = cash.ToString();
		this.gold_.text       = coin.ToString();

		this.Munition.Label.text = supply.ToString();
		this.Fuel.Label.text     = fuel.ToString();
		this.Energy.Label.text   = energy.ToString();

		// Amounts above their maximum turn red, e.g. supply 120 with supply_max 100.
		if (supply <= force.supply_max)
		{
			this.Munition.Label.color = Color.white;
		}
		else
		{
			this.Munition.Label.color = Color.red;
		}

		if (fuel <= force.fuel_max)
		{
			this.Fuel.Label.color = Color.white;
		}
		else
		{
			this.Fuel.Label.color = Color.red;
		}

		this.Exp.Label.text = exp.ToString();

		this.level_.text = string.Concat(string.Empty, force.level);

		// Change records the target ratio; the loop further down animates only entries flagged as
		// changed.
		cacheSliderValues[0].Change(exp / (float)force.exp_max);
		cacheSliderValues[3].Change(energy / (float)force.energy.max);

		int fame  = Mathf.Max(0, force.fame - dropRewardValues[(int)RewardValue.Fame]);
		this.cacheSliderValues[6].Change(fame / (float)force.fame_max);

		this.Fame.Label.text = fame.ToString();

		this.slevel_.text = string.Concat(string.Empty, force.fame_level);

		// Fuel and supply ratios are computed only for a positive maximum; otherwise the slider is
		// set straight to 0.
		if(0 < force.fuel_max) {
			this.cacheSliderValues[5].Change(fuel / (float)force.fuel_max);
		}
		else
		{
			this.Fuel.Progress.sliderValue = 0f;
		}
		if (0 < force.supply_max) {
			this.cacheSliderValues[4].Change(supply / (float)(force.supply_max));
		}
		else
		{
			this.Munition.Progress.sliderValue = 0f;
		}

		if(false==isValid) {
			// The two nested ifs together require both dialogs to be inactive.
			if(false==ObjectTag.IsActive(ObjectType.Dialog, "operation"))
			if(false==ObjectTag.IsActive(ObjectType.Dialog, "corps_main")) {
				NGUITools.SetLayer(this.gameObject, LayerMask.NameToLayer("Default"));
				isValid = true;
			}
		}

		foreach(SLIDERCHECK w in this.cacheSliderValues) {
			if(w.changed) {
				UIHelper.MoveSlider(w, 0.5f);
			}
		}

		if (Level_Label.activeInHierarchy) {
			string vip_level = Util_ServerValue.vip_level;
			// VIP level arrives as a string; "0" hides the button.
			if (vip_level == "0") {
				NGUITools.SetActive(Vip_Button, false);
			} else {
				NGUITools.SetActive(Vip_Button, true);
				UILabel l = Vip_Button.GetComponentInChildren<UILabel>();
				if (null != l) {
					l.text = vip_level;
				}

				UISlicedSprite i = Vip_Button.GetComponentInChildren<UISlicedSprite>();
				// Pairs of levels share a badge, e.g. "4" gives vip_small_34, and any other value,
				// such as "7", gives vip_small_7.
				if ("1" == vip_level || "2" == vip_level) {
					i.spriteName = "vip_small_12";
				} else if ("3" == vip_level || "4" == vip_level) {
					i.spriteName = "vip_small_34";
				} else if ("5" == vip_level || "6" == vip_level) {
					i.spriteName = "vip_small_56";
				} else {
					i.spriteName = "vip_small_7";
				}
			}
		}

		// When the experience bar is not active and enabled, the VIP button is hidden as well.
		if ( ! Exp.Progress.isActiveAndEnabled) {
			if (Vip_Button.activeInHierarchy) {
				NGUITools.SetActive(Vip_Button, false);
			}
		}
	}

	public void HideUnitCountPanel() {
		UIHelper.SetActive(UnitCountPanel, false);
	}

	public void HideRankingButton() {
		if (Ranking_Button != null) {
			UIHelper.SetActive(Ranking_Button, false);
		}
	}

	public void ShowExtendedCashPanel(bool show) {
		if (Panel_ExtendedCash == null) {
			return;
		}
		try {
			UIHelper.SetActive(Panel_ExtendedCash, show);
			// Runs after the panel's active state is set, because ShowCashEventButton reads
			// Panel_ExtendedCash.activeSelf.
			ShowCashEventButton(!show);
			BoxCollider collider = Cash_Button.GetComponent<BoxCollider>();
			float INCASH_HEIGHT = 70;
			if (show == true) {
				// The collider grows to a height of 70 and shifts down so its top stays where the
				// original top was (center y taken as 0); e.g. original height 40 gives center y
				// -15, spanning -50..20, where the original spanned -20..20.
				collider.center = new Vector3(orgCashColliderPos.x, -(INCASH_HEIGHT-orgCashColliderSize.y)*0.5f, orgCashColliderPos.z);
				collider.size = new Vector3(orgCashColliderSize.x, INCASH_HEIGHT, orgCashColliderSize.z);
			}
			else {
				collider.center = orgCashColliderPos;
				collider.size = orgCashColliderSize;
			}
		}
		catch (Exception ex) {
			if (DebugHelper.enableLog)
				Debug.LogWarning(ex);
		}
	}

	public void ShowCashEventButton(bool needShow) {
		if (panelGameEvent == null) {
			return;
		}
		// The event button shows only if requested, the extended cash panel is hidden, and
		// Mode.hasCashEvent is true.
		bool show = needShow && Panel_ExtendedCash.activeSelf == false;
		if (show && !Mode.hasCashEvent) {
			show = false;
		}
		UIHelper.SetActive(CashEvent_Button, show);
	}
	private void OnClickCashEvent() {
		Helper.View.PopupCashEventDialog();
	}

	private void update_unit() {
		if (UnitCountPanel.activeInHierarchy) {
			int unitCount	= Mode.abs_me.force.leadership;
			int unitMaxCount= Mode.abs_me.force.leadership_max;

			Label_UnitCount.text	= string.Concat(unitCount , "/" , unitMaxCount);
			// Leadership above its maximum is drawn in the red label color.
			Label_UnitCount.color	= unitCount <= unitMaxCount ? Color.white : Util.ColorLabelRed;
		}
	}

	private void update_pvp() {
		if (Mode.IsMine() && null != Mode.abs_me.shield) {
			float shield_remain_time = Mode.abs_me.shield.shield_remain_time;
			// A notification fires once per time the shield runs out: the time must be
			// non-positive and valid, differ from the previous reading, and the flag must be set.
			if (shield_remain_time <= 0f && Mode.abs_me.shield.is_valid_shield_remain_time == true) {
				if (shield_remain_time != prev_shield_remain_time && ContentsConfig.showPVPShieldOff == true) {
					int limitLevel = Util_ServerValue.PVP.EnableLevel;
					if (Mode.abs_me.force.level >= limitLevel) {
						string pvpTitle = LangConf.GetText("text_notification_pvp");
						string pvpDesc = LangConf.GetText("text_notification_pvp_shield_off");
						Util.AddNotification(pvpTitle, pvpDesc);
					}
					// The flag is cleared even when the player is below the PVP level, so no
					// notification follows until the shield time turns positive or invalid again.
					ContentsConfig.showPVPShieldOff = false;
				}
			} else {
				ContentsConfig.showPVPShieldOff = true;
			}
			prev_shield_remain_time = shield_remain_time;
		}
	}

	private void update_social() {
		JsonForce force = Mode.abs_me.force;
		bool energySpinActive = false;
		if(Main.Script.isBasecamp) {
			if(force.energy.current < force.energy.max) {
				if(null != force.EnRegenTime) {
					// EnRegenTime is compared against Time.realtimeSinceStartup, so it is kept on
					// that clock; the truncated remainder is formatted as mm:ss.
					float period = ((float)force.EnRegenTime) - Time.realtimeSinceStartup;
					this.energyTime_.text = string.Format(LangConf.GetText("text_energy_charge_next_time"), MinuteSeconds((int)period));
					energySpinActive = true;
				}
			}
			// Each change after the first reading tells the inventory dialog to refresh.
			if(lastCheckedEnergy != force.energy.current) {
				if(lastCheckedEnergy != -1) {
					ObjectTag.BroadcastMessage(ObjectType.Dialog, "inventory", "RefreshAll");
				}
				lastCheckedEnergy = force.energy.current;
			}
		}
		// The energy countdown group shows only in basecamp while energy is below its maximum and
		// a regen time is known.
		UIHelper.SetActive(EnergyGroup, energySpinActive);
	}

	private void update_mission() {
		// Skips work while the button exists but is hidden; a destroyed (null) button does not
		// stop the update.
		if (Mission_Button.mButton != null && !Mission_Button.mButton.activeInHierarchy) {
			return;
		}

		int unchecked_mission_count = 0;
		foreach(JsonAchievement entry in Mode.abs_me.missions.Values) {
			if (entry.is_checked == false) {
				unchecked_mission_count += 1;
				// The sound plays once per mission id. An id stays in the set until its mission
				// leaves the list, so it does not sound again even if checked and unchecked.
				if (!UncheckedMissions.ContainsKey(entry.id)) {
					SFXTable.Play(SFX.NOTIFICATION);
					UncheckedMissions.Add(entry.id, entry);
				}
			}
		}

		if (Mission_Button.mLabel != null) {
			if (0 < unchecked_mission_count) {
				Mission_Button.mLabel.enabled = true;
				MissionCount_Sprite.enabled = true;
				Mission_Button.mLabel.text = "New";
			}
			else {
				Mission_Button.mLabel.enabled = false;
				MissionCount_Sprite.enabled = false;
			}
			if (Panel_MissionEvent != null && Mode.AtHome) {
				bool isMissionEvent = false;
				if (Mode.abs_me.game_events != null && Mode.abs_me.game_events.Count > 0) {
					foreach (var eventInfo in Mode.abs_me.game_events.Values) {
						// Only the first condition of each event is tested; one unchecked,
						// unreceived event is enough to show the panel.
						if (eventInfo.isChecked == false && eventInfo.conditions[0].received == false) {
							isMissionEvent = true;
					    	break;
						}
					}
				}

				UIHelper.SetActive(Panel_MissionEvent, isMissionEvent);
			}
		}

		mission_update_time_elapsed += Time.deltaTime;
		// Every 0.5 s of accumulated frame time, stale ids are pruned and the review-mission check
		// is started.
		if (mission_update_time_elapsed > mission_update_time_interval) {
			mission_update_time_elapsed = 0f;
			// Keys are copied first because removing entries while enumerating the dictionary
			// would throw.
			string[] array = new string[UncheckedMissions.Count];
			UncheckedMissions.Keys.CopyTo(array, 0);
			foreach(string id in array) {
				if (false == Mode.abs_me.missions.ContainsKey(id)) {
					UncheckedMissions.Remove(id);
				}
			}

			Util.StartCoroutine(check_event_missions());
		}

	}

	/// <summary>
	/// Zero-pads minutes and seconds to two digits; e.g. 125 gives "02:05", and minutes of 100 or
	/// more print all their digits.
	/// </summary>
	private string MinuteSeconds(int _i)
	{
		string result = string.Empty;
		int minute	   = _i / 60;
		int seconds	   = _i % 60;

		if (minute < 10)
		{
			result += string.Concat("0", minute);
		}
		else
		{
			result += minute.ToString();
		}

		result += ":";

		if (seconds < 10)
		{
			result += string.Concat("0", seconds);
		}
		else
		{
			result += seconds.ToString();
		}

		return result;
	}

	private void OnRanking()
	{
		// Creates the ranking dialog only when none is stored in BC.UI.Ranking.
		if (null == BC.UI.Ranking) {
			BC.UI.Ranking = Main.Script.AddPrefab(UICam.mainObject, BC.UI.RankingPrefab, "RankingDialog");
		}
	}

	private void OnCashCharge() {
		Helper.View.PopupCashDialog();
	}

	private void OnVipInfo() {
		Helper.View.PopupVipInfo();
	}

	private IEnumerator check_event_missions() {
		// Bails out while another check is running or a reward request is outstanding, so the
		// review dialog is not stacked.
		if (in_check_event == true)	yield break;
		if (in_event_reward == true)	yield break;
		in_check_event = true;

		// Waits one frame before reading missions.
		yield return null;

		// The review mission id depends on nationality: "24" for US, "ger-24" otherwise.
		string review_mission = (TypeUtil.isUS(Mode.nationality) ? "24" : "ger-24");
		if (Mode.abs_me.missions.ContainsKey(review_mission)) {
			JsonAchievement ja = Mode.abs_me.missions[review_mission];
			if (ja.is_checked == false) {
				// The server is told the mission is checked, and the review dialog is shown in the
				// same pass.
				SendCheckMission(ja);
				ShowEventDialog(ja);
			}
		}

		// Reset at the end so the next timed pass in update_mission can run the check again.
		in_check_event = false;
	}

	/// <summary>
	/// The server response's force replaces the local force on success; failure is ignored.
	/// </summary>
	public void SendCheckMission(JsonAchievement _target) {
		CheckAchievement request = new CheckAchievement(_target.id);
		Util.RPC_Send(request, new RPCHandlers(
			delegate(object req, RPCClient client) {
				CheckAchievement _req = (CheckAchievement) req;
				Helper.Net.update_force(_req.response.force);
			},
			delegate(object req, RPCClient client) { }));
	}

	public static void ShowEventDialog(JsonAchievement ja) {
		ObjectTag comp = ObjectTag.Find(ObjectType.Dialog, "ReviewEventDialog");
		// Builds a dialog only when no ReviewEventDialog is found.
		if (null == comp) {
			Helper.View.CommonDialog.Argument arg = new Helper.View.CommonDialog.Argument();
			arg.mObjectName = "ReviewEventDialog";
			arg.mShowYesNo = true;
			arg.mYesHandler = delegate(_modal_common_Anchor _comp) {
				// Blocks further review checks until SendRewardAchievement's callbacks clear the
				// flag.
				in_event_reward = true;
				if (ja != null) {
					SendRewardAchievement(ja.id);
				}
				BaseExternalAPICaller.CallGotoReviewPage();
				NGUITools.Destroy(_comp.gameObject);
			};
			arg.mNoHandler = delegate(_modal_common_Anchor _comp) {
				NGUITools.Destroy(_comp.gameObject);
			};

			var addCashtext = string.Empty;
			JsonAchievementType achievementType;
			// The reward amount is looked up under _dialog_order_dialog_Anchor.review_mission, not
			// ja.id; a positive cash reward appends a colored reward line to the notice.
			if (Mode.meta.achievementTypes.TryGetValue(_dialog_order_dialog_Anchor.review_mission, out achievementType)) {
				if (achievementType.reward.cash > 0) {
					addCashtext = string.Concat(new object[] { "\n[", Util.ColorGameOrangeStr, "]( ", LangConf.GetText("text_reward"), " : ", achievementType.reward.cash, " ", LangConf.GetText("text_cash"), " )" });
				}
			}

			arg.mTitle = LangConf.GetText("text_review_event_title");
			arg.mComment = LangConf.GetText("text_review_event_text1");
			arg.mNotice = LangConf.GetText("text_review_event_text2") + addCashtext;
			arg.mYesText = LangConf.GetText("text_review_event_Yes");
			arg.mNoText = LangConf.GetText("text_review_event_No");

			Util.ShowLoadingWait(false);
			ObjectTag.DestroyObject(ObjectType.Dialog, "ReviewEventDialog");
			Helper.View.CommonDialog.Show(arg);
		}
	}

	public void EnableReturnButton(bool enable) {
		if (this.Return_Button != null) {
			UIHelper.EnableButton(this.Return_Button.mButton, enable);
		}
	}

	public static void SendRewardAchievement(string SendAchievementId)
	{
		// The loading indicator and in_event_reward are cleared in both callbacks, and
		// success-side exceptions are caught first, so neither stays stuck after any reply.
		Util.ShowLoadingWait(true);
		RewardAchievement request = new RewardAchievement(SendAchievementId);
		Util.RPC_Send(request, new RPCHandlers(
			delegate(object req, RPCClient client) {
				try {
					RewardAchievement _req = (RewardAchievement) req;
					Helper.Net.update_force(_req.response.force);
					Helper.Net.update_reward(_req.response.reward, BC.UI.Menu);
				}
				catch(Exception ex) {
					if (DebugHelper.enableLog)
						Debug.LogWarning(ex);
				}
				in_event_reward = false;
				Util.ShowLoadingWait(false);
			},
			delegate(object req, RPCClient client) {
				in_event_reward = false;
				Util.ShowLoadingWait(false);
			}));
	}

	void OnScrollingTextFinished() {
		// Scrolls the pending line and clears it; with nothing pending, the ticker hides until
		// OnChatReceive shows it again.
		if (string.IsNullOrEmpty(pending_chat_message) == false) {
			this.chatText.BeginScroll(pending_chat_message, 1f);
			pending_chat_message = string.Empty;
		} else {
			UIHelper.SetActive(chatText.gameObject, false);
		}
	}

	private void OnChatReceive(JsonChatObj[] chats)
	{
		// No ticker while the corps info or corps chat dialog is open.
		if (ObjectTag.IsActive(ObjectType.Dialog, "corps_info")) {
			return;
		}
		if (ObjectTag.IsActive(ObjectType.Dialog, "corps_chat")) {
			return;
		}
		// pending chat check
		if (chats != null && chats.Length > 0) {
			// Only the last chat of the batch is kept, formatted with the localized "chat_format"
			// string from its nickname and converted text.
			string chatMsg = Util.ConvMetaChat(chats[chats.Length - 1].msg);
			pending_chat_message = string.Format(LangConf.GetText("chat_format"), chats[chats.Length - 1].nickname, chatMsg);
		}

		// When the ticker is hidden, it is shown and started at once; while it scrolls, the new
		// line waits in pending_chat_message.
		if (chatText.active == false) {
			UIHelper.SetActive(chatText.gameObject, true);
			OnScrollingTextFinished();
		}
	}

	IEnumerator CO_UpdateChat() {
		// Starting the shared elapsed time at the interval makes the first poll fire on the first
		// frame with a corps.
		CorpsHelper.chat_refresh_elapsedtime = chat_refresh_interval;
		while (true) {
			if (string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId())) {
				yield return null;
			}
			else {
				CorpsHelper.chat_refresh_elapsedtime += UnityEngine.Time.deltaTime;
				// Elapsed time accumulates in CorpsHelper's shared static field rather than in
				// this component.
				if (CorpsHelper.chat_refresh_elapsedtime >= chat_refresh_interval) {
					CorpsHelper.chat_refresh_elapsedtime = 0f;

					GetCorpsChat req = new GetCorpsChat();
					// The captured flag is cleared by either callback, so the loop waits for the
					// reply and at most one chat request is in flight from this coroutine.
					bool waiting = true;
					Util.RPC_Send(req, new RPCHandlers(
						delegate(object _req, RPCClient client) {
							GetCorpsChat r = _req as GetCorpsChat;
							if (r.response != null) {
								CorpsHelper.ReceivedChat(r.response.chats);
							}
							waiting = false;
						},
						delegate(object _req, RPCClient client) {
							waiting = false;
						}
					));
					while (waiting) {
					    yield return null;
					}
				}
				yield return null;
			}
		}
	}

    private void OnOpenCorpsChat() {
		// Drops the pending line and hides the ticker before opening the full chat view.
		pending_chat_message = string.Empty;
		UIHelper.SetActive(chatText.gameObject, false);
		Helper.View.Modal.ShowCorpsChat();
	}
}
