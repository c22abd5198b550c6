using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class WarcloudBattlefield : MonoBehaviour {

	// The tactic dialog pops up on the player's first turn, then on the player's turn once this
	// turn is reached, every tacticPopupTurnDelay turns. The turn order badges show the turns up to
	// it.
	int tacticPopupNextTurn;
	int tacticPopupTurnDelay = 5;
	bool mTacticPopupAtStart;

	Dictionary<string, TacticUseInfo> mTacticUseInfos = new Dictionary<string, TacticUseInfo>();
	// Every tactic used, with the turn it was used on.
	List<KeyValuePair<string, int>> mTacticUses = new List<KeyValuePair<string, int>>();

	// The player's round was asked for while fights were still playing; it is prepared when they end.
	bool mPendingMyRound;
	// The turn and unit of the last automatic command, so one round is never run twice.
	string mAutoCommandFor;

	static Predicate<JsonCombatUnit> sHasBossUnitPredicate;
	static Predicate<JsonCombatUnit> sFindBossUnitPredicate;

	// Cells of a drag that are previewed by the battle arrow.
	const float battleArrowHeight = 40f;

	public FieldUnit ActiveFighter {
		get { return activeFighter_; }
	}

	public int curTurn {
		get {
			if (Mode.CurrentCombat == null || Mode.CurrentCombat.jvalue_ == null)
				return 0;
			return Mode.CurrentCombat.jvalue_.turn;
		}
	}

	/// <summary>
	/// True while the player's unit is up and no fight is playing.
	/// </summary>
	public bool isMyTurn {
		get {
			return activeFighter_ != null && !activeFighter_.isEnemy && !inFight && listFightInfo.Count == 0;
		}
	}

	public bool isMineDetectMode {
		get { return mMineDetectState != MineDetectState.None; }
	}

	public bool isCancelTactic {
		get { return cancelTactic; }
	}

	/// <summary>
	/// True when the tactic dialog is due on this player's turn: its turn has come, or the player
	/// asked for it with the tactic button. Ladder, corps and replay battles have no tactic dialog,
	/// and an automatic battle shows it only when asked for.
	/// </summary>
	public bool isTacticPopupTiming {
		get {
			if (!HasTacticPopup) {
				return false;
			}
			if (activeFighter_ == null || activeFighter_.isEnemy) {
				return false;
			}
			if (Mode.CurrentCombat == null || !Mode.CurrentCombat.IsProgressOrEnded()) {
				return false;
			}
			bool ready = false;
			if (WarcloudApp.BF.UI.MenuProgress != null) {
				_B_MenuProgress_Anchor mp = WarcloudApp.BF.UI.MenuProgress.GetComponent<_B_MenuProgress_Anchor>();
				ready = mp != null && mp.readyCommand;
			}
			if (autoCommand) {
				return ready;
			}
			return ready || mTacticPopupAtStart || curTurn >= tacticPopupNextTurn;
		}
	}

	bool HasTacticPopup {
		get {
			return enablePopupTacticDialog && !fullAutoTacticForDebug && !ContentsConfig.combatReplayMode
				&& !ContentsConfig.ladderCombatMode && !ContentsConfig.corpsCombatMode;
		}
	}

	/// <summary>
	/// The turn order badges start again from the acting unit, up to the next popup turn.
	/// </summary>
	void ResetTurnOrders() {
		if (Mode.CurrentCombat == null || Mode.CurrentCombat.jvalue_ == null) {
			return;
		}
		ClearUnitOrders();
		RefreshBattleTurnOrders(Mode.CurrentCombat.jvalue_.battle_order, true);
	}

	/// <summary>
	/// Without tactic popups the turn order badges still move on every tacticPopupTurnDelay turns.
	/// </summary>
	void CheckTurnOrderWindow() {
		if ((!HasTacticPopup || autoCommand) && curTurn >= tacticPopupNextTurn) {
			tacticPopupNextTurn = curTurn + tacticPopupTurnDelay;
			ResetTurnOrders();
		}
	}

	//--------------------------------------------------------------
	// field units
	//--------------------------------------------------------------

	/// <summary>
	/// The field unit of the unit with that key, or null.
	/// </summary>
	public FieldUnit GetFieldUnit(string key) {
		FieldUnit fu;
		if (key != null && fieldUnits_.TryGetValue(key, out fu)) {
			return fu;
		}
		return null;
	}

	public bool HasFieldUnit(string key) {
		return key != null && fieldUnits_.ContainsKey(key);
	}

	/// <summary>
	/// Takes a dead unit or a destroyed obstacle off the field: every cell it covers is hidden.
	/// </summary>
	public void HideFieldUnit(FieldUnit fu) {
		if (fu == null) {
			return;
		}
		var cells = new List<FieldUnit>();
		if (fu.bunit != null && fu.bunit.lattices != null) {
			cells.AddRange(fu.bunit.lattices);
		}
		else if (fu.obstacle_ != null) {
			JsonCombatObstacle obstacle = fu.obstacle_;
			foreach (BattleFieldArea area in new BattleFieldArea[] { BFArea1_, BFArea2_ }) {
				foreach (FieldUnit cell in area.FieldUnits) {
					if (cell.obstacle_ == obstacle) {
						cells.Add(cell);
					}
				}
			}
		}
		if (!cells.Contains(fu)) {
			cells.Add(fu);
		}
		foreach (FieldUnit cell in cells) {
			cell.Hide();
		}
	}

	/// <summary>
	/// Registers the obstacle with that id at its first cell.
	/// </summary>
	public void AddObstacleUnit(int id, FieldUnit fu) {
		if (!obstacleUnits_.ContainsKey(id)) {
			obstacleUnits_.Add(id, fu);
		}
	}

	public bool IsExistFieldUnitObstacle(int id) {
		return obstacleUnits_.ContainsKey(id);
	}

	/// <summary>
	/// The cell at battlefield position (x, y) when an obstacle stands there, or null.
	/// </summary>
	public FieldUnit GetFieldUnitObstacle(int x, int y) {
		FieldUnit fu = GetJsonField(x, y);
		if (fu != null && fu.obstacle_ != null) {
			return fu;
		}
		return null;
	}

	public int GetMaxObstacleID() {
		int max = 0;
		foreach (int id in obstacleUnits_.Keys) {
			max = Mathf.Max(max, id);
		}
		return max;
	}

	/// <summary>
	/// The obstacles on the field, each once: only those the player placed when onlyEditable, and
	/// either the ones that are not mines or only the mines.
	/// </summary>
	IEnumerable<KeyValuePair<FieldUnit, JsonCombatObstacleType>> GetDeployedObstacles(bool onlyEditable, bool exceptMine) {
		foreach (FieldUnit fu in obstacleUnits_.Values) {
			if (fu == null || fu.obstacle_ == null) {
				continue;
			}
			if (onlyEditable && !fu.isEditable) {
				continue;
			}
			JsonCombatObstacleType type;
			if (!Mode.meta.combatObstacleTypes.TryGetValue(fu.obstacle_.obstacle_type, out type)) {
				continue;
			}
			if (exceptMine == type.isMine) {
				continue;
			}
			yield return new KeyValuePair<FieldUnit, JsonCombatObstacleType>(fu, type);
		}
	}

	/// <summary>
	/// The cells the obstacles take; a 2x1 wall counts 2.
	/// </summary>
	public int GetAllDeployedObstacleCount(bool onlyEditable, bool exceptMine) {
		int count = 0;
		foreach (var pair in GetDeployedObstacles(onlyEditable, exceptMine)) {
			count += pair.Value.GetSizeCount();
		}
		return count;
	}

	/// <summary>
	/// How many obstacles of that type stand on the field, only those the player placed when
	/// onlyEditable.
	/// </summary>
	public int GetDeployedObstacleCount(string obstacleType, bool onlyEditable) {
		int count = 0;
		foreach (FieldUnit fu in obstacleUnits_.Values) {
			if (fu == null || fu.obstacle_ == null || fu.obstacle_.obstacle_type != obstacleType) {
				continue;
			}
			if (onlyEditable && !fu.isEditable) {
				continue;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// The coin it costs to install the obstacles.
	/// </summary>
	public int GetObstacleDeployCost(bool onlyEditable, bool exceptMine) {
		int cost = 0;
		foreach (var pair in GetDeployedObstacles(onlyEditable, exceptMine)) {
			cost += pair.Value.install_coin;
		}
		return cost;
	}

	/// <summary>
	/// True when a standing wall holds battlefield position (x, y).
	/// </summary>
	public bool IsExistWall(int x, int y) {
		FieldUnit fu = GetJsonField(x, y);
		return fu != null && fu.isWall && fu.IsAlive();
	}

	/// <summary>
	/// Every unit and obstacle on the field, once each.
	/// </summary>
	List<FieldUnitCheckInfo> GetTargetFieldUnits() {
		var result = new List<FieldUnitCheckInfo>();
		foreach (FieldUnit fu in fieldUnits_.Values) {
			result.Add(new FieldUnitCheckInfo(fu, false));
		}
		foreach (FieldUnit fu in obstacleUnits_.Values) {
			result.Add(new FieldUnitCheckInfo(fu, true));
		}
		return result;
	}

	/// <summary>
	/// Takes a unit the player placed back off the field before the battle.
	/// </summary>
	public void RemoveMyFieldUnit(FieldUnit fu) {
		if (fu == null || fu.bunit == null) {
			return;
		}
		BattleUnit bu = fu.bunit;
		FieldUnit basis = fu.basisFU;
		string key = bu.jlink_.key_;
		if (basis.statusUI != null) {
			foreach (GameObject ui in basis.statusUI.attachUIList) {
				Destroy(ui);
			}
		}
		if (basis.mUnitObject != null) {
			Destroy(basis.mUnitObject);
		}
		bu.ClearFieldUnits();
		basis.statusUI = null;
		fieldUnits_.Remove(key);
		myFieldUnits_.Remove(key);
		basis.area_.CheckLatticeDeploy();
	}

	//--------------------------------------------------------------
	// tactics
	//--------------------------------------------------------------

	public TacticUseInfo GetTacticUseInfo(string tacticID) {
		TacticUseInfo info;
		if (!mTacticUseInfos.TryGetValue(tacticID, out info)) {
			info = new TacticUseInfo();
			info.id = tacticID;
			mTacticUseInfos.Add(tacticID, info);
		}
		return info;
	}

	public void AddTacticUseInfo(string tacticID) {
		GetTacticUseInfo(tacticID).usedRound = curTurn;
		mTacticUses.Add(new KeyValuePair<string, int>(tacticID, curTurn));
		totalTacticPopupCount++;
	}

	/// <summary>
	/// True when any tactic was used on that turn.
	/// </summary>
	public bool HasTacticUseInfo(int turn) {
		foreach (var use in mTacticUses) {
			if (use.Value == turn) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when a tactic other than the basic ones was used on that turn.
	/// </summary>
	public bool IsUseTacticAtTurn(int turn) {
		foreach (var use in mTacticUses) {
			JsonTacticType type;
			if (use.Value == turn && Mode.meta.tacticTypes.TryGetValue(use.Key, out type) && !UI.TacticHandler.IsDefaultTactic(type)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows the tactic dialog, making it the first time; refresh redraws its list. The next popup
	/// is due tacticPopupTurnDelay turns later.
	/// </summary>
	public void ShowTacticDialog(bool refresh = false) {
		if (tacticDialog == null) {
			GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BF.UI.BattleUnitsPrefab, "dialog_tactic");
			go.transform.localScale = Vector3.one;
			tacticDialog = go.GetComponent<_dialog_build_dialog_Anchor>();
			tacticHandler = go.AddComponent<UI.TacticHandler>();
			tacticHandler.Owner = tacticDialog;
			ObjectTag.Tagging(go, ObjectType.Dialog, "tactic");
		}
		else {
			UIHelper.ShowByLayer(tacticDialog.gameObject, true);
			if (refresh && tacticHandler != null) {
				tacticHandler.CheckSlideUp();
			}
		}

		mTacticPopupAtStart = false;
		tacticPopupNextTurn = curTurn + tacticPopupTurnDelay;
		if (WarcloudApp.BF.UI.MenuProgress != null) {
			_B_MenuProgress_Anchor mp = WarcloudApp.BF.UI.MenuProgress.GetComponent<_B_MenuProgress_Anchor>();
			if (mp != null) {
				mp.SetReadyCommand(false);
			}
		}
		ResetTurnOrders();
	}

	public void HideTacticDialog() {
		if (tacticDialog != null) {
			UIHelper.ShowByLayer(tacticDialog.gameObject, false);
		}
	}

	/// <summary>
	/// True while the tactic dialog is up or a tactic is being carried out.
	/// </summary>
	public bool IsTacticSelectingProgress() {
		return tacticHandler != null && tacticHandler.isSelectingProgress;
	}

	/// <summary>
	/// Lets the player pick the tactic's target on the field. targetFlag is a SelectFlag: enemies,
	/// obstacles and empty cells of the enemy's side, or with no flag the player's own units.
	/// </summary>
	public void StartSelectTacticTarget(string tacticID, int targetFlag) {
		selectTacticID = tacticID;
		selectTacticTarget = true;
		cancelTactic = false;
		tacticTargetFU = null;
		SetTargetSelectMode(true);

		bool selectEnemySide = targetFlag != (int)SelectFlag.DefaultHelp && targetFlag != (int)SelectFlag.AreaHelp;
		bool selectEmpty = (targetFlag & (int)SelectFlag.Empty) != 0;
		bool selectObstacle = (targetFlag & (int)SelectFlag.Obstacle) != 0;
		BattleFieldArea targetArea = selectEnemySide ? BFArea2_ : BFArea1_;
		BattleFieldArea otherArea = selectEnemySide ? BFArea1_ : BFArea2_;

		otherArea.FillBlank();
		otherArea.SetAllCollider(false);
		foreach (FieldUnit fu in targetArea.FieldUnits) {
			bool selectable;
			if (fu.bunit != null) {
				selectable = fu.IsAlive();
			}
			else if (fu.obstacle_ != null) {
				selectable = selectObstacle || selectEmpty;
			}
			else {
				selectable = selectEmpty;
			}
			fu.latticeObject.collider.enabled = selectable;
			fu.latticeSprite.spriteId = selectable ? materialTileA_ : materialBlank_;
		}
	}

	public void SelectTacticTargetDone(FieldUnit fu) {
		tacticTargetFU = fu;
		selectTacticTarget = false;
		SetTargetSelectMode(false);
		fieldMgr.HideTargetingAttackArea();
	}

	/// <summary>
	/// Called from the cancel button while a tactic target is being picked.
	/// </summary>
	public void CancelTactic() {
		if (!selectTacticTarget) {
			return;
		}
		cancelTactic = true;
		selectTacticTarget = false;
		tacticTargetFU = null;
		SetTargetSelectMode(false);
		fieldMgr.HideTargetingAttackArea();
	}

	public void SetCancelProcessDone() {
		cancelTactic = false;
	}

	//--------------------------------------------------------------
	// rounds
	//--------------------------------------------------------------

	/// <summary>
	/// Starts play once the field is loaded: the first unit in the order acts, after the tactic
	/// dialog when it is due.
	/// </summary>
	public void PrepareStartBattle(bool isNewCombat) {
		state_ = STATE.INIT;
		inFight = false;
		mPendingMyRound = false;
		mAutoCommandFor = null;
		cancelTactic = false;
		selectTacticTarget = false;
		if (isNewCombat) {
			totalTacticPopupCount = 0;
		}
		mTacticPopupAtStart = true;
		tacticPopupNextTurn = curTurn + tacticPopupTurnDelay;
		ResetTurnOrders();

		string[] border = Mode.CurrentCombat.jvalue_.battle_order;
		if (activeFighter_ == null) {
			return;
		}
		if (activeFighter_.isEnemy) {
			PrepareEnemyBattleRound(border);
		}
		else if (isTacticPopupTiming) {
			ShowTacticDialog();
		}
		else {
			PrepareMyBattleRound();
		}
	}

	/// <summary>
	/// The player's unit is up: an automatic battle lets the simulator act for it, otherwise the
	/// player picks its target. Waits for the fights still playing.
	/// </summary>
	public void PrepareMyBattleRound() {
		if (Mode.CurrentCombat == null || !Mode.CurrentCombat.IsProgressOrEnded()) {
			return;
		}
		if (inFight || listFightInfo.Count > 0) {
			mPendingMyRound = true;
			return;
		}
		mPendingMyRound = false;
		if (activeFighter_ == null || activeFighter_.isEnemy || activeFighter_.bunit == null) {
			return;
		}
		if (IsTacticSelectingProgress()) {
			return;
		}

		bool auto = autoCommand || fullAutoTacticForDebug || ContentsConfig.combatReplayMode
			|| ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode;
		if (!auto) {
			UI.TooltipHelper.BattleCommand.PrepareTurn(activeFighter_);
			int targetCount = UT.CombatViewHelper.CombatTargetSelectReady(false);
			// A unit with nothing to act on leaves the choice to the simulator.
			auto = targetCount <= 0 && !activeFighter_.isAreaAttacker;
		}
		if (auto) {
			string commandFor = curTurn + ":" + activeFighter_.key;
			if (commandFor != mAutoCommandFor) {
				mAutoCommandFor = commandFor;
				SetTargetSelectMode(false);
				CombatSimulator.Instance.Auto();
			}
		}
	}

	/// <summary>
	/// Total war: the next wave comes onto the field once it is loaded, as a battle start does.
	/// </summary>
	public void PrepareForNextWave() {
		totalRound++;
		Clear_FightList();
		inFight = false;
		HideTacticDialog();
		SetTargetSelectMode(false);
		fieldMgr.HideAllTileMark();
		ClearUnitOrders();
		StartCoroutine(CO_StartNextWave());
	}

	IEnumerator CO_StartNextWave() {
		// The caller loads the new wave's field right after this call.
		yield return null;
		JsonCombatStatus combat = Mode.CurrentCombat.jvalue_;
		WDirection.TurnStart_Scene(combat.turn, true, () => {
			RefreshBattleTurnOrders(combat.battle_order, true);
			UT.CombatViewHelper.RefreshOrders(combat.battle_order, false);
			RefreshBattleUnitStatus(combat.forces);
			PrepareStartBattle(false);
		});
	}

	public void SetTargetSelectMode(bool enable) {
		MouseControl_Battle mc = GetComponent<MouseControl_Battle>();
		if (mc == null) {
			GameObject battlefield = GameObject.Find("WarcloudBattlefield");
			if (battlefield != null) {
				mc = battlefield.GetComponent<MouseControl_Battle>();
			}
		}
		if (mc != null) {
			mc.selectMode = enable;
		}
	}

	/// <summary>
	/// True when the player may move the unit now: any living own unit under free movement, or the
	/// acting unit in move mode under manual movement.
	/// </summary>
	public bool CanBattleMove(FieldUnit fu, bool moveMode) {
		if (fu == null || fu.bunit == null || fu.isEnemy || !fu.IsAlive()) {
			return false;
		}
		if (inFight || Mode.CurrentCombat == null || !Mode.CurrentCombat.IsProgressOrEnded()) {
			return false;
		}
		if (ContentsConfig.freeBattleMove) {
			return true;
		}
		return ContentsConfig.manualBattleMove && moveMode && activeFighter_ != null && fu.Contains(activeFighter_);
	}

	/// <summary>
	/// True when the unit on fromFU can move to toFU: the same side, within its move range, onto
	/// cells that are free or its own.
	/// </summary>
	bool CanMoveTo(FieldUnit fromFU, FieldUnit toFU) {
		if (fromFU == null || toFU == null || fromFU.bunit == null) {
			return false;
		}
		FieldUnit basis = fromFU.basisFU;
		BattleUnit bu = basis.bunit;
		if (toFU.area_ != basis.area_) {
			return false;
		}
		int dist = Mathf.Abs(toFU.x - basis.x) + Mathf.Abs(toFU.y - basis.y);
		if (dist == 0 || dist > bu.Type.jvalue_.move) {
			return false;
		}
		return IsEmptyBorder(toFU.area_.FieldUnits, toFU.x, toFU.y, bu.Type.size_, bu);
	}

	/// <summary>
	/// Moves the unit on fromFU so that it starts at toFU, on the field and in the combat.
	/// </summary>
	public bool MoveBattleUnit(FieldUnit fromFU, FieldUnit toFU) {
		if (!CanBattleMove(fromFU, activeFighterMoveMode) || !CanMoveTo(fromFU, toFU)) {
			return false;
		}
		FieldUnit basis = fromFU.basisFU;
		BattleUnit bu = basis.bunit;
		string key = bu.jlink_.key_;
		bool wasActive = activeFighter_ != null && activeFighter_.bunit == bu;

		GameObject unitObject = basis.mUnitObject;
		_BattleUnitStatusPanel status = basis.statusUI;
		string category = basis.category;

		bu.ClearFieldUnits();
		basis.statusUI = null;

		toFU.category = category;
		toFU.SetBattleUnit(bu);
		toFU.unitObject = unitObject;
		toFU.statusUI = status;
		bu.UpdateFieldUnits(toFU);
		toFU.UpdateUnitObjectPosition();

		fieldUnits_[key] = toFU;
		if (myFieldUnits_.ContainsKey(key)) {
			myFieldUnits_[key] = toFU;
		}
		if (wasActive) {
			activeFighter_ = toFU;
		}

		JsonPosition pos = GetJsonPosition(toFU);
		bu.jcvalue_.x = pos.x;
		bu.jcvalue_.y = pos.y;
		CombatSimulator.Instance.MoveUnit(bu.jcvalue_.key, pos.x, pos.y);

		fieldMgr.HideUnitMoveTile();
		return true;
	}

	/// <summary>
	/// Turns the acting unit's move mode on, showing where it can go, or off; refresh prepares the
	/// turn again from where the unit now stands.
	/// </summary>
	public void SetActiveFighterMoveMode(bool enable, bool refresh) {
		activeFighterMoveMode = enable;
		MouseControl_Battle mc = GetComponent<MouseControl_Battle>();
		if (mc != null) {
			mc.activeFighterMoveMode = enable;
		}
		if (enable) {
			if (activeFighter_ != null) {
				fieldMgr.ShowUnitMove(activeFighter_.basisFU, null, true);
			}
			UT.CombatViewHelper.ShowBattleMove(true);
		}
		else {
			fieldMgr.HideUnitMoveTile();
			HideBattleArrow();
			UT.CombatViewHelper.ShowBattleMove(false);
			if (refresh) {
				PrepareMyBattleRound();
			}
		}
	}

	//--------------------------------------------------------------
	// battle arrow
	//--------------------------------------------------------------

	void CreateBattleArrow() {
		mBattleArrowObj = new GameObject("BattleArrow");
		mBattleArrowObj.transform.parent = transform;
		mBattleArrowObj.transform.localScale = Vector3.one;
		mBattleArrow = mBattleArrowObj.AddComponent<UISlicedSprite>();
		mBattleArrow.spriteName = "battle_arrow";
		NGUITools.SetActive(mBattleArrowObj, false);
	}

	/// <summary>
	/// Shows a unit being dragged to another cell: the arrow from it to the cell and the cells the
	/// move would take.
	/// </summary>
	public void ShowBattleArrow(FieldUnit fromFU, FieldUnit toFU) {
		if (fromFU == null || fromFU.bunit == null) {
			HideBattleArrow();
			return;
		}
		bool canMove = toFU != null && CanMoveTo(fromFU, toFU);
		fieldMgr.ShowUnitMove(fromFU.basisFU, toFU, canMove);

		if (toFU == null || toFU == fromFU || mBattleArrowObj == null) {
			NGUITools.SetActive(mBattleArrowObj, false);
			return;
		}
		Vector3 from = fromFU.latticeObject.transform.position;
		Vector3 to = toFU.latticeObject.transform.position;
		Vector3 delta = to - from;
		NGUITools.SetActive(mBattleArrowObj, true);
		mBattleArrowObj.transform.position = (from + to) * 0.5f;
		mBattleArrowObj.transform.localRotation = Quaternion.Euler(0f, 0f, (float)System.Math.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
		mBattleArrowObj.transform.localScale = new Vector3(delta.magnitude, battleArrowHeight, 1f);
		mBattleArrow.color = canMove ? Color.white : Util.Red;
	}

	public void HideBattleArrow() {
		if (mBattleArrowObj != null) {
			NGUITools.SetActive(mBattleArrowObj, false);
		}
		if (!activeFighterMoveMode) {
			fieldMgr.HideUnitMoveTile();
		}
	}

	//--------------------------------------------------------------
	// lattice
	//--------------------------------------------------------------

	/// <summary>
	/// Marks the cells both sides can place units on, as the battle editor shows them.
	/// </summary>
	public void UpdateLattice() {
		BFArea1_.CheckLatticeDeploy();
		BFArea2_.CheckLatticeDeploy();
	}

	public void UpdateLattice(bool isMyArea, int xsize, int ysize, BattleUnit owner, JsonCombatObstacle ownerObstacle) {
		BattleFieldArea area = isMyArea ? BFArea1_ : BFArea2_;
		area.UpdateLattice(xsize, ysize, owner, ownerObstacle);
	}

	public void UpdateLatticeForDeploy(BattleUnit bu) {
		if (bu == null || bu.lattices == null || bu.lattices.Count == 0) {
			return;
		}
		bu.lattices[0].area_.UpdateLatticeForDeploy(bu);
	}

	/// <summary>
	/// Paints a cell, and every other cell of the unit on it.
	/// </summary>
	public void UpdateLattice_CheckMultyLattice(FieldUnit fu, int material) {
		if (fu.bunit != null && fu.bunit.lattices != null) {
			foreach (FieldUnit cell in fu.bunit.lattices) {
				cell.latticeSprite.spriteId = material;
			}
		}
		else {
			fu.latticeSprite.spriteId = material;
		}
	}

	public void UpdateLattice_Clear() {
		fieldMgr.HideAllTileMark();
		BFArea1_.FillBlank();
		BFArea2_.FillBlank();
	}

	public void UpdateLattice_FillBlank() {
		UpdateLattice_FillBlank(false);
	}

	/// <summary>
	/// Clears every cell's marking; resetCollider also makes exactly the cells holding a unit or an
	/// obstacle clickable again.
	/// </summary>
	public void UpdateLattice_FillBlank(bool resetCollider) {
		foreach (BattleFieldArea area in new BattleFieldArea[] { BFArea1_, BFArea2_ }) {
			if (area == null) {
				continue;
			}
			area.FillBlank();
			if (resetCollider) {
				foreach (FieldUnit fu in area.FieldUnits) {
					fu.latticeObject.collider.enabled = !fu.isEmpty && fu.IsAlive();
				}
			}
		}
	}

	/// <summary>
	/// Marks the acting unit and the target it takes, as a help or as a hit.
	/// </summary>
	public void UpdateLattice_TargetSelected(FieldUnit attacker, FieldUnit target, bool isFury) {
		if (attacker != null) {
			fieldMgr.ShowTurnOwner(attacker);
		}
		if (target == null) {
			return;
		}
		string buff = attacker != null && attacker.bunit != null ? attacker.bunit.Type.jvalue_.GetBuffCategory(isFury) : string.Empty;
		if (buff == "heal" || buff == "repair") {
			fieldMgr.ShowHelpTargetTile(target);
		}
		else {
			fieldMgr.ShowHitTargetTile(target);
		}
	}

	/// <summary>
	/// Lights the cells the unit with that key can act on and makes only those clickable. An area
	/// attacker may also aim at empty cells. Returns how many units or obstacles it can take.
	/// </summary>
	public int UpdateLattice_TargetSelecting(string key, bool isAreaAttack, bool isFury) {
		FieldUnit attacker = GetFieldUnit(key);
		if (attacker == null) {
			return 0;
		}
		var targets = new HashSet<FieldUnit>();
		foreach (BattleFieldArea area in new BattleFieldArea[] { BFArea1_, BFArea2_ }) {
			foreach (FieldUnit fu in area.FieldUnits) {
				bool selectable = (!fu.isEmpty || isAreaAttack) && attacker.CanSelect(fu, isFury);
				fu.latticeObject.collider.enabled = selectable;
				fu.latticeSprite.spriteId = selectable ? materialTileA_ : materialBlank_;
				if (selectable && !fu.isEmpty) {
					targets.Add(fu.basisFU);
				}
			}
		}
		return targets.Count;
	}

	/// <summary>
	/// The player's side becomes the place to pick for dynamite or the mine detector.
	/// </summary>
	void UpdateLatticeForDynamite() {
		BFArea2_.FillBlank();
		BFArea2_.SetAllCollider(false);
		foreach (FieldUnit fu in BFArea1_.FieldUnits) {
			fu.latticeObject.collider.enabled = true;
			fu.latticeSprite.spriteId = materialTileA_;
		}
	}

	/// <summary>
	/// Once the battle starts, empty cells take no clicks and show no marking.
	/// </summary>
	void RemoveUnusedLattice() {
		foreach (BattleFieldArea area in new BattleFieldArea[] { BFArea1_, BFArea2_ }) {
			foreach (FieldUnit fu in area.FieldUnits) {
				if (fu.isEmpty) {
					fu.latticeObject.collider.enabled = false;
				}
			}
			area.FillBlank_OnlyEmpty();
		}
	}

	//--------------------------------------------------------------
	// fights
	//--------------------------------------------------------------

	/// <summary>
	/// Plays one history on the main camera; the scene calls FightSimple_Complete when it ends.
	/// </summary>
	IEnumerator FightSimple(FightInfo info) {
		FightSceneSimpleNew scene = Camera.main.gameObject.AddComponent<FightSceneSimpleNew>();
		scene.Init(info);
		yield return null;
	}

	/// <summary>
	/// Before a history plays: the commands and marks of the turn are put away.
	/// </summary>
	public IEnumerator CO_FightSimple_Prepare(FightInfo info) {
		SetTargetSelectMode(false);
		HideBattleArrow();
		fieldMgr.HideAllTileMark();
		if (info.border_ != null) {
			RefreshBattleTurnOrders(info.border_, false);
		}
		yield return null;
	}

	/// <summary>
	/// A history has been shown. When it was the last of its run the combat goes on: its end, the
	/// next unit's round, or the round a tactic of the player asked for.
	/// </summary>
	public void FightSimple_Complete(FightInfo info) {
		inFight = false;
		if (listFightInfo.Count > 0 || !info.EndOfMultiHistory_) {
			return;
		}
		if (Mode.CurrentCombat == null) {
			return;
		}
		JsonCombatStatus combat = Mode.CurrentCombat.jvalue_;
		RefreshBattleUnitStatus(combat.forces);

		if (Mode.CurrentCombat.IsWinLose()) {
			EndOfCombat();
			return;
		}

		string[] border = combat.battle_order;
		FieldUnit first = GetFieldUnit(JsonCombatStatus.GetFirstUnit(border));
		bool isTactic = info.history_ != null && !string.IsNullOrEmpty(info.history_.tactic);
		bool isEnemyCorpsTactic = isTactic && ContentsConfig.corpsCombatMode && first != null && first.isEnemy;
		if (isTactic && !isEnemyCorpsTactic) {
			// The player's tactic goes on from where it was used.
			if (mPendingMyRound) {
				PrepareMyBattleRound();
			}
			return;
		}

		UT.CombatViewHelper.RefreshOrders(border, true);
		CheckTurnOrderWindow();
		if (activeFighter_ == null) {
			return;
		}
		if (activeFighter_.isEnemy) {
			PrepareEnemyBattleRound(border);
		}
		else if (isTacticPopupTiming) {
			ShowTacticDialog();
		}
		else {
			// The camera moving to the unit prepares its round when it arrives; this covers the
			// case that it does not move.
			PrepareMyBattleRound();
		}
	}

	void EndOfCombat() {
		HideTacticDialog();
		SetTargetSelectMode(false);
		fieldMgr.HideAllTileMark();

		UT.CombatIssue issue = WarcloudApp.Main.Script.combatIssue;
		if (Mode.CurrentCombat.jvalue_.isCorpsCombat && issue != null && issue.corpsCombat != null) {
			StartCoroutine(CO_NextCorpsCombat(issue));
		}
		else {
			UT.CombatViewHelper.OpenCombatResultDialog(Mode.CurrentCombat.jvalue_);
		}
	}

	/// <summary>
	/// A battle of a corps combat has ended: the next forces fight, or the combat is over.
	/// </summary>
	IEnumerator CO_NextCorpsCombat(UT.CombatIssue issue) {
		CorpsCombat cc = issue.corpsCombat;
		JsonCombatStatus result = Mode.CurrentCombat.jvalue_;
		cc.AddCombatResult(result);

		if (!CorpsHelper.CanContinue(cc, result.status)) {
			UT.CombatViewHelper.OpenCombatResultDialog(result, cc, string.Empty);
			yield break;
		}

		cc.NextTurn(result.status);
		cc.OrganizeMyCombatUnits();
		cc.OrganizeEnemyCombatUnits();
		cc.OrganizeTactics();
		CorpsHelper.BuildObstacles(cc, issue.JCombatType);

		yield return new WaitForSeconds(1.0f * ContentsValue.battleSpeed);

		// The whole combat was sent to the server at its start, so the next battle is only played
		// here.
		UT.CombatNetworkHelper.NewCombat(issue, new List<string>(), null, true);
	}

	/// <summary>
	/// Shows a history's outcome at once, with no animation.
	/// </summary>
	void QuickSimulateScene(FightInfo info) {
		var fighters = new List<Fighter>(info.mAttackers.mFighters);
		fighters.AddRange(info.mDefenders.mFighters);
		foreach (Fighter f in fighters) {
			if (f.FUnit == null) {
				continue;
			}
			try {
				f.UpdateHpText();
				f.UpdateFuryText();
				f.FUnit.hp_prev = f.hp;
				if (f.hp <= 0) {
					if (f.isObstacle) {
						f.FUnit.HideObstacle();
					}
					else {
						HideFieldUnit(f.FUnit);
					}
				}
			}
			catch (Exception e) {
				if (DebugHelper.enableLog) {
					Debug.LogWarning(e);
				}
			}
		}
		FightSimple_Complete(info);
	}

	//--------------------------------------------------------------
	// effects
	//--------------------------------------------------------------

	IEnumerator CO_OnlyDelay(float seconds) {
		yield return new WaitForSeconds(seconds);
	}

	/// <summary>
	/// Throws a battle object with that sprite onto the target's cell and lets it go off there.
	/// With no target cell nothing is thrown.
	/// </summary>
	IEnumerator CO_ThrowBattleObject(FieldUnit target, string spriteImage, Vector2 screenRatio, Vector3 adjustWorld, float height, bool rotate) {
		if (target == null) {
			yield break;
		}
		int dir = target.area_.direction;
		int tileX = fieldMgr.ToTileX(target.x, dir);
		int tileY = fieldMgr.ToTileY(target.y, dir);
		GameObject bomb = fieldMgr.CreateBattleObject(tileX, tileY, spriteImage);
		if (bomb == null) {
			yield break;
		}
		Util.FocusBattleUnit(target.latticeObject);

		Vector3 targetPos = bomb.transform.localPosition;
		targetPos.z -= 200f;
		float throwTime = 1.5f * ContentsValue.battleSpeed;
		BattleObjectControl boc = bomb.GetComponent<BattleObjectControl>();
		if (boc != null) {
			yield return StartCoroutine(boc.CO_ShowBombingVisual(screenRatio, adjustWorld, targetPos, height, throwTime, 0f, rotate, 0f, 2.0f));
		}
		else {
			Destroy(bomb);
		}
		Util.AddFX(target.latticeObject, WarcloudApp.BF.FX.GroundExplosionPrefab);
		yield return new WaitForSeconds(0.3f * ContentsValue.battleSpeed);
	}

	public IEnumerator ShowGrenadeEffect(string tacticID, FieldUnit target) {
		yield return StartCoroutine(CO_ThrowBattleObject(target, "grenade", new Vector2(0.0f, 0.0f), new Vector3(0.0f, -1500.0f, -200f), 1000f, true));
	}

	public IEnumerator ShowBombingEffect(string tacticID, FieldUnit target) {
		yield return StartCoroutine(CO_ThrowBattleObject(target, "bomb", new Vector2(0.5f, 1.0f), new Vector3(0.0f, 0.0f, -200f), 0f, false));
	}

	/// <summary>
	/// A railway gun shell comes in from the player's side onto the target.
	/// </summary>
	public IEnumerator ShowDoraBombingEffect(string tacticID, FieldUnit target) {
		if (target == null) {
			yield break;
		}
		int dir = target.area_.direction;
		GameObject bomb = fieldMgr.CreateBattleObject(fieldMgr.ToTileX(0, BFArea1_.direction), fieldMgr.ToTileY(target.y, dir), "railwaygun_bullet_C");
		if (bomb == null) {
			yield break;
		}
		Util.FocusBattleUnit(target.latticeObject);
		BattleObjectControl boc = bomb.GetComponent<BattleObjectControl>();
		if (boc != null) {
			float throwTime = 1.5f * ContentsValue.battleSpeed;
			yield return StartCoroutine(boc.CO_ShowDoraBombingVisual(target.latticeObject.transform.position, false, throwTime, 10000f, 3f, WarcloudApp.BF.FX.GroundExplosionPrefab));
		}
		else {
			Destroy(bomb);
		}
	}

	public IEnumerator ShowHealEffect(string tacticID, FieldUnit target) {
		yield return StartCoroutine(CO_ShowHelpEffect(target));
	}

	public IEnumerator ShowRepairEffect(string tacticID, FieldUnit target) {
		yield return StartCoroutine(CO_ShowHelpEffect(target));
	}

	IEnumerator CO_ShowHelpEffect(FieldUnit target) {
		if (target != null) {
			Util.FocusBattleUnit(target.latticeObject);
			fieldMgr.ShowHelpTargetTile(target);
		}
		yield return new WaitForSeconds(0.5f * ContentsValue.battleSpeed);
		fieldMgr.HideAllTileMark();
	}

	/// <summary>
	/// Shows the resource a destroyed obstacle gave.
	/// </summary>
	public void ShowGatherResource(GameObject go, string resource, string amount) {
		int value;
		if (int.TryParse(amount, out value) && value > 0) {
			Util.DisplayReward(resource, go, value, Helper.Net.RewardApply.None);
		}
	}

	/// <summary>
	/// One of the player's living units says something while the player thinks.
	/// </summary>
	public void ShowUnitRandomChat() {
		var speakers = new List<BattleUnitControl>();
		foreach (FieldUnit fu in myFieldUnits_.Values) {
			if (fu.bunit != null && fu.IsAlive() && fu.unitObject != null) {
				BattleUnitControl buc = fu.unitObject.GetComponent<BattleUnitControl>();
				if (buc != null) {
					speakers.Add(buc);
				}
			}
		}
		if (speakers.Count > 0) {
			speakers[UnityEngine.Random.Range(0, speakers.Count)].ShowChat("wait");
		}
	}

	/// <summary>
	/// Every few seconds the boss of a picneko battle says something.
	/// </summary>
	void ShowPicnekoBossRandomChat() {
		random_chat_delay -= Time.deltaTime;
		if (random_chat_delay > 0f) {
			return;
		}
		random_chat_delay = UnityEngine.Random.Range(4f, 8f);
		foreach (FieldUnit fu in enemyFieldUnits_.Values) {
			if (fu.bunit != null && fu.IsAlive() && fu.unitObject != null && TypeUtil.isBossUnit(fu.bunit.Type.id_)) {
				BattleUnitControl buc = fu.unitObject.GetComponent<BattleUnitControl>();
				if (buc != null) {
					buc.ShowChat("boss");
				}
				break;
			}
		}
	}

	/// <summary>
	/// After a won battle the obstacles still holding resources break and give them up.
	/// </summary>
	public IEnumerator DestroyAllResourceObstacles() {
		foreach (FieldUnit fu in new List<FieldUnit>(obstacleUnits_.Values)) {
			if (fu == null || fu.obstacle_ == null || fu.obstacle_.hp <= 0 || string.IsNullOrEmpty(fu.obstacle_.resource)) {
				continue;
			}
			GameObject obstacleObject = fu.obstacleObject != null ? fu.obstacleObject : fu.unitObject;
			BattleObstacleControl boc = obstacleObject != null ? obstacleObject.GetComponent<BattleObstacleControl>() : null;
			if (boc != null) {
				boc.ShowBrokenVisual();
				yield return new WaitForSeconds(0.3f * ContentsValue.battleSpeed);
			}
		}
		yield return new WaitForSeconds(0.5f * ContentsValue.battleSpeed);
	}

	//--------------------------------------------------------------
	// mine detector
	//--------------------------------------------------------------

	/// <summary>
	/// The mine detector is armed (the player then picks a cell of their side) or put away; as
	/// with dynamite, it is put away only once picking or detecting is over.
	/// </summary>
	public void SetMineDetectMode(bool enable) {
		if ((mMineDetectState == MineDetectState.None && enable) || ((mMineDetectState == MineDetectState.Select || mMineDetectState == MineDetectState.DetectDone) && !enable)) {
			mMineDetectState = enable ? MineDetectState.Select : MineDetectState.None;
			if (enable) {
				UpdateLatticeForDynamite();
				Helper.View.Combat.ActivateBattleUnitList(false);
				Helper.View.Combat.ShowDetectMineComment(true);
				Util.FocusBattleUnit(BFArea1_.At(2, 2).latticeObject);
			}
			else {
				BFArea1_.UpdateLattice(1, 1);
				BFArea1_.FillBlank_OnlyEmpty();
				Helper.View.Combat.ShowDetectMineComment(false);
			}
		}
	}

	/// <summary>
	/// Searches the cells of the pattern around fu for mines, using up a mine detector.
	/// </summary>
	public void UseMineDetector(FieldUnit fu, int[,] detect_pattern) {
		if (mMineDetectState == MineDetectState.Select) {
			JsonGameItem curItem;
			if (Mode.abs_me.items.TryGetValue("mine-detector", out curItem) && curItem.count > 0) {
				mMineDetectState = MineDetectState.Detecting;
				StartCoroutine(CO_DetectMine(curItem, fu, detect_pattern));
			}
		}
	}

	void AddDetectedMinePosition(int x, int y) {
		if (!IsDetectedMinePosition(x, y)) {
			mDetectedMinePositions.Add(new JsonPosition(x, y));
		}
	}

	//--------------------------------------------------------------
	// debug
	//--------------------------------------------------------------

	/// <summary>
	/// With debugging on, each unit shows its current attack, armor, accuracy, evade, speed and
	/// critical.
	/// </summary>
	void RefreshDebugStatus() {
		foreach (FieldUnit fu in fieldUnits_.Values) {
			if (fu.bunit == null || fu.bunit.jcvalue_ == null || fu.statusUI == null || fu.statusUI.UnitDebugStat == null) {
				continue;
			}
			JsonCombatUnit j = fu.bunit.jcvalue_;
			fu.statusUI.UnitDebugStat.text = string.Format("A{0} D{1} H{2} E{3} S{4} C{5}",
				j.attack, j.armor, j.accuracy, j.evade, j.speed, j.critical);
		}
	}
}
