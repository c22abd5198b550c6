/*
 * Drives the pre-battle deployment menu, from setup through starting, cancelling or saving a
 * layout. Start reads the ContentsConfig and DebugConfig flags and the JCombatType of mCombatIssue
 * to pick button labels, cost panels and editor widgets. CombatStart runs coin, leadership,
 * capacity, supply and energy checks in order, and each failing check stops the flow with a
 * message before NewCombatStartProcess sends the new combat. Cancel paths and the defense/corps
 * editor saves end in CO_CombatCancel, which reloads the player's own basecamp. The remaining
 * handlers back a battle editor that edits combat types in Mode.meta.combatTypes, saves or sends
 * them, and reloads the battlefield through CO_ReloadCombatEditor.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UT;
using UI;
using static Delegate;
using Modal = Helper.View.Modal;
using Combat = Helper.View.Combat;
using CommonDialog = Helper.View.CommonDialog;

/// <summary>
/// Battle-editor widgets are wired only when DebugConfig.isBattleEditor is set; otherwise Start
/// destroys Panel_BattleEditor, and in editor mode it destroys Local_DeployDesc instead, so either
/// field may be null afterwards.
/// </summary>
public class _B_MenuNew_Anchor : MonoBehaviour {
	public GameObject Panel_AttackRange;

	public GameObject mCombatStartButton;
	public GameObject mCombatCancelButton;
	public GameObject mCombatDeployButton;
	public GameObject DeployDesc;
	
	public GameObject Panel_BattleEditor;
	public UILocalize Local_DeployDesc;
	public UILabel Label_Difficulty;
	public UILabel Label_Terrain;
	public UIInput Input_MaxTurn;
	public UIInput Input_MaxUnit;
	public UILocalize Local_CombatCancel;
	public UILocalize Local_CombatStart;

	/// <summary>
	/// Combat being prepared; its JCombatType is read throughout, and the editor and wave handlers
	/// write to it or Reset it.
	/// </summary>
	public CombatIssue mCombatIssue;

	public GameObject Panel_DefenseCost;
	public UILabel Label_DefenseCost;

	public GameObject Panel_Wave;
	public GameObject Panel_LadderCost;
	public UILabel Label_LadderCost;

	public GameObject Panel_CombatCost;
	public UILabel Label_CombatCost;
	
	public GameObject Panel_VIPAutoDeploy;

	/// <summary>
	/// Hit-chance labels filled from GameConfig.HIT_TABLE in Start.
	/// </summary>
	public UILabel labelRange100;
	public UILabel labelRange80;
	public UILabel labelRange60;
	public UILabel labelRange40;
	public UILabel labelRange0;

	/// <summary>
	/// Attaches the three click handlers, then configures panels and labels from mode flags, so the
	/// flags must be set before this object starts.
	/// </summary>
	void Start() {
		UIHelper.HideFromStart(this.gameObject);

		UI.ClickHandler<_B_MenuNew_Anchor>.AttachScript<_CombatStart>(this.mCombatStartButton, this);
		UI.ClickHandler<_B_MenuNew_Anchor>.AttachScript<_CombatCancel>(this.mCombatCancelButton, this);
		UI.ClickHandler<_B_MenuNew_Anchor>.AttachScript<_CombatDeploy>(this.mCombatDeployButton, this);

		UIHelper.SetActive(this.DeployDesc, false);
		UIHelper.SetActive(Panel_AttackRange, false);

		// Editor modes relabel the buttons and disable Start until EnablePVPEditCompleteButton is
		// called; a total war past wave 1 turns Cancel into a give-up button.
		if (ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor) {
			this.Local_CombatCancel.key = "ButtonPVPEditCancel";
			this.Local_CombatStart.key = "ButtonPVPEditOK";
			UIHelper.EnableButton(this.mCombatStartButton, false);
		} else if ( this.mCombatIssue.JCombatType.isTotalWar && (this.mCombatIssue.JCombatType.wave > 1) ) {
			this.Local_CombatCancel.key = "ButtonGiveupPVP";
			this.Local_CombatStart.key = "ButtonCombatStart";
		} else {
			this.Local_CombatCancel.key = "ButtonCombatDeployCancel";
			this.Local_CombatStart.key = "ButtonCombatStart";
		}

		// Localize is called after each key change so the label text matches the new key.
		Local_CombatCancel.Localize();
		Local_CombatStart.Localize();

		if (!DebugConfig.isBattleEditor) {
			UnityEngine.Object.Destroy(this.Panel_BattleEditor);
			this.Panel_BattleEditor = null;
		} else {
			UnityEngine.Object.Destroy(this.Local_DeployDesc.gameObject);
			Local_DeployDesc = null;

			var _combatType = mCombatIssue.JCombatType;
			this.Label_Difficulty.text = _combatType.difficulty;
			this.Label_Terrain.text = _combatType.terrain;
			this.Input_MaxTurn.text = _combatType.max_turn.ToString();
			this.Input_MaxUnit.text = _combatType.max_unit.ToString();
			// Wave buttons matter only for total war, so the wave panel is hidden for other combat
			// types.
			if (false == _combatType.isTotalWar) {
				UIHelper.SetActive(this.Panel_Wave, false);
			}
		}

		// Editor modes show the deployment coin cost; other modes show the energy cost, and only
		// when it is above zero.
		if (ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor) {
			UIHelper.SetActive(Panel_DefenseCost, true);
			UIHelper.SetActive(Panel_CombatCost, false);
			UpdateDefenseCost();
		} else {
			UIHelper.SetActive(Panel_DefenseCost, false);
			int _combat_cost_energy = 0;
			var _combatType = mCombatIssue.JCombatType;
			// Defense combats show no energy cost; invasion uses the server config
			// "pvp_invasion_energy" (default 1) in place of combat_cost.
			if(_combatType != null && !_combatType.isDefense){
				if(_combatType.isInvasion){
					//유령부대 침공에 명시되어있는 코인 사앚표 소모 없이 conf에 있는 값으로 표시
					_combat_cost_energy = Util_ServerValue.GetConfigInt("pvp_invasion_energy",1);
				}else if(_combatType.combat_cost != null){
					_combat_cost_energy = _combatType.combat_cost.energy;
				}
			}
			if (_combat_cost_energy > 0) {
				UIHelper.SetActive(Panel_CombatCost, true);
				Label_CombatCost.text = _combat_cost_energy.ToString();
			} else {
				UIHelper.SetActive(Panel_CombatCost, false);
			}
		}

		if (ContentsConfig.ladderCombatMode) {
			UIHelper.SetActive(Panel_LadderCost, true);
			UpdateLadderCost();
		} else {
			UIHelper.SetActive(Panel_LadderCost, false);
		}

		// Auto-deploy reloads the layout that CombatStart saves through VIPHelper; it is hidden in
		// the PVP map editor.
		UIHelper.SetActive(Panel_VIPAutoDeploy, UIHelper.IsSupportedVIPDeploy() && !ContentsConfig.pvpMapEditor);

		// Entries 0 to 3 feed the 40, 60, 80 and 100 labels in that order as floored percentages,
		// e.g. 0.755 becomes "75%".
		float[] _HIT_TABLE = GameConfig.HIT_TABLE;
		this.labelRange40.text = Mathf.FloorToInt(100 * _HIT_TABLE[0]).ToString() + "%";
		this.labelRange60.text = Mathf.FloorToInt(100 * _HIT_TABLE[1]).ToString() + "%";
		this.labelRange80.text = Mathf.FloorToInt(100 * _HIT_TABLE[2]).ToString() + "%";
		this.labelRange100.text = Mathf.FloorToInt(100 * _HIT_TABLE[3]).ToString() + "%";
	}

	void Update() {
	}

	/// <summary>
	/// 방어전 전투개시 전용 코인 소모 계산
	/// 배치된 부대 비용(유령포함) + 배치된 장애물 비용의 합계가 코인으로 표시
	/// </summary>
	public void UpdateDefenseCost() {
		var wBattlefield = WarcloudApp.BF.CoreScript;
		int _unit_player = wBattlefield.GetObstacleDeployCost(true, true);
		int _unit_enemy = wBattlefield.GetObstacleDeployCost(true, false);
		int _cost_total = _unit_player + _unit_enemy;
		if (ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor) {
			_cost_total = _cost_total + Util_ServerValue.GetCoinDefenseEdit();
		}
		this.Label_DefenseCost.text = _cost_total.ToString();
	}

	/// <summary>
	/// Same two-sided sum as UpdateDefenseCost without the edit fee; in ladder mode the panel shows
	/// only while the total is above zero.
	/// </summary>
	public void UpdateLadderCost() {
		var wBattlefield = WarcloudApp.BF.CoreScript;
		int _unit_player = wBattlefield.GetObstacleDeployCost(true, true);
		int _unit_enemy = wBattlefield.GetObstacleDeployCost(true, false);
		int _cost_total = _unit_player + _unit_enemy;
		if (ContentsConfig.ladderCombatMode) {
			if (_cost_total > 0) {
				UIHelper.SetActive(Panel_LadderCost, true);
			} else {
				UIHelper.SetActive(Panel_LadderCost, false);
			}
		}
		this.Label_LadderCost.text = _cost_total.ToString();
	}

	/** 전투 시작 버튼 */
	public void CombatStart() {
		Util.PushActionHistory("MenuNew.CombatStart");
		var wBattlefield = WarcloudApp.BF.CoreScript;
		int _unit_player = wBattlefield.GetObstacleDeployCost(true, true);
		int _unit_enemy = wBattlefield.GetObstacleDeployCost(true, false);
		int _cost_total = _unit_player + _unit_enemy;
		// The coin check uses the same two-sided deploy cost that UpdateDefenseCost and
		// UpdateLadderCost display.
		if (Mode.abs_me.force.coin < _cost_total) {
			Modal.ShowSimpleConfirm(Localization.instance.Get("NotEnoughCoinToStartBattle"));
			return;
		}
		// Any unit still being dragged is released before the editor or any later path reads the
		// battlefield.
		Combat.ForceReleaseDeployDragUnit();
		if (DebugConfig.isBattleEditor) {
			UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Hide();
			CombatStartEditBattle();
			return;
		}
		if (ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode) {
			var wb = WarcloudApp.BF.CoreScript;
			int startCombatLeadeshipMin = Util_ServerValue.Ladder.GetStartCombatLeadeshipMin();
			if (wb.GetDeployedUnitLeadership() < startCombatLeadeshipMin) {
				string msg = LangConf.GetText("LadderStartFailedLeadershipMin");
				Util.AddGuidePanel(msg, string.Empty);
				return;
			}
		}
	
		if (!this.IsCombatStartAvailable()) {
			return;
		}
		
		// Records each deployed unit's id and grid x,y as the auto-deploy layout that OnVIPDeploy
		// reloads later; skipped in the PVP map editor.
		if(!ContentsConfig.pvpMapEditor){
			JsonDefenseField _jdf = new JsonDefenseField();
			List<JsonDefenseUnit> defenseUnits = new List<JsonDefenseUnit>();
			foreach(FieldUnit funit in wBattlefield.MyFieldUnits.Values) {
				int unitId = funit.bunit.GetUnit().jvalue_.id;
				int x = funit.x;
				int y = funit.y;
				JsonDefenseUnit defenseUnit = new JsonDefenseUnit();
				defenseUnit.id = unitId;
				defenseUnit.x = x;
				defenseUnit.y = y;
				defenseUnits.Add(defenseUnit);
			}
			_jdf.units = defenseUnits.ToArray();
			UT.VIPHelper.Save(_jdf);
		}
		
		
		// Closes the unit command and recover dialogs before any confirmation is shown.
		ObjectTag.SendMessage(ObjectType.Dialog, "unit_command", "CloseDialog");
		ObjectTag.SendMessage(ObjectType.Dialog, "unit_recover", "CloseDialog");
		
		// 올 아웃워 비용 체크.
		if (this.mCombatIssue.JCombatType.isTotalWar) {
			// Remaining fuel and supply minus the total needed; a negative value means a
			// shortfall, e.g. 40 remaining and 55 needed gives -15.
			int totalFuelCost = DefenseHelper.getRemainFuel() - UT.CombatHelper.CalculateTotalFuel();
			int totalSupplyCost = DefenseHelper.getRemainSupply() - UT.CombatHelper.CalculateTotalSupply();
			string _keyString = null;
			if (totalSupplyCost < 0) {
				_keyString = "TotalWarErrorNotEnoughSupply";	// 보급 부족
			}
			// Fuel is tested after supply, so when both fall short the fuel message is shown.
			if (totalFuelCost < 0) {
				_keyString = "TotalWarErrorNotEnoughFuel";		// 연료 부족
			}

			if (!string.IsNullOrEmpty(_keyString)) {
				Util.ShowMessageBox(Localization.instance.Get(_keyString));
				return;
			}
		}

		// 전투진입 에너지 계산
		int _combat_cost_energy = 0;
		var _combatType = mCombatIssue.JCombatType;
		// Invasion always costs the configured energy; otherwise combat_cost.energy applies only
		// outside the PVP map editor.
		if(_combatType != null && _combatType.isInvasion){
			_combat_cost_energy = Util_ServerValue.GetConfigInt("pvp_invasion_energy",1);
		}
		else if (_combatType != null && 
		         _combatType.combat_cost != null && 
		         _combatType.combat_cost.energy > 0 &&
		         !ContentsConfig.pvpMapEditor) {
			_combat_cost_energy = _combatType.combat_cost.energy;
		}
		if (_combat_cost_energy > 0) {
			if (Mode.abs_me.force.energy.current < _combat_cost_energy) {
				Util.ShowMessageBox(string.Format(LangConf.GetText("not_enough_energy_to_start_combat"), _combat_cost_energy));
				return;
			}
		}
		
		// With at least one unit deployed, defense and ladder combats ask for confirmation first
		// and pass NewCombatStartProcess as the accept action; with none, a notice dialog is shown
		// that only closes itself.
		if (0 < WarcloudApp.BF.CoreScript.MyUnitCount) {
			if (this.mCombatIssue.JCombatType.isDefense) {
				Modal.ShowPVPDefenseStartAsk(this.NewCombatStartProcess, null);
			} else if (ContentsConfig.ladderCombatMode) {
				Modal.ShowLadderCombatStartAsk(this.NewCombatStartProcess, null);
			} else {
				this.NewCombatStartProcess();
			}
		} else {
			CommonDialog.Argument arg = new CommonDialog.Argument();
			arg.mObjectName = "NoticeDialog";
			arg.mShowYesNo = false;
			arg.mTitle = LangConf.GetText("text_battle_start_no_unit_title");
			arg.mComment = LangConf.GetText("text_battle_start_no_unit_comment");
			arg.mNotice = LangConf.GetText("text_battle_start_no_unit_notice");
			arg.mOkHandler = _comp => {
				NGUITools.Destroy(_comp.gameObject);
			};
			CommonDialog.Show(arg);
		}
	}

	/// <summary>
	/// Returns false without a message when the battle unit list is missing; capacity overflow and
	/// cost overflow each show their own confirm.
	/// </summary>
	bool IsCombatStartAvailable() {
		if (null == WarcloudApp.BF.UI.BattleUnits) {
			return false;
		}
		BattleUnitHandler _handler = WarcloudApp.BF.UI.BattleUnits.GetComponent<BattleUnitHandler>();
		if (_handler.CheckCapacity() == BattleUnitHandler.DeployStatus.Overflow) {
			Modal.ShowSimpleConfirm("text_combat_deploy_overflow");
			return false;
		}
		if (!_handler.CheckCost()) {
			Modal.ShowSimpleConfirm("text_combat_cost_overflow");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sets the battle state to Continue and loads the battlefield UI before forcing a garbage
	/// collection, then sends the deployed units and obstacles through
	/// CombatNetworkHelper.NewCombat.
	/// </summary>
	void NewCombatStartProcess() {
		Util.PushActionHistory("MenuNew.NewCombatStartProcess");
		this.mCombatIssue.battleState.SetState(BattleState.State.Continue);
		WarcloudApp.Main.Script.LoadBattlefieldUI();

		System.GC.Collect();

		var wBattlefield = WarcloudApp.BF.CoreScript;
		CombatNetworkHelper.NewCombat(mCombatIssue, wBattlefield.GetFieldUnitsString(), wBattlefield.GetDeployObstacleString(true));
	}

	/// <summary>
	/// Invasion asks once and cancels on accept; ladder/corps offers retreat (server call, then
	/// cancel) or ceasefire (cancel only); a total war past wave 1 asks before retreating, and
	/// everything else cancels directly.
	/// </summary>
	public void CombatCancel() {
		ContentsConfig.onFriendPVP = false;
		SFXTable.Play(SFX.CLICK_1);
		
		if(Mode.AtInvasion){
			Helper.View.Modal.ShowSimpleAsk("text_pvp_combat_cancel_ask", "btn_main_freind_Normal", "pvp_invasion",()=>{
				Util.StartCoroutine(CO_CombatCancel());
			}, ()=>{
			});
		}else if (ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode) {
			Modal.ShowSimpleAsk("text_ladder_combat_cancel_ask",
			                    "icon_ladder", 
			                    "ladder_cancel", 
			                    delegate() {
				RetreatLadderAndCombatCancel();
			}, 
			delegate() {
				Util.StartCoroutine(CO_CombatCancel());
			}, LangConf.GetText("ButtonLadderCombatRetreat"), LangConf.GetText("ButtonLadderCombatCeasefire"));
		} else {
			if (mCombatIssue.JCombatType.isTotalWar && mCombatIssue.JCombatType.wave > 1) {
				Modal.ShowSimpleAsk("text_ask_quit_all_out_war", string.Empty, string.Empty,
				                    delegate() {
					Util.StartCoroutine(CO_CombatRetreatTotalWar());
				}, delegate() {});
			} else {
				Util.StartCoroutine(CO_CombatCancel());
			}
		}
	}

	/// <summary>
	/// Both callbacks of RetreatTotalWar lead to CO_CombatCancel, so the player returns to basecamp
	/// whether the retreat succeeds or fails; outside total war the coroutine does nothing.
	/// </summary>
	IEnumerator CO_CombatRetreatTotalWar() {
		Util.PushActionHistory("MenuNew.CO_CombatRetreatTotalwar");
		if (this.mCombatIssue.JCombatType.isTotalWar) {
			DefenseHelper.RetreatTotalWar(delegate() {
				Util.StartCoroutine(this.CO_CombatCancel());
			}, delegate() {
				Util.StartCoroutine(this.CO_CombatCancel());
			});
		}
		yield return null;
	}

	/// <summary>
	/// Sends RetreatCombat with a loading wait; both the success and failure handlers hide the wait
	/// and return to basecamp.
	/// </summary>
	void RetreatLadderAndCombatCancel() {
		Util.ShowLoadingWait(true);
		RetreatCombat req = new RetreatCombat();
		Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient _client) {
			Util.ShowLoadingWait(false);
			Util.StartCoroutine(CO_CombatCancel());
		}, delegate(object _req, RPCClient _client) {
			Util.ShowLoadingWait(false);
			Util.StartCoroutine(CO_CombatCancel());
		}));	
	}

	/// <summary>
	/// Shows the basecamp loading scene, waits 0.3 seconds, then reloads with forceToMyBasecamp so
	/// the player lands in their own basecamp.
	/// </summary>
	IEnumerator CO_CombatCancel() {
		Util.PushActionHistory("MenuNew.CO_CombatCancel");
		WarcloudApp.Main.Script.ShowLoadingSceneToBasecamp();
		yield return new WaitForSeconds(0.3f);
		bool forceToMyBasecamp = true;
		Helper.View.ReloadBasecamp(forceToMyBasecamp);
	}

	/// <summary>
	/// Re-enables the Start button that Start disabled for editor modes.
	/// </summary>
	public void EnablePVPEditCompleteButton() {
		if (ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor) {
			UIHelper.EnableButton(this.mCombatStartButton, true);
		}
	}

	/// <summary>
	/// Total cost adds the edit fee to both sides' deploy cost, matching UpdateDefenseCost in
	/// editor modes.
	/// </summary>
	public void PVPEditComplete() {
		var wBattlefield = WarcloudApp.BF.CoreScript;
		int _unit_player = wBattlefield.GetObstacleDeployCost(true, true);
		int _unit_enemy = wBattlefield.GetObstacleDeployCost(true, false);
		int _cost_total = _unit_player + _unit_enemy + Util_ServerValue.GetCoinDefenseEdit();

		var wb = WarcloudApp.BF.CoreScript;
		if (Util_ServerValue.IsEnableConfig("pvp_defense_setting_leadership_check", true) &&
		    this.mCombatIssue != null && this.mCombatIssue.JCombatType != null) {
			// Minimum leadership is half of max_unit with integer division, e.g. max_unit 25 gives
			// 12.
			int _minLimit = this.mCombatIssue.JCombatType.max_unit / 2;
			if (wb.GetDeployedUnitLeadership() < _minLimit) {
				string msg = LangConf.GetText("LadderStartFailedLeadershipMin");
				Util.AddGuidePanel(msg, string.Empty);
				return;
			}
		}

		if (Mode.abs_me.force.coin < _cost_total) {
			Modal.ShowSimpleConfirm(Localization.instance.Get("PVPDefenseEditNoCoin"));
			return;
		}
		
		// Saving with no units uses a different confirm text; both prompts lead to
		// PVPEditCompleteProcess on accept.
		if (wb.MyUnitCount == 0) {
			Modal.ShowSimpleAsk(Localization.instance.Get("PVPDefenseEditNoUnit"), string.Empty, string.Empty,
			    delegate() {
					this.PVPEditCompleteProcess();
				}, delegate() {}
			);
		} else {
			Modal.ShowSimpleAsk("text_pvp_defense_edit_complete_ask", string.Empty, string.Empty,
			    delegate() {
					this.PVPEditCompleteProcess();
				}, delegate() {}
			);
		}
	}

	/// <summary>
	/// Checks only that coins cover the edit fee, then the optional corps leadership minimum; an
	/// empty field gets a plain confirm and is not saved.
	/// </summary>
	public void CorpsEditComplete() {
		if (Mode.abs_me.force.coin < Util_ServerValue.GetCoinDefenseEdit()) {	// 비용 소모 없음. 최소한 스레기 정리 값이 있는지만 Check.
			Modal.ShowSimpleConfirm(Localization.instance.Get("CorpsDefenseEditNoCoin"));
			return;
		}

		var wBattlefield = WarcloudApp.BF.CoreScript;
		if (Util_ServerValue.Corps.IsEnabledLeadershipCheck() &&
		    wBattlefield.GetDeployedUnitLeadership() < Util_ServerValue.Corps.GetMinLeadeship()) {
			string msg = string.Format(LangConf.GetText("CorpsFieldFailedLeadershipMin"), Util_ServerValue.Corps.GetMinLeadeship());
			Util.AddGuidePanel(msg, string.Empty);
			return;
		}

		if (wBattlefield.MyUnitCount == 0) {
			Modal.ShowSimpleConfirm(Localization.instance.Get("CorpsDefenseEditNoUnit"));
		} else {
			Modal.ShowSimpleAsk("text_corps_defense_edit_complete_ask", string.Empty, string.Empty,
			                    delegate() {
				this.PVPEditCompleteProcess();
			}, delegate() {}
			);
		}
	}

	/// <summary>
	/// Sends the player's unit and obstacle strings either as UpdateCorpsField (corps editor) or as
	/// UpdateDefenseField with an empty enemy list and empty commander; success returns to
	/// basecamp, failure only shows an error.
	/// </summary>
	void PVPEditCompleteProcess() {
		Util.ShowLoadingWait(true);
		try {
			WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
			// -1 is sent as the group id when the combat issue has no JDF.
			int _defense_group_id = -1;
			if (this.mCombatIssue.JDF != null) {
				_defense_group_id = this.mCombatIssue.JDF.id;
			}
			string[] _player_units_string = wbf.GetFieldUnitsString().ToArray();
			string[] _player_obstacles_string = wbf.GetDeployObstacleString().ToArray();
			string[] _enemy_units_string = new string[0];
			string _enemy_commander_string = string.Empty;

			if (ContentsConfig.corpsMapEditor) {
				UpdateCorpsField req = new UpdateCorpsField(_player_units_string, _player_obstacles_string);
				Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient _client) {
					Util.ShowLoadingWait(false);
					// The message key depends on whether any unit remains, since an empty field is
					// saved as a cleared or auto-mode field.
					string _msg_key = wbf.MyUnitCount == 0 ? "CorpsFieldEditClearOK" : "CorpsFieldEditUpdateOK";
					string _msg = Localization.instance.Get(_msg_key);
					Modal.ShowSimpleConfirm(_msg, delegate() {
						Util.StartCoroutine(CO_CombatCancel());
					});
				}, delegate(object _req, RPCClient _client) {
					Util.ShowLoadingWait(false);
					string _msg = Localization.instance.Get("CorpsFieldEditUpdateError");
					Modal.ShowSimpleConfirm(_msg);
				}));
			} else {
				UpdateDefenseField req = new UpdateDefenseField(
					_defense_group_id, 
					_player_units_string, 
					_player_obstacles_string, 
					_enemy_units_string, 
					_enemy_commander_string
					);

				Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient _client) {
					Util.ShowLoadingWait(false);
					string _msg_key = wbf.MyUnitCount == 0 ? "PVPDefenseEditAutoModeOK" : "PVPDefenseEditUpdateOK";
					string _msg = Localization.instance.Get(_msg_key);
					Modal.ShowSimpleConfirm(_msg, delegate() {
						Util.StartCoroutine(CO_CombatCancel());
					});
				}, delegate(object _req, RPCClient _client) {
					Util.ShowLoadingWait(false);
					string _msg = Localization.instance.Get("PVPDefenseEditUpdateError");
					Modal.ShowSimpleConfirm(_msg);
				}));	
			}
		} catch (Exception e) {
			if (DebugHelper.enableLog) {
				Debug.LogWarning(e);
			}
			Util.ShowLoadingWait(false);
		}
	}

	/// <summary>
	/// Toggles the battle unit list: it counts as active when its layer differs from the layer
	/// named "null", and is switched to the opposite state.
	/// </summary>
	public void CombatDeploy() {
		bool _activate = (WarcloudApp.BF.UI.BattleUnits.layer != LayerMask.NameToLayer("null"));
		Combat.ActivateBattleUnitList(!_activate);
	}

	/// <summary>
	/// Picks one of four hint keys from a roll of 0 to 99: under 50 gives 1 (50%), 50 to 69 gives 2
	/// (20%), 70 to 84 gives 3 (15%), and 85 or more gives 4 (15%).
	/// </summary>
	public void UpdateDeployComment() {
		int _kind = 0;
		int _rand = UnityEngine.Random.Range(0, 100);
		if (_rand < 50) {
			_kind = 1;
		} else if (_rand < 70) {
			_kind = 2;
		} else if (_rand < 85) {
			_kind = 3;
		} else {
			_kind = 4;
		}

		// Local_DeployDesc is null in battle-editor mode because Start destroyed it, hence the
		// null checks in these comment methods.
		if(null != this.Local_DeployDesc){
			UIHelper.SetActive(this.Local_DeployDesc.gameObject, true);
			this.Local_DeployDesc.key = "DeployDesc" + _kind;
			this.Local_DeployDesc.Localize();
		}
	}

	public void ShowDetectMineComment() {
		if(null != this.Local_DeployDesc){
			this.Local_DeployDesc.key = "DeployDescDetectMine";
			this.Local_DeployDesc.Localize();
		}
	}
	public void ShowDynamiteComment() {
		if(null != this.Local_DeployDesc){
			this.Local_DeployDesc.key = "DeployDescDynamite";
			this.Local_DeployDesc.Localize();
		}
	}
	public void HideDeployComment() {
		if(null != this.Local_DeployDesc){
			UIHelper.SetActive(this.Local_DeployDesc.gameObject, false);
		}
	}

	// 사전 정보 패널 보여주고 가리기
	public void ShowAttackRangePanel(bool show) {
		// Ignored in battle-editor mode.
		if (!DebugConfig.isBattleEditor) {
			UIHelper.SetActive(Panel_AttackRange, show);
		}
	}

	// ### Battle Editor의 처리들

	// 저장
	void OnBattleEditorSave() {
		if (DebugHelper.enableLog) {
			Debug.Log("OnBattleEditorSave");
		}
		// true includes player units in the saved data.
		this.BattleEditorSaveProc(true);
		Modal.ShowSimpleConfirm("SAVE OK");
	}

	/// <summary>
	/// Fills the current combat type from the battlefield, saves it under both the current key and
	/// the editor key, and registers that same object under the editor key in meta.
	/// </summary>
	void BattleEditorSaveProc(bool includePlayer) {
		var _BF = WarcloudApp.BF.CoreScript;
		string _key = DevUtil.curCombatType;
		var jct = Mode.meta.combatTypes[_key];
		_BF.GetBattleEditorData(jct, includePlayer);

		DevUtil.SaveBattleEditorData(_key, jct);
		DevUtil.SaveBattleEditorData(DevUtil.editorCombatType, jct);
		{
			string _editKey = DevUtil.editorCombatType;
			// Removing first lets Add succeed when the key is already present; the same pattern
			// appears in innerOnBattleEditorLoad.
			if (Mode.meta.combatTypes.ContainsKey(_editKey)) {
				Mode.meta.combatTypes.Remove(_editKey);
			}
			Mode.meta.combatTypes.Add(_editKey, jct);
		}
	}

	// 로드
	void OnBattleEditorLoad() {
		innerOnBattleEditorLoad(DevUtil.curCombatType, true);
	}

	public static void ReloadCurrentEditorBattle() {
		innerOnBattleEditorLoad(DevUtil.editorCombatType, false);
	}

	// 로드
	public static void innerOnBattleEditorLoad(string combatType, bool showPopup) {
		if (DebugHelper.enableLog) {
			Debug.Log("OnBattleEditorLoad");
		}
		JsonCombatType jct = DevUtil.LoadBattleEditorData(combatType);
		if (jct != null) {
			if (Mode.meta.combatTypes.ContainsKey(combatType)) {
				Mode.meta.combatTypes.Remove(combatType);
			}
			Mode.meta.combatTypes.Add(combatType, jct);
			if (showPopup) {
				Modal.ShowSimpleConfirm("LOAD OK",delegate() {
					Util.StartCoroutine(CO_ReloadCombatEditor(jct));
				});
			} else {
				Util.StartCoroutine(CO_ReloadCombatEditor(jct));
			}
		} else {
			Modal.ShowSimpleConfirm("File Not Exists");
		}
	}

	/// <summary>
	/// Reloads basecamp, skips two frames, then waits for the basecamp, the headquarters and the
	/// InGame phase before building a fresh CombatIssue and loading the battlefield.
	/// </summary>
	static IEnumerator CO_ReloadCombatEditor(JsonCombatType jct) {
		Helper.View.ReloadBasecamp(true);
		
		yield return null;
		yield return null;
		while (null == WarcloudApp.BC) {
			yield return null;
		}
		while (null == Util.GetHeadquarter()) {
			yield return null;
		}
		while (WarcloudApp.Main.Script.phase != _Main.Phase.InGame) {
			yield return null;
		}
		
		var _combatIssue = new CombatIssue();
		_combatIssue.Reset(jct);
		Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(_combatIssue));
	}

	/// <summary>
	/// Copies the current combat type to the editor key and overwrites the copy with the current
	/// battlefield layout, including player units.
	/// </summary>
	void OnBattleEditorCopyForEdit() {
		if (DebugHelper.enableLog) {
			Debug.Log("OnBattleEditorCopyForEdit");
		}

		var _BF = WarcloudApp.BF.CoreScript;
		string _key = DevUtil.curCombatType;
		var jct = Mode.meta.combatTypes[_key];

		var _editJCT = DevUtil.CreateCopyCombatType(DevUtil.editorCombatType, jct);
		_BF.GetBattleEditorData(_editJCT, true);
		
		Modal.ShowSimpleConfirm("COPY for EDIT OK");
	}

	/// <summary>
	/// Rebuilds the current combat type from the editor copy and reloads the battlefield after the
	/// confirm.
	/// </summary>
	void OnBattleEditorLoadFromEdit() {
		if (DebugHelper.enableLog) {
			Debug.Log("OnBattleEditorLoadFromEdit");
		}
		if (Mode.meta.combatTypes.ContainsKey(DevUtil.editorCombatType)) {
			var _editJCT = Mode.meta.combatTypes[DevUtil.editorCombatType];
			var _key = DevUtil.curCombatType;
			var jct = DevUtil.CreateCopyCombatType(_key, _editJCT);
			Modal.ShowSimpleConfirm("Load from EDIT OK",delegate() {
				Util.StartCoroutine(CO_ReloadCombatEditor(jct));
			});
		} else {
			Modal.ShowSimpleConfirm("No Edit Battle!");
		}
	}

	/// <summary>
	/// Saves without player units, then sends the current combat type to the server.
	/// </summary>
	void OnBattleEditorSendServer() {
		if (DebugHelper.enableLog) {
			Debug.Log("OnBattleEditorSendServer");
		}
		Util.ShowLoadingWait(true);
		this.BattleEditorSaveProc(false);
		string myForce = Mode.nationality;
		string _key = DevUtil.curCombatType;
		var jct = Mode.meta.combatTypes[_key];
		var req = new EditCombatType(jct);
		Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient _client) {
			Util.ShowLoadingWait(false);
			Modal.ShowSimpleConfirm("Send " + myForce + " OK!");
		}, delegate(object _req, RPCClient _client) {
			Util.ShowLoadingWait(false);
			Modal.ShowSimpleConfirm("Send " + myForce + " Failed!");
		}));	
	}

	void OnBattleEditorSendServerEnemy() {
		if (DebugHelper.enableLog) {
			Debug.Log("OnBattleEditorSendServer");
		}
		Util.ShowLoadingWait(true);
		// Only "us" maps to "ger"; any other nationality maps to "us".
		string enemyForce = (Mode.nationality == "us") ? "ger" : "us";
		string myCombatType = DevUtil.curCombatType;
		string enemyCombatType = DevUtil.GetEnemyCombatType(myCombatType);
		// The loading wait is hidden before returning, since it was shown above.
		if (string.IsNullOrEmpty(enemyCombatType)) {
			Util.ShowLoadingWait(false);
			Modal.ShowSimpleConfirm("Can't Create Enemy CombatType!");
			return;
		}
		this.BattleEditorSaveProc(false);
		var jct = Mode.meta.combatTypes[myCombatType];
		var _newJCT = DevUtil.CreateEnemyCombatType(enemyCombatType, jct);
		var req = new EditCombatType(_newJCT);
		Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient _client) {
			Util.ShowLoadingWait(false);
			Modal.ShowSimpleConfirm("Send " + enemyForce + " OK!");
		}, delegate(object _req, RPCClient _client) {
			Util.ShowLoadingWait(false);
			Modal.ShowSimpleConfirm("Send " + enemyForce + " Failed!");
		}));	
	}

	public void OnBattleEditorSendMail() {
		if(DebugConfig.isBattleEditor){
			var bedata = DevUtil.GetBattleEditorData();
			DevUtil.SendEmail("battle-editor@mail.example", bedata);
		}
	}

	/** 난이도 변경 처리 */
	void OnChangeDifficulty() {
		string today_difficulty = this.mCombatIssue.JCombatType.difficulty;
		string next_difficulty = GameConfig.NextDifficulty(today_difficulty);
		if (next_difficulty == today_difficulty) {
			next_difficulty = GameConfig.firstDifficulty;
		}
		this.mCombatIssue.JCombatType.difficulty = next_difficulty;

		JsonCombatType jdCombatType;
		if (Mode.meta.combatTypes.TryGetValue(this.mCombatIssue.JCombatType.id, out jdCombatType)) {
			jdCombatType.difficulty = next_difficulty;
		}

		this.Label_Difficulty.text = next_difficulty;
	}

	/** 지형 변경 처리 */
	void OnChangeTerrain() {
		string next_terrain = string.Empty;
		string today_terrain = this.mCombatIssue.JCombatType.terrain;
		if (today_terrain == "plain") {
			next_terrain = "forest";
		} else if (today_terrain == "forest") {
			next_terrain = "city";
		} else if (today_terrain == "city") {
			next_terrain = "ruin";
		} else if (today_terrain == "ruin") {
			next_terrain = "snowfield";
		} else if (today_terrain == "snowfield") {
			next_terrain = "omaha";
		} else if (today_terrain == "omaha") {
			next_terrain = "snow";
		} else if (today_terrain == "snow") {
			next_terrain = "plain";
		} 

		this.mCombatIssue.JCombatType.terrain = next_terrain;

		JsonCombatType jdCombatType;
		if (Mode.meta.combatTypes.TryGetValue(this.mCombatIssue.JCombatType.id, out jdCombatType)) {
			jdCombatType.terrain = next_terrain;
		}

		this.Label_Terrain.text = next_terrain;
		
		WarcloudBattlefield wBattlefield = WarcloudApp.BF.CoreScript;
		wBattlefield.LoadBackground(next_terrain);
	}

	/** 턴 수 변경 처리 */
	void OnSubmitMaxTurn() {
		// int.Parse throws FormatException on non-numeric text, so nothing below runs in that
		// case; rewriting the input shows the parsed value, e.g. " 12" becomes "12".
		int maxTurn = int.Parse(this.Input_MaxTurn.text);
		this.mCombatIssue.JCombatType.max_turn = maxTurn;

		JsonCombatType jdCombatType;
		if (Mode.meta.combatTypes.TryGetValue(this.mCombatIssue.JCombatType.id, out jdCombatType)) {
			jdCombatType.max_turn = maxTurn;
		}

		this.Input_MaxTurn.text = maxTurn.ToString();
	}

	/** 리더십 변경 처리 */
	void OnSubmitMaxUnit() {
		int maxUnit = int.Parse(this.Input_MaxUnit.text);
		this.mCombatIssue.JCombatType.max_unit = maxUnit;

		JsonCombatType jdCombatType;
		if (Mode.meta.combatTypes.TryGetValue(this.mCombatIssue.JCombatType.id, out jdCombatType)) {
			jdCombatType.max_unit = maxUnit;
		}

		this.Input_MaxUnit.text = maxUnit.ToString();
	}

	/** 전투 개시 버튼 번경 */
	void CombatStartEditBattle() {
		WarcloudBattlefield wBattlefield = WarcloudApp.BF.CoreScript;

		JsonCombatType jdCombatType = DevUtil.CreateEditorCombatType(this.mCombatIssue.JCombatType);
		wBattlefield.GetBattleEditorData(jdCombatType, true);

		// CombatType에 적혀있는 리시버십은 무시하고 적의 유닛 타입들을 검사해서 최대 리더십을 계산한다.
		jdCombatType.max_unit = 0;
		foreach (JsonCombatUnitType jdCombatUnit in jdCombatType.enemy_units) {
			JsonUnitType jdUnitType = Mode.meta.unitTypes[jdCombatUnit.unit_type];
			jdCombatType.max_unit += jdUnitType.leadership;
		}

		// Player units are read before the cleanup and lattice-fill steps.
		List<string> unitsStr = wBattlefield.GetBattleEdit_PlayerUnitsString();
		wBattlefield.CleanBattleEditorObjectForStart();
		wBattlefield.UpdateLattice_FillBlank();

		// Battlefield Load ------------------------------
		JsonCombat jdCombat = new JsonCombat();
		jdCombat.id = jdCombatType.id;
		jdCombat.status = "progress";
		// A JsonCombat with only id and status "progress" resets the issue for the local run.
		this.mCombatIssue.Reset(jdCombat);

		this.mCombatIssue.battleState.SetState(BattleState.State.Continue);
		WarcloudApp.Main.Script.LoadBattlefieldUI();
			
		System.GC.Collect();
		WDirection.FadeOut_Scene(2.0f, null);

		CombatNetworkHelper.LocalCombat(mCombatIssue, unitsStr);
	}

	/** 이전 출현 표시 */
	void OnPrevWave() {
		var jct = mCombatIssue.JCombatType;
		// Wave numbers stay at 1 or above; there is no upper bound here, so ChangeWave decides
		// whether a later wave exists.
		if(null != jct && jct.wave > 1) {
			this.ChangeWave(jct.wave - 1);
		}
	}

	/** 다음 출현 표시 */
	void OnNextWave() {
		var jct = mCombatIssue.JCombatType;
		if (null != jct) {
			this.ChangeWave(jct.wave + 1);
		}
	}

	/// <summary>
	/// When no combat type exists for the group and wave, nothing changes; otherwise enemies are
	/// redeployed, the issue and CurrentCombat are replaced, and the combat name is refreshed.
	/// </summary>
	void ChangeWave(int wave) {
		var jct = mCombatIssue.JCombatType;
		jct = DefenseHelper.getTotalWarCombatType(jct.combat_group_type, wave);
		if (null != jct) {
			var wBattlefield = WarcloudApp.BF.CoreScript;
			wBattlefield.RedeployEnemyUnits(jct);
			this.mCombatIssue.Reset(jct);
			Warcloud.Instance.CurrentCombat = new WCombatStatus(new JsonCombatStatus(), jct);

			// refresh combat name UI
			if (null != WarcloudApp.BF.UI.CombatName) {
				var combatNameScript = WarcloudApp.BF.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor>();
				if (null != combatNameScript) {
					combatNameScript.mCombatIssue = this.mCombatIssue;
					combatNameScript.RefreshCombatName();
				}
			}
		}
	}

	/** 방어 부대 배치 */
	void OnVIPDeploy() {
		JsonDefenseField _jdf = UT.VIPHelper.Load();
		if (null == _jdf || null == _jdf.units) {
			UIHelper.SetActive(this.Panel_VIPAutoDeploy, false);
			return;
		}
		int _lost_count = 0;
		// Counts saved units whose owned unit is below full hp; one or more opens the recover-all
		// dialog first.
		for (int i = 0; i < _jdf.units.Length; ++i) {
			JsonDefenseUnit _jdu = _jdf.units[i];
			foreach (var ju in Mode.abs_me.units.Values) {
				if (null != ju && ju.id == _jdu.id && ju.hp < ju.hp_max) {
					_lost_count++;
				}
			}
		}

		if (1 <= _lost_count) {
			Modal.ShowRecoverAllUnits();
		}

		UIHelper.SetActive(this.Panel_VIPAutoDeploy, false);
		StartCoroutine(CO_VIPDeploy(_jdf));
	}

	/// <summary>
	/// Waits a frame, then polls until the "unit_recover" dialog is gone before deploying each
	/// saved unit and refreshing the list, so recovery finishes before deployment.
	/// </summary>
	IEnumerator CO_VIPDeploy(JsonDefenseField jdf) {
		yield return null;
		while (true) {
			if (null == ObjectTag.Find(ObjectType.Dialog, "unit_recover")) {
				break;
			}
			yield return null;
		}

		if (null != jdf && null != jdf.units && 0 < jdf.units.Length) {
			BattleUnitHandler _handler = WarcloudApp.BF.UI.BattleUnits.GetComponent<BattleUnitHandler>();
			for (int i = 0; i < jdf.units.Length; ++i) {
				_handler.DeployUnit(jdf.units[i]);
			}
			Combat.ForceReleaseDeployDragUnit();
			_handler.RefreshList();
		}
	}
}
