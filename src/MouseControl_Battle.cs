/*
 * Per-frame mouse handling for the battle field. A press raycasts a field unit and records it in
 * pressedFU; when the move rules allow, it also starts a unit drag and turns off camera dragging.
 * While a drag lasts, a battle arrow points at the own-border unit under the cursor and the camera
 * scrolls at the screen edge. Release either moves the unit or confirms a tactic target or fighter
 * action, then clears the press state and turns camera dragging back on. pressedFU, targetFU,
 * mouseMove and prevMousePos carry over between frames, and the two prevShow flags record overlays
 * so they can be hidden later.
 */
using UnityEngine;

/**
 * 전투용 마우스 컨트롤러
 */
public class MouseControl_Battle : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance shares it; it is set only on a press that passes the move checks,
	/// and cleared in Start, on release and when the pointer drifts too far.
	/// </summary>
	public static bool	isDraggingUnit;		// 유닛을 드래그 중인가

	// 프리팹
	private WarcloudBattlefield	wbf_ = null;
	private DragCamera			dragCam_ = null;

	/// <summary>
	/// Screen-space movement added up since the last press that hit a unit, where it is reset to
	/// zero.
	/// </summary>
	private Vector3			mouseMove = Vector3.zero;
	private Vector3			prevMousePos = Vector3.zero;
	private FieldUnit		pressedFU = null;

	public bool	selectMode;			// 전술 사용 모드 활성 여부
	public bool	activeFighterMoveMode;
	public bool	prevShowAttackArea;	// 공격 범위 효과 유지 여부.
	public bool prevShowAttackRange;
	/**
	 * 전투시작 Start
	 */
	void Start()
	{
		wbf_ = WarcloudApp.Main.Object.GetComponent<WarcloudBattlefield>();
		dragCam_ = WarcloudApp.BF.Cameras.groupObject.GetComponent<DragCamera>();
		isDraggingUnit = false;
	}

	/// <summary>
	/// Unit the drag currently points at; a release acts on it only when foundTradingCard was set
	/// in the same frame.
	/// </summary>
	private FieldUnit	targetFU = null;

	/**
	 * Update
	 */
	void Update()
	{
		// While any of these dialogs is open, all field input is ignored, including releases, so
		// state from a press stays until a later frame.
		if (ObjectTag.IsActive(ObjectType.Dialog, "WarstoryExitDialog") ||
			ObjectTag.IsActive(ObjectType.Dialog, "CeasefireDialog") ||
			ObjectTag.IsActive(ObjectType.Dialog, "RetreatDialog") ||
			ObjectTag.IsActive(ObjectType.Dialog, "SimpleAskDialog")
			)
			return;

		RaycastHit hit = UICamera.lastHit;
		if (hit.collider != null) {
			// A UI hit on a collider whose name has no ':' and is not "ZeroGround" blocks the
			// frame, but a release still passes so drag and press state get cleared.
			if (hit.collider.name.IndexOf(':') < 0 &&
				hit.collider.name != "ZeroGround" &&
				!Input.GetMouseButtonUp(0)) {
				return;
			}
		}

		// 자동이동 모드가 아닐 때, 커서가 특정 위치 벗어나면 Up 없이 계속 Down으로 처리되는 현상 어거지 대응.
		// pressedFU가 있을 때만 처리.
		if (!activeFighterMoveMode) {
			if (pressedFU != null) {
				mouseMove += Input.mousePosition - prevMousePos;
				// With a DPI factor of 1, more than 20 pixels of total movement after a press
				// cancels it, so the release that follows no longer counts as a click on that
				// unit.
				if (mouseMove.magnitude > 20.0f * Util.GetDPISize()) {
					isDraggingUnit = false;
					pressedFU = null;
					targetFU = null;
				}
			}
		}

		bool foundTargetUnit = false;
		bool foundTradingCard = false;
		if (isDraggingUnit &&  pressedFU != null) {
			// 드래깅 중일 경우
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);		// 클릭 한 곳으로 레이를 쏜다.
			FieldUnit targetFU_ = wbf_.HitAllMyBorder(ray);
			if (pressedFU.bunit != null && pressedFU.unitObject != null && pressedFU.isEnemy == false && wbf_.CanBattleMove(pressedFU, activeFighterMoveMode)) {
				wbf_.ShowBattleArrow(pressedFU, targetFU_);
				targetFU = targetFU_;

				// Set only when the cursor is over a different unit; a release then needs this
				// flag to perform a move.
				if (pressedFU != targetFU_ && targetFU_ != null)
					foundTradingCard = true;

				foundTargetUnit = true;
				UT.CombatViewHelper.ShowBattleMove(true);
			}

			if (!foundTargetUnit) {
				wbf_.HideBattleArrow();
				if (!activeFighterMoveMode) {
					UT.CombatViewHelper.ShowBattleMove(false);
				}
				targetFU = null;
			}

			// 커서가 화면 끝에 붙었을 때 확대도가 유지되면서 화면이 스크롤 된다.
			if (Util.IsScreenEdge(2.0f, 2.0f, 2.0f))
			{
				// The camera moves by the edge value on x and by twice that value on y, is clamped
				// by the drag camera's bounds and eases there through SpringPanel.
				Vector2 move = Util.GetScreenEdgeScrollValue(Time.deltaTime);
				GameObject camGroupObject = WarcloudApp.Cam.groupObject;
				Vector3 cameraPos = camGroupObject.transform.position;
				cameraPos.x -= move.x * 1.0f;
				cameraPos.y -= move.y * 2.0f;
				cameraPos = dragCam_.CheckBoundaryPos(cameraPos);
				SpringPanel.Begin(camGroupObject, cameraPos, 18.0f);
			}
		} else {
			wbf_.HideBattleArrow();
			if (!activeFighterMoveMode) {
				UT.CombatViewHelper.ShowBattleMove(false);
			}
			targetFU = null;
		}

		// Stays true unless an area preview is drawn this frame, so a preview shown on an earlier
		// frame is hidden as soon as its conditions stop holding.
		bool exitAtkArea = true;			
		if (pressedFU != null && selectMode && !activeFighterMoveMode) {				// 드래그 유닛이 알아야 할 코드...
			// - 관측/구출 중이 아닐 때 => 테그틱 사용 진행 중일 때 체크해 줌.
			if (!wbf_.IsTacticSelectingProgress()) {
				int[,] damage_pattern = null;
				string damageType = string.Empty;
				bool isAttackPattern = true;
				FieldUnit attacker = null;
				// A tactic id missing from meta leaves damage_pattern null, so no preview is
				// drawn; healing tactics draw a non-attack pattern.
				if (wbf_.selectTacticTarget) {
					JsonTacticType type;
					if (Mode.meta.tacticTypes.TryGetValue(wbf_.selectTacticID, out type)) {
						damage_pattern = type.damage_pattern;
						isAttackPattern = (type.is_healing == false);
					}
				} else {
					if (wbf_.ActiveFighter != null && wbf_.ActiveFighter.isAreaAttacker) {
						damage_pattern = wbf_.ActiveFighter.damage_pattern;
						attacker = wbf_.ActiveFighter;
						damageType = attacker.damage_type;
					}
				}
				
				if (damage_pattern != null && !foundTargetUnit) {
					if (Util.IsAreaDamagePattern(damage_pattern))
					{
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						FieldUnit hitFU = wbf_.HitBorder(ray);
						// The preview only appears while the cursor is still over the pressed unit
						// and that unit is not the active fighter.
						if (hitFU != null && hitFU == pressedFU && pressedFU != wbf_.ActiveFighter) {
							// 공격 범위를 표시하고 exitAtkArea 값을 지운다.
							FieldUnit	basisFU = pressedFU.basisFU;
							// The direction comes from the attacker's area for an area-attacking
							// fighter, and from the pressed unit's basis area for a tactic.
							int direction = attacker == null ? basisFU.area_.direction : attacker.area_.direction;
							wbf_.fieldMgr.ShowTargetingAttackArea(basisFU.area_, pressedFU.x, pressedFU.y, damageType, damage_pattern, direction, isAttackPattern);
							exitAtkArea = false;	
							this.prevShowAttackArea = true;
						}
					}
				}
			}
		}
		

		if (prevShowAttackArea) {
			if (exitAtkArea) {
				wbf_.fieldMgr.HideTargetingAttackArea();
				prevShowAttackArea = false;
			}
		}

		// 버튼 체크
		if (Input.GetMouseButtonDown(0))	// 클릭했을 때
		{
			// 우측상단의 전투메뉴 버튼이면 유닛 선택은 건너뛴다
			bool isMenuButton = hit.collider != null &&
				(hit.collider.name.IndexOf("_button_") >= 0 ||
				hit.collider.name == "0_bg");

			if (!isMenuButton) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				FieldUnit fu = wbf_.HitBorder(ray);
				
				// In the first tutorial a click counts only if the helper accepts a key such as
				// "ally#3,2"; any other click is handled as a click on empty ground.
				if (ContentsConfig.firstTutorialBattle && fu != null)
				{
					string keyword = fu.isEnemy ? "enemy" : "ally";
					bool isSuccess = TutorialHelper.instance.OnlyCheckTarget("click", keyword + "#" + fu.x + "," + fu.y);
					if (!isSuccess) {
						fu = null;
					}
				}
				
				if (fu != null)		// 전투 유닛
				{
					mouseMove = Vector3.zero;
					pressedFU = fu;
					targetFU = null;

					// Dragging is allowed in free move, or in manual move during fighter-move mode
					// on the unit holding the active fighter; disable2 here is paired with enable2
					// on release.
					if (ContentsConfig.freeBattleMove ||
						(ContentsConfig.manualBattleMove && activeFighterMoveMode &&
						fu.Contains(wbf_.ActiveFighter))) {
						if (wbf_.CanBattleMove(pressedFU, activeFighterMoveMode)) {
							isDraggingUnit = true;
							dragCam_.disable2();
						}
					}
				}
				else
				{
					pressedFU = null;
					targetFU = null;
					if (!activeFighterMoveMode) {
						UT.CombatViewHelper.ShowBattleMove(false);
					}
				}
			}

			// 유닛 공격 범위 표시
			if (pressedFU != null && pressedFU.bunit != null) {
				// The range is shown in replay, ladder or corps modes, or outside tactic-target
				// selection when a tactic is in progress or the active fighter's unit is pressed;
				// otherwise an earlier range overlay is removed and the turn owner mark is shown
				// again.
				if (ContentsConfig.combatReplayMode == true
					|| ContentsConfig.ladderCombatMode == true
					|| ContentsConfig.corpsCombatMode == true
					|| ((!selectMode
						|| !wbf_.selectTacticTarget) &&
						(wbf_.IsTacticSelectingProgress() ||
							(wbf_.ActiveFighter != null && wbf_.ActiveFighter.bunit == pressedFU.bunit)))) {
					pressedFU.area_.ShowAttackRange(pressedFU);

					// 전술 정보 표시
					Helper.View.Combat.ShowUnitInfo(pressedFU);
					prevShowAttackRange = true;
				} else if (prevShowAttackRange) {
					prevShowAttackRange = false;
					// 공격 범위 표시 지운다.
					wbf_.fieldMgr.HideAttackRangeMark();
					Helper.View.Combat.HideUnitInfo(false);
					if (wbf_.ActiveFighter != null) {
						// 공격 대상표시 유닛 존재 표시 출력. 
						wbf_.fieldMgr.ShowTurnOwner(wbf_.ActiveFighter);
					}
				}	
			} else if (prevShowAttackRange) {
				prevShowAttackRange = false;
				// 공격 범위 표시 지운다.
				wbf_.fieldMgr.HideAttackRangeMark();
				Helper.View.Combat.HideUnitInfo(false);
				if (wbf_.ActiveFighter != null) {
					// 공격 대상표시 유닛 존재 표시 출력. 
					wbf_.fieldMgr.ShowTurnOwner(wbf_.ActiveFighter);
				}
			}
		}
		else if (Input.GetMouseButtonUp(0))	// 클릭 에서 땠을 때
		{
			if (!activeFighterMoveMode) {
				UT.CombatViewHelper.ShowBattleMove(false);
			}
			// A move happens only in manual move during fighter-move mode and after the drag
			// pointed at another unit; success leaves move mode, failure shows a message for 1.5
			// seconds.
			if (foundTradingCard && targetFU != null && ContentsConfig.manualBattleMove &&
				activeFighterMoveMode) {
				if (wbf_.MoveBattleUnit(pressedFU, targetFU)) {
					wbf_.SetActiveFighterMoveMode(false, true);
				} else {
					UI.TooltipHelper.CenterHelp.ShowText(LangConf.GetText("text_cannot_move_battle_unit"), 1.5f);
				}
			} else {
				if (!activeFighterMoveMode) {
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				FieldUnit fu = wbf_.HitBorder(ray);		// 레이 캐스트 조사후 FieldUnit 이면
				
				// A click is confirmed only when the release lands on the same unit that was
				// pressed; selectMode is cleared only when the action succeeds.
				if (fu != null && fu == pressedFU && selectMode == true)
				{
					if (wbf_.selectTacticTarget) {
						wbf_.SelectTacticTargetDone(fu);
						selectMode = false;
					} else {
						if (!wbf_.IsTacticSelectingProgress()) {
								if (CheckFighterActionNew(fu)) {
								selectMode = false;
							}
						}
					}
				}
				}
			}
			// Runs after every release, whichever branch was taken.
			isDraggingUnit = false;
			pressedFU = null;
			targetFU = null;
			dragCam_.enable2();
		}
		
		prevMousePos = Input.mousePosition;
	}


	bool CheckFighterActionNew(FieldUnit _fu) {
		// A dead unit is rejected unless the active fighter is an area attacker.
		if (!_fu.IsAlive() && (wbf_ == null || wbf_.ActiveFighter == null || wbf_.ActiveFighter.isAreaAttacker == false))
			return false;

		// Because of short-circuit evaluation, SelectTarget is called only after IsOwner returns
		// true.
		return wbf_ != null && wbf_.ActiveFighter != null
			&& UI.TooltipHelper.BattleCommand.GetBattleCommandHandler().IsOwner(wbf_.ActiveFighter)
			&& UI.TooltipHelper.BattleCommand.SelectTarget(_fu)
			;
	}
}
