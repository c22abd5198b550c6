/*
 * Turns a click on a tactic entry in the battle's tactic dialog into a tactic use, and decides how
 * that use is carried out. OnClickTarget screens the click and calls ExecuteTactic, which checks
 * cost and preconditions and then branches by category. Targeted categories go through
 * CO_SelectTargetAndAttack, and manual or auto go straight to UseTactic. Costed tactics are sent
 * to the server through RequestTactic, while free ones run locally. Every path ends in
 * ContinueBattle, UseTacticDone or CancelTactic, which clear the Owner's isSelectTactic and
 * isTacticExecute flags that ExecuteTactic sets.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;


namespace UI
{
	public class _SelectTactic : ClickHandler<TacticHandler>
	{
		public _dialog_column column 							= null;										// 전술 다이얼로그의 column
		/// <summary>
		/// Tactic definition behind this entry; its id, category, costs and damage pattern steer
		/// every branch below, so it must be assigned before any click.
		/// </summary>
		public JsonTacticType tacticType 						= null;

		/// <summary>
		/// Signature shared by the TacticExecuter coroutines; callers run the returned enumerator
		/// with StartCoroutine and wait for it before continuing the battle.
		/// </summary>
		public delegate IEnumerator TacticExecuteHandler(string tacticID, JsonPosition _target, string forceCategory, string targetid);
		static Delegate.MyErrorHandler errorHandler;

		protected override IEnumerator OnClickTarget()
		{
			Util.PushActionHistory("SelectTactic");		// debugging

			// Entries on the layer named "null" are dropped here before any other check runs.
			if (Owner.gameObject.layer == LayerMask.NameToLayer("null")) yield break; // 비활성된 전술은 선택 못하게 막기

			// A tactic already recorded for the current turn blocks the click, unless reselection
			// is enabled and this tactic counts as a default one.
			WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;

			// 이미 사용한 전술이면 방어함.
			if (wbf.HasTacticUseInfo(wbf.curTurn))
			{
				if (ContentsConfig.enableBasicTacticReselect == false)
					yield break;
				else
				{
					// 전술인데 기본 전술이 아니면 방어함.
					if (TacticHandler.IsDefaultTactic(tacticType) == false)
						yield break;
				}
			}

			// 전술 튜토리얼에서는 대상이 되는 전술만 사용할 수 있게 제한한다.
			if (ContentsConfig.firstTutorialBattle && column != null)
			{
				// In the first tutorial battle, a column without an ObjectTag is rejected
				// outright, and a tagged one must be the button the tutorial is waiting for; with
				// a null column this check is skipped.
				ObjectTag ot = column.gameObject.GetComponent<ObjectTag>();
				if (ot != null)
				{
					bool ret = TutorialHelper.instance.VerifyTarget("button", ot.tagName);
					if (ret == false) yield break;
				}
				else
				{
					yield break;
				}
			}

			// 전술
			if (! Owner.isSelectTactic && ! Owner.isRequest)
				ExecuteTactic();

			// Not reached when a guard above exits with yield break; the isSelectTactic and
			// isRequest test keeps a second click from starting another selection or request while
			// one is pending.
			yield return null;
		}

		/// <summary>
		/// Validates cost and preconditions, sets isSelectTactic, then dispatches by category.
		/// Ceasefire, retreat and the targeted categories are chosen in one if-chain, and manual or
		/// auto in a second one.
		/// </summary>
		public void ExecuteTactic()
		{
			// An inactive button only shows its tooltip, plus a guide message when airborne is
			// tried in a total-war combat.
			if (column.buttonActive == false)
			{
				column.ClickTooltip();

				// 공중 강하 특별 처리
				if (tacticType.id == "airborne")
				{
					bool isTotalWar = false;
					if (WarcloudApp.Main != null && WarcloudApp.Main.Script != null && WarcloudApp.Main.Script.combatIssue != null && WarcloudApp.Main.Script.combatIssue.JCombatType != null)
						isTotalWar = WarcloudApp.Main.Script.combatIssue.JCombatType.isTotalWar;
					if (isTotalWar)
						Util.AddGuidePanel(LangConf.GetText("tactic_airborne_unavailable_in_totalwar"));
				}

				return;
			}

			// 필요한 자원이 있는지 확인
			if (ContentsConfig.tactic_require_supply) {
				// Cost is either supply scaled by force level or flat energy, depending on
				// ContentsConfig; the same choice is repeated in RequestCombatStatusTactic,
				// RequestTactic and UseTactic.
				int require_resource = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, tacticType);
				if (Mode.abs_me.force.supply < require_resource) {
					if (DebugHelper.enableLog)
						Debug.Log ("No supply! " + Mode.abs_me.force.supply + " < " + require_resource);
					return;
				}
			} else {
				if (Mode.abs_me.force.energy.current < tacticType.energy) {
					if (DebugHelper.enableLog)
						Debug.Log ("No Energy! " + Mode.abs_me.force.energy + " < " + tacticType.energy);
					return;
				}
			}

			// 전술 가능 조건 안되었을 때
			if ( tacticType.required_cost != null && ! Util.CheckReq(tacticType.required_cost) ) return;

			WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;

			// 만약 전술이 폭격류이면...
			if (TypeUtil.isBombingItemTactic(tacticType))
			{
				// 이미 폭격류를 사용했으면?
				List<JsonTacticType> tactics = new List<JsonTacticType>();
				// Bombing-item tactics are limited to one use per combat: if any tactic of that
				// kind has usedRound above zero, every one of them is refused.
				foreach (JsonTacticType e in Mode.meta.tacticTypes.Values)
				{
					if (! TypeUtil.isBombingItemTactic(e)) continue;
					tactics.Add(e);
				}

				bool disposable = true;
				for (int i=0; i<tactics.Count; i++)
				{
					WarcloudBattlefield.TacticUseInfo tui = wbf.GetTacticUseInfo(tactics[i].id);
					if (tui.usedRound > 0)
						disposable = false;
				}

				if (! disposable)
				{
					Util.AddGuidePanel(LangConf.GetText("bombing_tactic_work_once_a_combat"));
					return;
				}
			}

			Util.RemoveTwinklePanel(column.gameObject);

			// From here the entry counts as selected; the later paths must reset both flags.
			Owner.isTacticExecute = false;
			Owner.isSelectTactic = true;

			string category = tacticType.category;
			bool isCeaseFire = category == "ceasefire";
			bool isRetreat = category == "retreat";
			bool executeCondition = false;

			TacticExecuteHandler tacticHandler = null;
			if (isCeaseFire || isRetreat)
			{
				// Retreat opens the cancel dialog and ceasefire pauses the battle; both clear the
				// flags at once, because no tactic coroutine follows.
				_B_MenuProgress_Anchor mpAnchor = WarcloudApp.BF.UI.MenuProgress.GetComponent<_B_MenuProgress_Anchor>();
				if (mpAnchor != null)
				{
					if (isRetreat)
					{
						mpAnchor.PopupCancelAskDialog();
						Owner.isTacticExecute = false;
						Owner.isSelectTactic = false;
					}
					else
					{
						mpAnchor.PauseBattle();
						Owner.isTacticExecute = false;
						Owner.isSelectTactic = false;
					}
				}
			}
			else if (category == "pointfire" || category == "grenade" || category == "bombing" || category == "heal" || category == "repair" || category == "buff" || category == "airborne")
			{
				// Airborne skips manual target selection, since CO_SelectTargetAndAttack picks its
				// cell and unit itself.
				bool skipSelection = false;
				if (category == "airborne") skipSelection = true;
				StartCoroutine(CO_SelectTargetAndAttack(category, skipSelection));
			}
			else if (category == "bombing-item")
			{
				StartCoroutine(CO_SelectTargetAndAttack(category, true));
			}

			if (category == "manual")
			{
				executeCondition = true;
				wbf.autoCommand = false;
			}
			else if (category == "auto")
			{
				executeCondition = true;
				wbf.autoCommand = true;
				tacticHandler = TacticExecuter.Auto;
				if (DebugConfig.isBattleEditor)
				{
					// 전체 시뮬레이션 강제 모드 - 올 오토로 진행, 복귀하지 않음
					if (tacticType.id == TacticHandler.fullAutoTactic )
						wbf.fullAutoTacticForDebug = true;

					// 전체 시뮬레이션 강제 모드 - 올 오토로 진행, 복귀함(0.5초 대기 후 시뮬레이션 재시작)
					if (tacticType.id == TacticHandler.quickSimulTactic )
						wbf.quickSimulForDebug = true;

					// 일정 횟수 반복 시뮬레이션 강제 모드 - 카운팅 승/패로..
					if (tacticType.id == TacticHandler.repeatSimulTactic )
					{
						StartCoroutine(RepeatSimulation());
						executeCondition = false;
					}
				}
			}
			else wbf.autoCommand = ContentsConfig.battleAuto;

			// Manual runs UseTactic with a null handler, so only the resource request and the
			// round change happen.
			if (executeCondition) {
				StartCoroutine(UseTactic(tacticType.id, tacticHandler, null, "player", null));
            }
		}

		public delegate void StartTacticHandler(GameObject go);

		/// <summary>
		/// 어떤 전술을 사용하기 전 서버에게 전황을 보내고 받는다거나 하는
		/// 처리가 필요할 경우 요청하는 함수이다.
		/// </summary>
		public static void RequestCombatStatusTactic(string tacticID, StartTacticHandler _handler, GameObject go = null)
		{
			JsonTacticType tacticType = Mode.meta.tacticTypes[tacticID];

			int require_resource = 0;
			if (ContentsConfig.tactic_require_supply) {
				require_resource = Util_ServerValue.Combat.GetTacticSupplyCost(
					Mode.abs_me.force.level, tacticType);
			} else {
				require_resource = tacticType.energy;
			}

			if (require_resource > 0)
			{
				JsonCombatStatus combat = Warcloud.Instance.CurrentCombat.jvalue_;

				UseTactic req = new UseTactic(combat.id, tacticID, null);
				
				Util.RPC_Send(req,
					new RPCHandlers(new Delegate.MyOKHandler((object obj, RPCClient c) => {
						UseTactic _req = (UseTactic) obj;
						try
						{
							Helper.Net.update_force(_req.response.force);

							WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
							wbf.AddTacticUseInfo(tacticID);

							//전술 요청 후 핸들러를 실행한다.
							_handler.Invoke(go);

						}
						catch (Exception e) { if (DebugHelper.enableLog) Debug.LogWarning(e); }
					}), new Delegate.MyErrorHandler((object obj, RPCClient c) => {
					}))
				);
			}
			else
			{
				//추가 요청 없이 전술 핸들러를 실행한다.
				_handler.Invoke(go);
			}

		}

		/// <summary>
		/// Battle-editor tool that runs 100 full auto simulations from the same starting state and
		/// shows the win and loss tally.
		/// </summary>
		IEnumerator RepeatSimulation()
		{
			Util.ShowLoadingWait(true);

			yield return null;

			JsonCombatStatus combat = CombatSimulator.Instance.combat;
			// Snapshots the combat with protobuf so every run can restart from an identical state.
			Stream orgStream = new MemoryStream();
			ProtoBuf.Serializer.Serialize(orgStream, combat);

			int maxCount = 100;
			int winCount = 0, loseCount = 0;

			yield return null;

			for (int i=0; i<maxCount; i++)
			{
				// 자동 시뮬레이션 진행
				CombatSimulator.Instance.Auto();

				// 승패를 확인한다.
				JsonCombatStatus jcs = CombatSimulator.Instance.combat;
				bool isWin = jcs.status == "win";
				bool isLose = jcs.status == "lose";

				if (isWin || isLose)
				{
					if (isWin) { winCount++; }
					else if (isLose) { loseCount++; }
				}
				else
				{
					//전투가 끝나지 않았다면 같은 회차를 다시 진행한다.
					i --;
					// A run that ends neither in win nor lose is repeated with the same index and
					// is not counted.
					continue;
				}

				yield return null;

				string progressText = string.Format ("#{0}/{1} - Win({2}) : Lose({3})", i, maxCount, winCount, loseCount);
				Util.ShowLoadingText(progressText);

				yield return null;

				// 시작 위치로 복귀
				orgStream.Seek(0, SeekOrigin.Begin);
				// Seek(0) is needed because the earlier Serialize left the stream positioned at
				// its end.
				JsonCombatStatus orgCombat = ProtoBuf.Serializer.Deserialize<JsonCombatStatus>(orgStream);
				CombatSimulator.Instance.combat = orgCombat;

				yield return null;
			}

			Util.ShowLoadingWait(false);

			string resultText = string.Format ("Win({0}) : Lose({1})", winCount, loseCount);
			Helper.View.Modal.ShowSimpleConfirm(resultText);

			Owner.isSelectTactic = false;
			Owner.isTacticExecute = false;
		}

		/// <summary>
		/// Runs the tactic's coroutine, then continues the battle only for auto tactics with a
		/// positive cooltime; other tactics with a handler just close the dialog and clear flags.
		/// With no handler it always continues the battle.
		/// </summary>
		IEnumerator WaitForContinueBattle(TacticExecuteHandler _handler, JsonPosition _target, string forceCategory, string _targetid)
		{
			if (_handler != null) {
				yield return StartCoroutine(_handler(tacticType.id, _target, forceCategory, _targetid));

				if (tacticType.category == "auto" && tacticType.cooltime > 0) {
					ContinueBattle();
				}
				else {
					UseTacticDone();
				}
			}
			else {
				ContinueBattle();
			}
		}

		/// <summary>
		/// 전략을 요청한다
		/// </summary>
		void RequestTactic(string tacticID, TacticExecuteHandler _handler, JsonPosition _target, string forceCategory, string targetid)
		{
			// Ignored while a request is pending, so only one UseTactic request is in flight at a
			// time.
			if (Owner.isRequest) return ;

			// 튜토리얼에서의 전술 사용 처리
			if (ContentsConfig.firstTutorialBattle)
			{
				if (tacticID == FirstBattleTutorial.BOMBING_TACTIC)
				{
					ContentsConfig.firstTutorialBombard = false;
					ContentsValue.firstTutorialBombardCount ++;
				}

				// 서버에서 내려오는 풀피 상태를 잠시 제외한다.
				JsonTacticType jtt = Mode.meta.tacticTypes[FirstBattleTutorial.BOMBING_TACTIC];
				// The tutorial never reaches the server, so the cost of the tutorial bombing
				// tactic is deducted locally and clamped at zero, for any tacticID. Example:
				// supply 3 with cost 5 leaves 0.
				if (ContentsConfig.tactic_require_supply) {
					int require_resource = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, jtt);
					Mode.abs_me.force.supply = Mathf.Max(0, Mode.abs_me.force.supply - require_resource);
				} else {
					Mode.abs_me.force.energy.current = Mathf.Max(0, Mode.abs_me.force.energy.current - jtt.energy);
				}

				StartCoroutine(WaitForContinueBattle(_handler, _target, forceCategory, targetid));

				WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
				wbf.AddTacticUseInfo( tacticID );

				return;
			}

			if (DebugConfig.isBattleEditor) {
				StartCoroutine(WaitForContinueBattle(_handler, _target, forceCategory, targetid));

				WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
				wbf.AddTacticUseInfo( tacticID );
				return;
			}

			JsonCombatStatus combat = Warcloud.Instance.CurrentCombat.jvalue_;

			Debug.Log("use tactic " + tacticID);

			UseTactic req;

			// Airborne sends the chosen unit id and bombing-item sends the finished build item for
			// the first required item; a bombing-item tactic with no required items returns here
			// before any request starts.
			if (tacticID == "airborne")
				req = new UseTactic(combat.id, tacticID, targetid, _target);
			else if (tacticType.category == "bombing-item")
			{
				if ( tacticType.required_cost == null || tacticType.required_cost.items == null || tacticType.required_cost.items.Length == 0  )
					return;

				string build_id = Util.GetBuildingFinishedBuildItem(tacticType.required_cost.items[0].kind, tacticType.required_cost.items[0].id);
				req = new UseTactic(combat.id, tacticID, build_id, _target);
			}
			else
				req = new UseTactic(combat.id, tacticID, _target);

			Owner.StartRequest();

			Util.RPC_Send(req,
				new RPCHandlers(new Delegate.MyOKHandler((object obj, RPCClient c) => {
					UseTactic _req = (UseTactic) obj;

					// EndRequest runs before the try block, so a failure inside still releases the
					// request lock.
					Owner.EndRequest();

					try
					{
						Helper.Net.update_force(_req.response.force);

						WarcloudBattlefield wbf;

						if (WarcloudApp.BF != null)
						{
							wbf = WarcloudApp.BF.CoreScript;

							if (wbf != null)
							{
								wbf.AddTacticUseInfo( tacticID );
								ObjectTag.BroadcastMessage(ObjectType.Dialog, "tactic", "RefreshAll");

								// Continuation always passes "player" as the force category,
								// whatever forceCategory the caller gave.
								StartCoroutine(WaitForContinueBattle(_handler, _target, "player", targetid));
							}
						}

						Dictionary<string, string> param = new Dictionary<string, string>();
						param["tacticid"] = tacticID;

						BaseExternalAPICaller.CallFlurryEvent("UseTactic", param, false);
					}
					catch (Exception e) { if (DebugHelper.enableLog) Debug.LogWarning(e); }
				}), new Delegate.MyErrorHandler((object obj, RPCClient c) => {
					Owner.EndRequest();
					// On an RPC error only the flags are cleared; the tactic dialog is not reshown
					// here.
					CancelTactic();
				}))
			);
		}

		/// <summary>
		/// Gathers a target position and handler for a targeted category, then hands them to
		/// UseTactic.
		/// </summary>
		IEnumerator CO_SelectTargetAndAttack(string category, bool skipSelection)
		{
            var wbf = WarcloudApp.BF.CoreScript;

			JsonPosition target = null;
			string targetid = null;

			if (!skipSelection)
			{
				wbf.HideTacticDialog();
				if (ContentsConfig.firstTutorialBattle == false)
				{
					UT.CombatViewHelper.ShowTacticCancelButton(true);
				}

				// Colliders of both areas are saved, because target selection alters them, and are
				// restored after the selection ends.
				bool[,] collider1 = wbf.BFArea1_.GetAllCollider();
				bool[,] collider2 = wbf.BFArea2_.GetAllCollider();

				bool isAreaAttack = Util.IsAreaDamagePattern(tacticType.damage_pattern);

				// The flag passed to StartSelectTacticTarget depends on whether the tactic heals
				// or repairs and whether its damage pattern covers an area.
				int targetFlag = 6;
				if (tacticType.category == "heal" || tacticType.category == "repair")
					targetFlag = isAreaAttack ? 8 : 0;
				else
					targetFlag = isAreaAttack ? 14 : 6;

				wbf.StartSelectTacticTarget(tacticType.id, targetFlag);

				Util.FitBattleCameraMinZoom();

				TooltipHelper.BottomHelp.Show("SelectTacticTarget", false);

				// Polled once per frame until the battlefield reports that selection has finished
				// or was cancelled.
				while (wbf.selectTacticTarget)
				{
					yield return null;
				}

				UT.CombatViewHelper.ShowTacticCancelButton(false);

				wbf.BFArea1_.SetAllCollider(collider1);
				wbf.BFArea2_.SetAllCollider(collider2);
				wbf.UpdateLattice_FillBlank(true);

				simple_help_panel.Hide();

				if (wbf.isCancelTactic)
				{
					CancelTactic();
					wbf.SetCancelProcessDone();
					wbf.ShowTacticDialog();
					yield break;
				}
			}
			else
			{
				wbf.HideTacticDialog();
			}

			TacticExecuteHandler tacticHandler = null;

			// Pointfire keeps a null handler, so it has no execution coroutine of its own.
			if (category == "pointfire") {
			}
			else if (category == "grenade")
			{
				tacticHandler = TacticExecuter.ThrowGrenade;
			}
			else if (category == "bombing")
			{
				tacticHandler = TacticExecuter.Bombing;
			}
			else if (category == "bombing-item")
			{
				tacticHandler = TacticExecuter.BombingItem;
			}
			else if (category == "heal")
			{
				tacticHandler = TacticExecuter.Heal;
			}
			else if (category == "repair")
			{
				tacticHandler = TacticExecuter.Repair;
			}
			else if (category == "airborne")
            {
                List<FieldUnit> positions = new List<FieldUnit>();
                // Airborne needs a free 1x1 cell in area 1 and at least one available airborne
                // unit; if either is missing it cancels and reopens the tactic dialog.
                bool canPlaceObject = wbf.BFArea1_.CanPlaceObject(1, 1, positions);
                if (canPlaceObject == false || positions.Count == 0)
                {
                    Util.AddGuidePanel(LangConf.GetText("tactic_airborne_no_area_to_place"));

					Owner.isTacticExecute = false;
					Owner.isSelectTactic = false;
					CancelTactic();
					wbf.SetCancelProcessDone();
					wbf.ShowTacticDialog(true);

					yield break;
                }

				List<JsonUnit> units = new List<JsonUnit>();
				if (UT.CombatHelper.HasAirborne(true, true, units) == false)
				{
                    Util.AddGuidePanel(LangConf.GetText("tactic_airborne_no_airborne_available"));

					Owner.isTacticExecute = false;
					Owner.isSelectTactic = false;
					CancelTactic();
					wbf.SetCancelProcessDone();
					wbf.ShowTacticDialog(true);

					yield break;
				}

                // Candidate cells are ordered by squared distance from (4,2), and the nearest
                // becomes the target. Example: (5,2) scores 1 and beats (3,4), which scores 1 + 4
                // = 5.
                positions.Sort(delegate (FieldUnit a, FieldUnit b)
                {
                    const int cx = 4;
                    const int cy = 2;
                    int da = (a.x - cx) * (a.x - cx) + (a.y - cy) * (a.y - cy);
                    int db = (b.x - cx) * (b.x - cx) + (b.y - cy) * (b.y - cy);
                    return da.CompareTo(db);
                });

                wbf.tacticTargetFU = positions[0];

				targetid = units[UnityEngine.Random.Range(0, units.Count)].id.ToString();
				tacticHandler = TacticExecuter.Airborne;
			}

			// target is still null here on every path, so this block always runs.
			if (target == null)
			{
				Vector2 pos = TacticHandler.GetAmmoTargetPosition(tacticType);

				// A negative coordinate makes the code pick a random enemy field unit and complete
				// the selection with it, before the target is read back from tacticTargetFU.
				if (pos.x < 0 || pos.y < 0)
				{
					var tmp = WarcloudApp.BF.CoreScript.GetRandomFieldUnit("enemy", (int)pos.x, (int)pos.y);
					WarcloudApp.BF.CoreScript.SelectTacticTargetDone(tmp);
				}

				FieldUnit targetFU = wbf.tacticTargetFU;

				if (targetFU != null)
				{
					target = WarcloudBattlefield.GetJsonPosition(targetFU);
				}
			}

			yield return StartCoroutine(UseTactic(tacticType.id, tacticHandler, target, "player", targetid));
		}

		/// <summary>
		/// Tactics with a positive cost, and every bombing-item tactic, go through RequestTactic.
		/// Free ones record the use, run the handler and continue the battle locally.
		/// </summary>
		IEnumerator UseTactic(string tacticID, TacticExecuteHandler _handler, JsonPosition _target, string forceCategory, string targetid)
		{
			// 필요한 자원이 있는지 확인
			int require_resource = 0;
			if (ContentsConfig.tactic_require_supply) {
				require_resource = Util_ServerValue.Combat.GetTacticSupplyCost(
					Mode.abs_me.force.level, tacticType);
			} else {
				require_resource = tacticType.energy;
			}

			bool isBombingItem = false;
			if (tacticType.category == "bombing-item") isBombingItem = true;

			if (require_resource > 0 || isBombingItem)
			{
				RequestTactic (tacticID, _handler, _target, forceCategory, targetid);
			}
			else
			{
				WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
				wbf.AddTacticUseInfo( tacticID );

				if (_handler != null) {
					yield return StartCoroutine (_handler (tacticID, _target, forceCategory, targetid));
				}

				ContinueBattle ();
			}
		}

		/// <summary>
		/// Clears both selection flags and hides the tactic dialog without advancing the battle.
		/// </summary>
		void UseTacticDone()
		{
			Owner.isSelectTactic = false;
			Owner.isTacticExecute = false;

			var wbf = WarcloudApp.BF.CoreScript;
			wbf.HideTacticDialog();
		}

		void CancelTactic()
		{
			Owner.isSelectTactic = false;
			Owner.isTacticExecute = false;
		}

		/// <summary>
		/// Ends the tactic and starts the next round: the player's round if the active fighter is a
		/// non-enemy unit, and otherwise the enemy round in the simulator's battle order.
		/// </summary>
		void ContinueBattle()
		{
			UseTacticDone();
			if (tacticType.category == "manual")
			{
				Util.FitBattleCameraMinZoom();
			}

			var wbf = WarcloudApp.BF.CoreScript;
			if (wbf.ActiveFighter != null && wbf.ActiveFighter.bunit != null && wbf.ActiveFighter.bunit.jcvalue_ != null && wbf.ActiveFighter.bunit.jcvalue_.IsEnemyUnit == false)
			{
				wbf.PrepareMyBattleRound();
			}
			else
			{
				var combat = CombatSimulator.Instance.combat;
				wbf.PrepareEnemyBattleRound(combat.battle_order);
			}
		}
	}
}
