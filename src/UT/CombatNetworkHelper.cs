/*
 * Starts, resumes, finishes and abandons combats by combining server RPCs with the local
 * CombatSimulator and the battlefield and UI helpers. NewCombat builds a StartCombat request whose
 * shape depends on the combat type. Corps and ladder combats are simulated locally first, and
 * their snapshot is sent with the request. ContinueCombat rejoins an existing combat, and
 * LocalCombat runs one with no server at all. SendCompleteCombat and SendRetreatCombat report the
 * outcome, and every path routes failures to ShowCompleteCombatErrorDialog. Progress is shared
 * through two static fields: waitResponseForCombat during start or rejoin, and
 * sRequestCompleteCombatStatus during completion or retreat.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UT;

namespace UT
{
	/// <summary>
	/// Holds only static members plus an empty constructor, so all state that persists between
	/// calls is in the two static fields below.
	/// </summary>
	public class CombatNetworkHelper
	{
		/// <summary>
		/// Lifecycle of the latest complete or retreat request. SendCompleteCombat and
		/// SendRetreatCombat set it to Requested when they send, and their handlers set RecvOK on
		/// success or RecvCancel on failure. None appears here only as the starting value.
		/// </summary>
		public enum RequestCompleteCombatStatus
		{
			None,
			Requested,
			RecvOK,
			RecvCancel,
		}
		
		/// <summary>
		/// Set to true while a start, rejoin or local combat is being set up, and cleared at the
		/// end of each success, failure or local path. In NewCombat it is set only when a request
		/// is actually sent.
		/// </summary>
		public static bool waitResponseForCombat = false;
		/// <summary>
		/// Static and shared by every complete and retreat call, so a second request overwrites the
		/// state of the first. isWaitingsCompleteCombat reads it.
		/// </summary>
		public static RequestCompleteCombatStatus sRequestCompleteCombatStatus = RequestCompleteCombatStatus.None;
		
		public CombatNetworkHelper()
		{
		}
		
		/// <summary>
		/// Flattens each unit into three consecutive strings: original, x, y. For example, two
		/// units produce six strings in unit order, and an empty array produces an empty result.
		/// </summary>
		public static string[] GetUnitEnemyDeployString(JsonCombatUnit[] units)
		{
			List<string> l = new List<string>();
			
			foreach (JsonCombatUnit u in units) {
				l.Add(u.original.ToString());
				l.Add(u.x.ToString());
				l.Add(u.y.ToString());
			}
			
			return l.ToArray();
		}
		/// <summary>
		/// Uses the same type, x, y triple layout as the unit strings. An obstacle is dropped when
		/// its type is found in Mode.meta.combatObstacleTypes and its exact position appears in the
		/// matching list: mines are checked against exceptMinePositions and other obstacles against
		/// exceptObstaclePositions. When both lists are null, every obstacle is emitted.
		/// </summary>
		public static string[] GetObstacleDeployString(JsonCombatObstacleInstance[] obstacles, List<JsonPosition> exceptObstaclePositions, List<JsonPosition> exceptMinePositions)
		{
			List<string> l = new List<string>();
			
			foreach (JsonCombatObstacleInstance oi in obstacles) {
				// The type lookup is skipped entirely when there is nothing to exclude.
				if (exceptObstaclePositions != null || exceptMinePositions != null) {
					JsonCombatObstacleType oiType;
					// An obstacle whose type is missing from meta skips all filtering and is
					// always emitted.
					if (Mode.meta.combatObstacleTypes.TryGetValue(oi.obstacle_type, out oiType)) {
						bool ignore = false;
						// A non-mine at a position that is listed only in the mine list is still
						// kept.
						if (!oiType.isMine && exceptObstaclePositions != null) {
							foreach (JsonPosition except in exceptObstaclePositions) {
								if (except.x == oi.x && except.y == oi.y) {
									ignore = true;
									break;
								}
							}
						}
						if (oiType.isMine && exceptMinePositions != null) {
							foreach (JsonPosition except in exceptMinePositions) {
								if (except.x == oi.x && except.y == oi.y) {
									ignore = true;
									break;
								}
							}
						}
						// This only skips output for this obstacle. The input array is never
						// changed.
						if (ignore) continue;
					}
				}
				
				l.Add(oi.obstacle_type);
				l.Add(oi.x.ToString());
				l.Add(oi.y.ToString());
			}
			
			return l.ToArray();
		}
		/// <summary>
		/// Appends player-placed obstacles, given as flat type, x, y triples, to the obstacles
		/// array of _issue.JCombatType. The change is made in place, so anything that later reads
		/// that combat type, such as LocalStart in the ladder branch, sees the added entries. A
		/// null or empty list leaves the type untouched.
		/// </summary>
		private static void ApplyDeployObstacles(CombatIssue _issue, List<string> _strObstacles)
		{
			if (_strObstacles == null || _strObstacles.Count == 0) {
				return;
			}
			JsonCombatType jct = _issue.JCombatType;
			string[] arrObstacles = _strObstacles.ToArray();
			// Copies the existing obstacles, or starts empty when the type has none, so the new
			// ones are added after the current entries.
			List<JsonCombatObstacleInstance> newObstacles = (jct.obstacles == null ? new List<JsonCombatObstacleInstance> () : new List<JsonCombatObstacleInstance> (jct.obstacles));
			
			// Steps three entries at a time. int.Parse throws on a non-integer coordinate, and in
			// NewCombat that exception is caught by the ladder branch's handler.
			for (int ii = 0; ii < _strObstacles.Count; ii += 3) {
				string oType = arrObstacles [ii];
				int x = int.Parse (arrObstacles [ii + 1]);
				int y = int.Parse (arrObstacles [ii + 2]);
				
				// Triples whose x is 5 or more are not added. For example, ("t","5","2") is
				// skipped and ("t","4","2") is appended. The loop then moves on to the next
				// triple.
				if (x >= 5) {
					continue;
				}
				JsonCombatObstacleInstance newobst = new JsonCombatObstacleInstance ();
				newobst.obstacle_type = oType;
				newobst.x = x;
				newobst.y = y;
				newObstacles.Add (newobst);
			}
			// Replaces the array on the shared JsonCombatType object rather than on a copy.
			jct.obstacles = newObstacles.ToArray ();
		}
		
		
		/// <summary>
		/// Plain start: no deployed obstacles and not in simulation mode.
		/// </summary>
		public static void NewCombat(CombatIssue _issue, List<string> _strUnits)
		{
			NewCombat(_issue, _strUnits, null, false);
		}
		
		/// <summary>
		/// Chooses one request shape from the type flags, checked in this order: invasion, total
		/// war, corps, ladder, secret weapon, otherwise campaign. The first matching flag wins. The
		/// corps branch can finish the start locally and return without any RPC. In every other
		/// case, a built StartCombat is sent, and the success handler builds the local combat
		/// either from the server's combat or from the earlier local simulation.
		/// </summary>
		public static void NewCombat(CombatIssue _issue, List<string> _strUnits, List<string> _strObstacles, bool simulationMode = false)
		{
			JsonCombatType combatType = _issue.JCombatType;
			string combatTypeID = combatType.id;
			
			if(DebugHelper.enableLog) Debug.Log ("NewCombat : " + combatTypeID);
			WarcloudBattlefield wcbf_ = WarcloudApp.BF.CoreScript;
			StartCombat newCombat = null;
			// The later lambdas capture this variable, so any override made in the secret weapon
			// or default branch is the value passed to LocalStart in the success handler.
			string difficulty = _issue.JCombatType.difficulty;
			
			// Obstacle positions removed and mines detected on the current battlefield. They are
			// passed to the invasion deploy strings and to every LocalStart call below.
			List<JsonPosition> removeObstaclePositions = wcbf_.GetRemovedObstaclePositions();
			List<JsonPosition> removeMinePositions = wcbf_.GetDetectMinePositions();
			
			// Stays 0 unless the total war branch copies the count from the current combat.
			int nonDeployCount = 0;
			// Holds the locally simulated status for corps and ladder combats. The success handler
			// installs it when the server returns no combat.
			JsonCombatStatus ladderCombatStatus = null;
			
			if (combatType.isInvasion) {
				// NOTE: 방어자 시선에서는 역침공으로 표시 되어도 실제로는 침공임.
				if (Mode.IsRevenge) {
					StatisticsHelper.FireEvent_Raid_Retaliate ();
				}
				// Switches to the player's own basecamp before sending. The failure handler
				// switches back with SetInvasionBasecamp.
				Mode.SetMyBasecamp ();
				
				bool isFriend = ContentsConfig.onFriendPVP;
				
				// Invasion is the only branch that sends enemy units and filtered obstacle strings
				// together with the player's units.
				string[] deployFriends = _strUnits.ToArray ();
				string[] deployEnemies = CombatNetworkHelper.GetUnitEnemyDeployString (_issue.JDefenseEnemyUnits);
				string[] deployObstacles = CombatNetworkHelper.GetObstacleDeployString (combatType.obstacles, removeObstaclePositions, removeMinePositions);
				newCombat = new StartCombat (combatTypeID, isFriend, deployFriends, deployEnemies, deployObstacles);
				Dictionary<string, string> parameters2 = new Dictionary<string, string>();
				parameters2["IsFriend"] = isFriend.ToString();
				BaseExternalAPICaller.CallFlurryEvent("Invasion", parameters2);
			}
			else if (combatType.isTotalWar) {
				// TOTAL-WAR
				newCombat = new StartCombat(combatType.id, _strUnits.ToArray(), difficulty);
				
				// Carries the non-deploy count of the current combat into the later LocalStart
				// call.
				if(Mode.CurrentCombat != null && Mode.CurrentCombat.jvalue_ != null)
					nonDeployCount = Mode.CurrentCombat.jvalue_.Stat.nondeployCount;
				
				Dictionary<string, string> parameters2 = new Dictionary<string, string>();
				parameters2["CombatID"] = combatType.id;
				BaseExternalAPICaller.CallFlurryEvent("TotalWar", parameters2);
			}
			else if (combatType.isCorpsCombat) {
				// Defaults to the simulator's version, but a corps combat that records its own
				// combatVersion uses that version instead.
				string currentVersion = CombatSimulator.CURRENT_VERSION;
				try {
					if(_issue.corpsCombat != null && !string.IsNullOrEmpty(_issue.corpsCombat.combatVersion)) {
						currentVersion = _issue.corpsCombat.combatVersion;
					}
					// A version newer than SUPPORT_VERSION shows a message and returns before any
					// simulation or request. waitResponseForCombat is not touched on this path.
					if(CombatSimulator.VersionToInt(currentVersion) > CombatSimulator.VersionToInt(CombatSimulator.SUPPORT_VERSION)) {
						Helper.View.Modal.ShowSimpleConfirm("text_cannot_play_ladder_version_is_not_supported",null);
						return;
					}
					// A request is built only outside simulation and replay modes. Otherwise
					// newCombat stays null, which sends the code into the local-only start further
					// down.
					if (simulationMode == false && ContentsConfig.combatReplayMode == false) {
						JsonCombatStatus[] results = ReplayHelper.GetCorpsCombatResult (_issue);
						// The last entry of the corps results is the base for the snapshot sent to
						// the server.
						JsonCombatStatus jvalue = results[results.Length -1];
						// The token is the combat type id with its first character removed. The
						// same rule is used in the ladder branch.
						jvalue.token = combatTypeID.Substring(1);
						
						CorpsCombatForce cf = _issue.corpsCombat.abs_me_force_combat_result;
						
						jvalue.forces[0].units = cf.units;
						
						jvalue.stat = CorpsHelper.SumStats(_issue.corpsCombat);
						jvalue.max_turn = Util_ServerValue.Corps.GetMaxTurn(jvalue.version);
						bool attacker_have_tactic = false;
						bool defender_have_tactic = false;
						// A side counts as having a tactic if any result entry has a non-negative
						// order and a non-empty id. That side then gets its original corps tactic,
						// and the other side gets an empty id and -1.
						for(int k=0;k<results.Length;k++) {
							if(results[k].attacker_tactic_order >= 0 && !string.IsNullOrEmpty(results[k].attacker_tactic_id))
								attacker_have_tactic = true;
							if(results[k].defender_tactic_order >= 0 && !string.IsNullOrEmpty(results[k].defender_tactic_id))
								defender_have_tactic = true;
						}
						if(attacker_have_tactic) {
							jvalue.attacker_tactic_id = _issue.corpsCombat.myOriginalCorps.tactic_id;
							jvalue.attacker_tactic_order = _issue.corpsCombat.myOriginalCorps.tactic_order;
						}else {
							jvalue.attacker_tactic_id = string.Empty;
							jvalue.attacker_tactic_order = -1;
						}
						if(defender_have_tactic) {
							jvalue.defender_tactic_id = _issue.corpsCombat.enemyOriginalCorps.tactic_id;
							jvalue.defender_tactic_order = _issue.corpsCombat.enemyOriginalCorps.tactic_order;
						}else {
							jvalue.defender_tactic_id = string.Empty;
							jvalue.defender_tactic_order = -1;
						}
						
						// The snapshot is read only after all fields above are set. Later changes
						// to jvalue are not included in the request.
						string snapshot = jvalue.Snapshot;
						
						string[] units = CorpsHelper.GetUnitsArray(cf);
						string[] obstacles = CorpsHelper.GetObstaclesArray(cf);
						newCombat = new StartCombat(units, obstacles, snapshot, CorpsHelper.GetDefenseForceIDs(_issue.corpsCombat, true));
						
						// The corps data is reset and rebuilt only after the snapshot and request
						// exist, so these steps do not change what is sent.
						_issue.corpsCombat.Reset();
						_issue.corpsCombat.OrganizeMyCombatUnits();
						_issue.corpsCombat.OrganizeEnemyCombatUnits();
						_issue.corpsCombat.OrganizeTactics();
						CorpsHelper.BuildObstacles(_issue.corpsCombat, _issue.JCombatType);
						BaseExternalAPICaller.CallFlurryEvent("CorpsCombat", null);
					}else {
						newCombat = null;
					}
					System.GC.Collect();
					
					// Enemies are built and a local simulation runs with file saving off. This
					// happens on both the request path and the local-only path.
					CorpsHelper.BuildEnemies(_issue.corpsCombat, _issue.JCombatType);
					CombatSimulator.Instance.enable_file_save = false;
					JsonAide[] aides = _issue.corpsCombat.enemyForce.aides;
					ladderCombatStatus = CombatSimulator.Instance.LocalStart(_issue.JCombatType, _strUnits, removeObstaclePositions, removeMinePositions, difficulty, _issue, nonDeployCount, aides, null, currentVersion);
					
					// Local-only start. The previous current combat's ladder_reward is read before
					// FixCombat and assigned back afterwards, so the reward value carries over
					// into the new current combat.
					if(simulationMode || newCombat == null) {
						wcbf_.OnStartCombat();
						JsonRewardType reward = null;
						if(Mode.CurrentCombat != null)
							reward = Mode.CurrentCombat.ladder_reward;
						Mode.FixCombat(_issue, Mode.STATE.COMBAT_NEW, ladderCombatStatus);
						Mode.CurrentCombat.Update(ladderCombatStatus);
						wcbf_.LoadCombatField_New(ladderCombatStatus);
						Mode.CurrentCombat.ladder_reward = reward;
						// These UI steps run later, inside the fade and turn-start callbacks,
						// outside the surrounding try, so they need their own catch.
						WDirection.FadeIn_Scene(0.5f, () => {
							WDirection.TurnStart_Scene(0, true, () => {
								try {
									CombatViewHelper.RefreshTurn(ladderCombatStatus.turn);
									wcbf_.RefreshBattleTurnOrders(ladderCombatStatus.battle_order, true);
									CombatViewHelper.RefreshOrders(ladderCombatStatus.battle_order, false);
									NGUITools.SetActive(WarcloudApp.BF.UI.MenuProgress, true);
									WarcloudApp.BF.UI.MenuProgress.SendMessage("ForceInit", SendMessageOptions.DontRequireReceiver);
									wcbf_.PrepareStartBattle(true);
								}catch(System.Exception e) {
									if(DebugHelper.enableLog) Debug.LogError(e);
									ShowCompleteCombatErrorDialog(false, combatTypeID, "a");
								}
							});
						});
						return;
					}
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogError(e);
					BaseExternalAPICaller.CallFlurryError("CorpsCombatStart", e.ToString(), "EXCEPTION");
					ShowCompleteCombatErrorDialog(false, combatTypeID, "b");
					return;
				}
			}
			else if (combatType.isLadder) {
				try{
					// Ladder compares only the simulator's own CURRENT_VERSION against
					// SUPPORT_VERSION.
					if(CombatSimulator.VersionToInt(CombatSimulator.CURRENT_VERSION) > CombatSimulator.VersionToInt(CombatSimulator.SUPPORT_VERSION)) {
						Helper.View.Modal.ShowSimpleConfirm("text_cannot_play_ladder_version_is_not_supported", null);
						return;
					}
					// The deployed obstacles must be added to the combat type before LocalStart so
					// the simulation includes them.
					ApplyDeployObstacles (_issue, _strObstacles);
					JsonAide[] aides = _issue.JLadderEnemy.aides;
					
					CombatSimulator.Instance.enable_file_save = false;
					ladderCombatStatus = CombatSimulator.Instance.LocalStart(_issue.JCombatType, _strUnits, removeObstaclePositions, removeMinePositions, difficulty, _issue, nonDeployCount, aides);
					
					// FixCombat, Update and GetCombatResult receive tmpStatus. ladderCombatStatus
					// is not passed to them and is what the success handler installs later.
					JsonCombatStatus tmpStatus = ReplayHelper.CloneCombatStatus(ladderCombatStatus);
					
					Mode.FixCombat(_issue, Mode.STATE.COMBAT_NEW, tmpStatus);
					Mode.CurrentCombat.Update(tmpStatus);
					
					JsonCombatStatus jvalue = ReplayHelper.GetCombatResult(tmpStatus, null, CombatSimulator.CURRENT_VERSION, 1);
					
					if(DebugHelper.enableLog) Debug.LogWarning ("(!) Ladder CombatResult = " + jvalue.status);
					
					jvalue.token = combatTypeID.Substring(1);
					jvalue.max_turn = Util_ServerValue.Ladder.GetMaxTurn(jvalue.version);
					
					string resultSnapshot = jvalue.Snapshot;
					
					// The obstacle argument is null when no obstacles were deployed.
					newCombat = new StartCombat (_strUnits.ToArray (), (_strObstacles != null ? _strObstacles.ToArray() : null), resultSnapshot);
					BaseExternalAPICaller.CallFlurryEvent("LadderCombat", null);
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogError(e);
					ShowCompleteCombatErrorDialog(false, combatTypeID, "c");
					return;
				}
			}
			else if (_issue.JCombatType.isSecretWeapon)
			{
				// "expert" moves the difficulty one step through GameConfig.NextDifficulty.
				if( _issue.adjustDifficulty == "expert" )
				{
					difficulty = GameConfig.NextDifficulty( _issue.JCombatType.difficulty );
					if(DebugHelper.enableLog) Debug.LogWarning ("Select Difficulty = " + difficulty);
				}				
				newCombat = new StartCombat(combatTypeID, _strUnits.ToArray(), difficulty, _strObstacles.ToArray());
				
			}
			else {
				if( _issue.adjustDifficulty == "expert" )
				{
					difficulty = GameConfig.NextDifficulty( _issue.JCombatType.difficulty );
					if(DebugHelper.enableLog) Debug.LogWarning ("Select Difficulty = " + difficulty);
				}				
				
				Dictionary<string, string> parameters2 = new Dictionary<string, string>();
				parameters2["CombatID"] = combatTypeID;
				BaseExternalAPICaller.CallFlurryEvent("Compaign", parameters2);
				JsonCombatType jsonCombatType;
				// Difficulty resolution when the type is found in meta. A boss picks
				// difficulty_elite when adjustDifficulty equals it, otherwise the normal
				// difficulty. A campaign then overrides that choice based on the map's isEasy
				// flag. If the result is still empty, it falls back to difficulty. For example, a
				// boss campaign with isEasy true ends with the normal difficulty.
				if(Mode.meta.combatTypes.TryGetValue(combatTypeID, out jsonCombatType)) {
					if(jsonCombatType.isBoss) {
						if(_issue.adjustDifficulty == jsonCombatType.difficulty_elite) {
							difficulty = jsonCombatType.difficulty_elite;
						}else {
							difficulty = jsonCombatType.difficulty;
						}
					}
					if(jsonCombatType.isCampaign) {
						if(_dialog_operation_map_Anchor.isEasy) {
							difficulty = jsonCombatType.difficulty;
						}else {
							difficulty = jsonCombatType.difficulty_elite;
						}
					}
					if(string.IsNullOrEmpty(difficulty)) {
						difficulty = jsonCombatType.difficulty;
					}
				}
				newCombat = new StartCombat(combatTypeID, _strUnits.ToArray (), difficulty);
			}
			
			// Every corps path that did not build a request has already returned, so reaching here
			// with null sends nothing.
			if (newCombat != null) {
				Util.ShowLoadingWait(true);
				Util.ShowLoadingWait(true, LangConf.GetText("txt_loading_start_combat"));
				waitResponseForCombat = true;
				
				// The success handler refreshes the force and units, builds the local combat,
				// loads the field and starts the turn. waitResponseForCombat and the loading wait
				// are cleared at its end even when an error was caught.
				Util.RPC_Send(newCombat, new RPCHandlers(delegate(object req, RPCClient client) {
					StartCombat cReq	= (StartCombat)req;
					Util.PushActionHistory("StartCombatSuccess");
					try {
						VerifyHelper.SaveUnits (cReq.response.units);
						
						Helper.View.Combat.HideUnitInfo(true);
						
						wcbf_.OnStartCombat();
						
						Helper.Net.update_force(cReq.response.force);
						foreach(JsonUnit u in cReq.response.units) {
							Helper.Net.update_unit(u);
						}
						
						JsonCombatStatus localCombat = null;
						int turn = 0;
						// There are three sources for the local combat. A server combat causes
						// LocalStart to run again with file saving on. Corps and ladder combats
						// reuse ladderCombatStatus. Anything else throws, and the catch below
						// shows the error dialog tagged "e".
						if (cReq.response.combat != null) {
							CombatSimulator.Instance.enable_file_save = true;
							JsonAide[] aides = cReq.response.combat.aides;
							localCombat =  CombatSimulator.Instance.LocalStart (combatType, _strUnits, removeObstaclePositions, removeMinePositions, difficulty, _issue, nonDeployCount, aides, cReq.response.combat);
							turn = cReq.response.combat.turn;
						}else if(combatType.isCorpsCombat) {
							CombatSimulator.Instance.enable_file_save = false;
							localCombat = ladderCombatStatus;
							CombatSimulator.Instance.combat = localCombat;
						}else if(combatType.isLadder) {
							CombatSimulator.Instance.enable_file_save = false;
							localCombat = ladderCombatStatus;
							CombatSimulator.Instance.combat = localCombat;
						} else {
							throw new System.Exception("combat is null");
						}
						
						Mode.FixCombat(_issue, Mode.STATE.COMBAT_NEW, localCombat);
						Mode.CurrentCombat.Update (localCombat);
						
						wcbf_.LoadCombatField_New (localCombat);
						CombatViewHelper.DestroyDeployMenu ();
						
						_main_top_Anchor mtop = Util.GetTopMenu();
						if(mtop != null) {
							mtop.ResetDropRewardValues();
						}
						// Only ladder and corps combats take their reward from the start response.
						if(combatType.isLadder || combatType.isCorpsCombat) {
							Mode.CurrentCombat.ladder_reward = cReq.response.reward;
						}
						if(combatType.isTotalWar) {
							if(WarcloudApp.BF.UI.CombatName != null) {
								_B_CombatName_PC_Anchor cn = WarcloudApp.BF.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor>();
								if(cn != null) {
								}
							}
							Debug.Log("nondeploy count : " + localCombat.Stat.nondeployCount);
						}
						WDirection.FadeIn_Scene(0.5f, () => {
							// turn is the server combat's turn, or 0 when the local status was
							// reused.
							WDirection.TurnStart_Scene(turn, true, () => {
								try {
									CombatViewHelper.RefreshTurn(localCombat.turn);
									wcbf_.RefreshBattleTurnOrders(localCombat.battle_order, true);
									CombatViewHelper.RefreshOrders(localCombat.battle_order, false);
									NGUITools.SetActive(WarcloudApp.BF.UI.MenuProgress, true);
									wcbf_.PrepareStartBattle(true);
								}catch(System.Exception e) {
									if(DebugHelper.enableLog) Debug.LogError(e);
									ShowCompleteCombatErrorDialog(false, combatTypeID, "d");
								}
							});
						});
					}catch(System.Exception e) {
						if(DebugHelper.enableLog) Debug.LogError(e);
						WDirection.FadeIn_Scene(0f, null);
						ShowCompleteCombatErrorDialog(false, combatTypeID, "e");
					}
					waitResponseForCombat = false;
					Util.ShowLoadingWait(false);
				}, delegate(object req, RPCClient client) {
					Util.PushActionHistory("StartCombatFail");
					if(combatType.isInvasion) {
						Mode.SetInvasionBasecamp(Mode.IsRevenge);
					}
					waitResponseForCombat = false;
					
					Util.ShowLoadingWait(false);
					UIControlCenter.DarkScreen_Detach ();
					WDirection.FadeIn_Scene(1f, null);
					StartCombat cReq = req as StartCombat;
					if(cReq != null && cReq.error != null) {
						if(cReq.error.type == "GameError") {
							if(cReq.error.message == "corps match expired") {
								Util.ShowMessageBox(LangConf.GetText("corps_find_enemy_error_match_expred"));
							}else if(cReq.error.message == "not my corps") {
								Util.ShowMessageBox(LangConf.GetText("corps_find_enemy_error_not_my_corps"));
							}else if(cReq.error.message.Contains("secretweapon unavailable")) {
								Util.ShowMessageBox(LangConf.GetText("SECRETWEAPON_UNAVAILABLE"));
							}else if(cReq.error.message.Contains("secretweapon already destroyed")) {
								Util.ShowMessageBox(LangConf.GetText("SECRETWEAPON_ALREADY_DESTROYED"));
							}
						}
					}
				}));
			}
		}
		
		
		/// <summary>
		/// Replay mode resumes from a stored status in a coroutine. Normal mode asks the server
		/// with JoinCombat.
		/// </summary>
		public static void ContinueCombat(CombatIssue _issue)
		{
			//REPLAY
			if(ContentsConfig.combatReplayMode) {
				Util.StartCoroutine(ContinueCombat_Replay(_issue));
			}else {
				ContinueCombat_Normal(_issue);
			}
		}
		/// <summary>
		/// yield return null defers the rest of the work to the next frame, after the loading wait
		/// has been turned on.
		/// </summary>
		public static IEnumerator ContinueCombat_Replay (CombatIssue _issue)
		{
			Util.ShowLoadingWait (true);
			string combatID = _issue.JCombat.id;
			Util.PushActionHistory("ContinueCombat");
			yield return null;
			try {
				if(DebugHelper.enableLog) Debug.Log ("ContinueCombat : " + combatID);
				WarcloudBattlefield wcbf_ = WarcloudApp.BF.CoreScript;
				
				wcbf_.LoadBackground (_issue.JCombatType.terrain);
				if(DebugHelper.enableLog) Debug.Log (">>> Status : " + _issue.JCombat.status);
				
				waitResponseForCombat = true;
				bool errorOccured = false;
				
				// The status comes from ContentsValue.combatReplayStatus rather than the server.
				// When it is null, errorOccured only prevents loading the field.
				JsonCombatStatus combat_status = ContentsValue.combatReplayStatus;
				if(combat_status == null) {
					errorOccured = true;
				}else {
					try {
						Helper.Net.FixEnemyUnits(combat_status);
						// Joins with no logs, then continues with the simulator's combat instead
						// of the stored status.
						CombatSimulator.Instance.OnJoin(combat_status, null, _issue);
						combat_status = CombatSimulator.Instance.combat;
					}catch(Exception e) {
						if(DebugHelper.enableLog) Debug.LogError(e);
						errorOccured = true;
						ShowCompleteCombatErrorDialog(false, combat_status.id, "f");
					}
				}
				
				// FixCombat and CurrentCombat are set even when errorOccured is true. Only the
				// field load and the turn start are skipped.
				try {
					Mode.FixCombat (_issue, Mode.STATE.COMBAT_MINE, combat_status);
					Warcloud.Instance.CurrentCombat = new WCombatStatus (combat_status, _issue.JCombatType);
					Warcloud.Instance.CurrentCombat.Update (combat_status);
					
					if (errorOccured == false) {
						wcbf_.LoadCombatField_Continue (combat_status);
						
						CombatViewHelper.DestroyDeployMenu ();
						
						WDirection.FadeIn_Scene (0.5f, () => {
							WDirection.TurnStart_Scene(combat_status.turn, true, () => {
								try {
									wcbf_.RefreshBattleTurnOrders(combat_status.battle_order, true);
									CombatViewHelper.RefreshOrders(combat_status.battle_order, false);
									wcbf_.RefreshBattleUnitStatus(combat_status.forces);
									NGUITools.SetActive(WarcloudApp.BF.UI.MenuProgress, true);
									wcbf_.PrepareStartBattle(false);
								}catch(System.Exception e) {
									if(DebugHelper.enableLog) Debug.LogError(e);
									ShowCompleteCombatErrorDialog(false, combatID, "g");
								}
							});
						});
					} 
				} catch (Exception ee) {
					if(DebugHelper.enableLog) Debug.LogError(ee);
					WDirection.FadeIn_Scene(0f, null);
					ShowCompleteCombatErrorDialog(false, combatID, "h");
				}
				UIControlCenter.DarkScreen_Detach ();
				Util.ShowLoadingWait (false);
				waitResponseForCombat = false;
			}catch(System.Exception e) {
				if(DebugHelper.enableLog) Debug.LogError(e);
				ShowCompleteCombatErrorDialog(false, combatID, "i");
			}
			
		}
		/// <summary>
		/// Sends JoinCombat, then in the success handler saves the combat for verification and
		/// fixes enemy units. A secret weapon combat also requires a local save file. The handler
		/// then joins the simulator with the server logs, and finally either resumes play or opens
		/// the result dialog.
		/// </summary>
		public static void ContinueCombat_Normal (CombatIssue _issue)
		{
			Util.ShowLoadingWait (true);
			string combatID = _issue.JCombat.id;
			Util.PushActionHistory("ContinueCombat");
			JoinCombat joinCmd;
			try {
				if(DebugHelper.enableLog) Debug.Log ("ContinueCombat : " + combatID);
				
				WarcloudBattlefield wcbf_ = WarcloudApp.BF.CoreScript;
				
				wcbf_.LoadBackground (_issue.JCombatType.terrain);
				if(DebugHelper.enableLog) Debug.Log (">>> Status : " + _issue.JCombat.status);
				
				waitResponseForCombat = true;
				
				joinCmd = new JoinCombat (combatID);
				Util.RPC_Send(joinCmd, new RPCHandlers(delegate(object req, RPCClient client) {
					JoinCombat cReq	= (JoinCombat)req;
					VerifyHelper.SaveCombat(cReq.response.combat);
					bool errorOccured = false;
					JsonCombatStatus combat_status = cReq.response.combat;
					try {
						Helper.Net.FixEnemyUnits(combat_status);
						// The simulator's combat is cleared first, so the non-null check after
						// Load shows whether Load actually produced a combat.
						CombatSimulator.Instance.combat = null;
						bool isSecretWeapon = (cReq.response.combat.isSecretWeapon);
						if(isSecretWeapon) {
							bool saveFileLoaded = false;
							string saveFile = CombatSimulator.GetSaveFile(combatID);
							if(File.Exists(saveFile)) {
								CombatSimulator.Instance.combatID = combat_status.id;
								CombatSimulator.Instance.Load(combat_status.token);
								if(CombatSimulator.Instance.combat != null) {
									saveFileLoaded = true;
								}
							}
							// Without a save file, the handler shows a dialog whose confirm resets
							// the combat on the server, cleans up and leaves the handler early.
							if(saveFileLoaded == false) {
								ShowSecretWeaponUnavailable(false, combatID);
								UIControlCenter.DarkScreen_Detach ();
								Util.ShowLoadingWait (false);
								waitResponseForCombat = false;
								return;
							}
						}
						
						CombatSimulator.Instance.OnJoin(cReq.response.combat, cReq.response.logs, _issue);
						combat_status = CombatSimulator.Instance.combat;
						// Server-side fields are merged into the simulator's combat, which becomes
						// the status used from here on.
						combat_status.UpdateServerCombat(cReq.response.combat);
					}catch(Exception e) {
						if(DebugHelper.enableLog) Debug.LogError(e);
						errorOccured = true;
						ShowCompleteCombatErrorDialog(false, combat_status.id, "j");
					}
					
					try {
						Mode.FixCombat (_issue, Mode.STATE.COMBAT_MINE, combat_status);
						Warcloud.Instance.CurrentCombat = new WCombatStatus (combat_status, _issue.JCombatType);
						Warcloud.Instance.CurrentCombat.Update (combat_status);
						
						if(combatID.StartsWith("!")) {
							Debug.Log("nondeploy count : " + combat_status.Stat.nondeployCount);
							if(WarcloudApp.BF.UI.CombatName != null) {
								_B_CombatName_PC_Anchor cn = WarcloudApp.BF.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor>();
								if(cn != null) {
								}
							}
						}
						if(errorOccured == false) {
							bool success = true;
							bool loadResources = true;
							// For status "win": a total war with total war disabled becomes
							// "retreat" with a message; a clear_group total war shows the result;
							// any other total war prepares the next wave and resumes without
							// reloading resources; every other type shows the result. "lose" and
							// "retreated" show the result. Any other status resumes normally.
							if (combat_status.status == "win") {
								if(DebugHelper.enableLog) Debug.Log ("Combat Already Completed");
								if (_issue.JCombatType.isTotalWar) {
									if (Util_ServerValue.IsEnabledTotalWar() == false) {
										combat_status.status = "retreat";
										success = false;
										Helper.View.Modal.ShowSimpleConfirm ("TotalWarDisabled", null);
									}else if(_issue.JCombatType.clear_group) {
										success = false;
									}else {
										//all wave clear
										wcbf_.PrepareForNextWave();
										loadResources = false;
									}
								} else {
									success = false;
								}
							} else if (combat_status.status == "lose" || combat_status.status == "retreated") {
								if(DebugHelper.enableLog) Debug.Log ("Combat Already Completed");
								success = false;
							} 
							
							if (success) {
								wcbf_.LoadCombatField_Continue (combat_status);
								
								CombatViewHelper.DestroyDeployMenu ();
								
								// When loadResources is false, the field is loaded and the deploy
								// menu removed, but no fade or turn start is queued here.
								if(loadResources) {
									// Keeps only battle_order entries that have a unit on the
									// field. For example, ["a","b","c"] with no field unit for "b"
									// becomes ["a","c"].
									List<string> li = new List<string>();
									foreach(string s in combat_status.battle_order) {
										if(wcbf_.HasFieldUnit(s)) {
											li.Add(s);
										}
									}
									combat_status.battle_order = li.ToArray();
									WDirection.FadeIn_Scene (0.5f, () => {
										WDirection.TurnStart_Scene(combat_status.turn, true, () => {
											try {
												wcbf_.RefreshBattleTurnOrders(combat_status.battle_order, true);
												CombatViewHelper.RefreshOrders(combat_status.battle_order, false);
												wcbf_.RefreshBattleUnitStatus(combat_status.forces);
												NGUITools.SetActive(WarcloudApp.BF.UI.MenuProgress, true);
												wcbf_.PrepareStartBattle(false);
											}catch(System.Exception e) {
												if(DebugHelper.enableLog) Debug.LogError(e);
												ShowCompleteCombatErrorDialog(false, combatID, "k");
											}
										});
									});
								} 
							}	
							else {
								CombatViewHelper.OpenCombatResultDialog (combat_status);
							}
						}	
					} catch (Exception ee) {
						if(DebugHelper.enableLog) Debug.LogError (ee);
						
						WDirection.FadeIn_Scene(0f, null);
						ShowCompleteCombatErrorDialog(false, combatID, "l");
					}
					
					UIControlCenter.DarkScreen_Detach ();
					Util.ShowLoadingWait (false);
					waitResponseForCombat = false;
					
				}, delegate(object req, RPCClient client) {
					ShowCompleteCombatErrorDialog(false, combatID, "m");
					UIControlCenter.DarkScreen_Detach ();
					Util.ShowLoadingWait (false);
					waitResponseForCombat = false;
				}));
			}catch(System.Exception e) {
				if(DebugHelper.enableLog) Debug.LogError(e);
				ShowCompleteCombatErrorDialog(false, combatID, "n");
			}
		}
		
		/// <summary>
		/// Runs a combat entirely on the client. LocalStart is called with file saving on, no
		/// removed positions, an empty difficulty, a null issue, a zero non-deploy count and no
		/// aides. The cleanup after the try runs whether or not an error was caught.
		/// </summary>
		public static void LocalCombat (CombatIssue _issue, List<string> _strUnits)
		{
			Util.PushActionHistory("LocalCombat");
			waitResponseForCombat = true;
			Util.ShowLoadingWait (true);
			string combatID = _issue.JCombatType.id;
			try {
				if(DebugHelper.enableLog) Debug.Log ("LocalCombat : " + combatID);
				WarcloudBattlefield wcbf_ = WarcloudApp.BF.CoreScript;
				
				wcbf_.LoadBackground (_issue.JCombatType.terrain);
				
				CombatSimulator.Instance.enable_file_save = true;
				JsonCombatStatus combat_status = CombatSimulator.Instance.LocalStart (_issue.JCombatType, _strUnits, null, null, string.Empty, null, 0, null);
				
				Mode.FixCombat (_issue, Mode.STATE.COMBAT_NEW, combat_status);
				Mode.CurrentCombat.Update (combat_status);
				
				wcbf_.LoadCombatField_Continue (combat_status);
				
				CombatViewHelper.DestroyDeployMenu ();
				
				WDirection.FadeIn_Scene (0.5f, () => {
					WDirection.TurnStart_Scene(combat_status.turn, true, () => {
						try {
							wcbf_.RefreshBattleTurnOrders(combat_status.battle_order, true);
							CombatViewHelper.RefreshOrders(combat_status.battle_order, false);
							wcbf_.RefreshBattleUnitStatus(combat_status.forces);
							NGUITools.SetActive(WarcloudApp.BF.UI.MenuProgress, true);
							wcbf_.PrepareStartBattle(true);
						}catch(System.Exception e) {
							if(DebugHelper.enableLog) Debug.LogError(e);
							ShowCompleteCombatErrorDialog(false, Mode.CurrentCombat.Type.id, "o");
						}
					});
				});
			}catch(Exception e) {
				if(DebugHelper.enableLog) Debug.LogError(e);
				WDirection.FadeIn_Scene(0f, null);
				ShowCompleteCombatErrorDialog(false, combatID, "p");
			}
			UIControlCenter.DarkScreen_Detach ();
			Util.ShowLoadingWait (false);
			waitResponseForCombat = false;
		}
		
		public static void SendReviveCash (string _combatId, JsonCombatUnit _jcu, UI._BattleUnitReviveCash _owner)
		{
		}
		
		public static void SendReviveItem (string _combatId, JsonCombatUnit _jcu, UI._BattleUnitReviveItem _owner)
		{
		}
		
		public static void SendReviveTotal (string _combatId, UI._BattleUnitReviveTotal _owner)
		{
		}
		
		public static void SendHealCash (JsonCombatUnit _jcu, UI._BattleUnitReviveCash _owner)
		{
		}
		
		public static void SendHealItem (JsonCombatUnit _jcu, UI._BattleUnitReviveItem _owner)
		{
		}
		
		
		
		/// <summary>
		/// Applies only to defense combats whose id starts with "#", whose id is a key of
		/// abs_me.invasions, and whose invasion allows revenge. For example, "#123" stores "123"
		/// together with the invasion's local nickname.
		/// </summary>
		public static void RecordRevengeAfterPVPDefense(JsonCombatStatus _combat)
		{
			if(_combat.isDefense && _combat.id.StartsWith("#") && Mode.abs_me.invasions.ContainsKey(_combat.id)) {
				JsonInvasion jinv = Mode.abs_me.invasions[_combat.id];
				if (jinv.canRevenge) {
					ContentsValue.revengeEnemyID = _combat.id.Substring(1,_combat.id.Length-1);
					ContentsValue.revengeEnemyNickname = jinv.local_nickname;
				}
			}
		}
		/// <summary>
		/// True only between sending a complete or retreat request and receiving its response.
		/// </summary>
		public static bool isWaitingsCompleteCombat
		{
			get {
				return sRequestCompleteCombatStatus == RequestCompleteCombatStatus.Requested;
			}
		}
		/// <summary>
		/// Validates the combat, builds the request, marks it Requested and sends it. The neighbor
		/// form also carries isSteal. On success, each follow-up step runs in its own try so that
		/// one failure does not stop the rest: analytics, first-clear bookkeeping, stats, simulator
		/// completion, unit updates, dialog results and events. On failure, the state becomes
		/// RecvCancel and the error dialog is shown with completeError set.
		/// </summary>
		public static void SendCompleteCombat(JsonCombatStatus _combat, UI.CombatResultDialogBase _dialog, bool isNeighbor, bool isSteal, string pvpMessage)
		{
			string combatID = _combat.id;
			// When the debug flag is on, the sent id and both win-count lookups use the suffixed
			// id, while validation and the error dialogs still use _combat.id.
			if(DebugConfig.forceCombatCompleteError) {
				combatID += "ERROR";
			}
			// An invalid combat shows the error dialog and returns before the status is set to
			// Requested.
			if(VerifyHelper.IsValidCombat(_combat) == false) {
				ShowCompleteCombatErrorDialog(true, _combat.id, "q");
				return;
			}
			CompleteCombat completeCombat = null;
			if(isNeighbor) {
				completeCombat = new CompleteCombat (combatID, _combat.Snapshot, isSteal, pvpMessage);
			}else {
				completeCombat = new CompleteCombat (combatID, _combat.Snapshot, pvpMessage);
			}
			

			sRequestCompleteCombatStatus = RequestCompleteCombatStatus.Requested;
			
			// The win count is captured before sending and compared after the response. It is 0
			// when the combat is missing from abs_me.combats.
			int prevWinCount = 0;
			JsonCombat jCombat;
			if(Mode.abs_me.combats.TryGetValue(combatID, out jCombat)) {
				prevWinCount = jCombat.win_count;
			}
			// The status is attached to the request so the handler reads it as cReq._combat.
			completeCombat._combat = _combat;
			Util.RPC_Send(completeCombat, new RPCHandlers(delegate(object req, RPCClient client) {
				CompleteCombat cReq	= (CompleteCombat)req;
				GameCenterEvent.Instance.CheckCombatEnd(cReq._combat);
				sRequestCompleteCombatStatus = RequestCompleteCombatStatus.RecvOK;
				
				try {
					if(cReq._combat != null) {
						if(cReq._combat.isSecretWeapon) {
							Dictionary<string, string> parameters2 = new Dictionary<string, string>();
							parameters2["CombatID"] = cReq._combat.id;
							parameters2["Turn"] = cReq._combat.turn.ToString();
							parameters2["Result"] = cReq._combat.status;
							parameters2["Damage"] = cReq._combat.stat.damage.ToString();
							parameters2["Leadership"] = CombatIssue.GetTotalLeadership(cReq._combat.forces[0].units).ToString();
							
							BaseExternalAPICaller.CallFlurryEvent("SecretWeaponComplete", parameters2);
						}else {
							Dictionary<string, string> parameters2 = new Dictionary<string, string>();
							parameters2["Category"] = cReq._combat.category;
							parameters2["CombatID"] = cReq._combat.id;
							parameters2["Turn"] = cReq._combat.turn.ToString();
							parameters2["Result"] = cReq._combat.status;
							parameters2["Leadership"] = CombatIssue.GetTotalLeadership(cReq._combat.forces[0].units).ToString();
							
							BaseExternalAPICaller.CallFlurryEvent("CompleteCombat", parameters2);
						}
					}
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
				try {
					bool isFirstReward = false;
					if(Mode.abs_me.combats.TryGetValue(combatID, out jCombat)) {
						// This counts as a first reward only when wins go from 0 before the send
						// to a positive count in the entry read after the response. For example, 0
						// to 1 qualifies, while 1 to 2 does not.
						if(prevWinCount == 0 && jCombat.win_count > 0) {
							isFirstReward = true;
						}
					}
					if(isFirstReward) {
						JsonCombatType jsonCombatType;
						if(Mode.meta.combatTypes.TryGetValue(combatID, out jsonCombatType)) {
							if(jsonCombatType.clear_group) {
								JsonCombatGroupType jsonCombatGroupType;
								if(Mode.meta.combatGroupTypes.TryGetValue(jsonCombatType.combat_group_type, out jsonCombatGroupType)) {
									if(jsonCombatGroupType.clear_operation) {
										// The stored "LastCombatType" preference is cleared only
										// on the first clear of a clear_group combat whose group
										// type has clear_operation set.
										UnityEngine.PlayerPrefs.SetString("LastCombatType", string.Empty);
									}
								}
							}
						}
					}
					if(_combat.isDefense || _combat.isInvasion) {
						ContentsValue.SetOneTimeReloadField(LoadForce.Field.Invasions);
					}
					
					RecordRevengeAfterPVPDefense(_combat);
					
					Helper.Net.update_force(cReq.response.force);
					
					string statType = string.Empty;
					string statCampaign = string.Empty;
					StatisticsHelper.GetCombatName(_combat, out statType, out statCampaign);
					
					string divAbility =  string.Empty;
					// Builds comma-terminated lists, so tactics "a" and "b" give "a,b,". The unit
					// list covers every force, not only the enemy.
					for(int i = 0 ; i < _combat.tactics.Length ; i ++)
					{
						divAbility += _combat.tactics[i].id;
						divAbility += ",";
					}
					
					string enemyUnitName = string.Empty;
					for(int i=0;i<_combat.forces.Length;i++) {
						for(int j=0;j<_combat.forces[i].units.Length;j++) {
							enemyUnitName += _combat.forces[i].units[j].unit_type;
							enemyUnitName += ",";
						}
					}
					
					StatisticsHelper.FireEvent_Battle_Complete(statType, _combat.combat_type, _combat.stat.rank.ToString(), _combat.stat.score.ToString(), _combat.turn.ToString(), _combat.status, (divAbility), "noting", enemyUnitName, _combat.difficulty);
					
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
				try {
					CombatSimulator.Instance.OnComplete();
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
				try {
					if(cReq.response.units != null) {
						foreach(JsonUnit u in cReq.response.units) {
							Helper.Net.update_my_unit(u);
						}
					}
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
				try {
					if(_dialog != null) {
						_dialog.SetCombatResult(cReq.response.ranking, cReq.response.reward);
					}
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
				try {
					if(_dialog != null) {
						_dialog.SetCombatEvent(cReq.response.events);
					}
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
				
				Util.CheckFirstForthBattle();
				
			}, delegate(object req, RPCClient client) {
				// The state is marked cancelled and the error dialog is shown with completeError
				// true, which later reloads the basecamp.
				sRequestCompleteCombatStatus = RequestCompleteCombatStatus.RecvCancel;
				ShowCompleteCombatErrorDialog(true, _combat.id, "r");
			}));
		}
		
		/// <summary>
		/// Both handlers are empty, so the outcome of this request is ignored.
		/// </summary>
		public static void SendUpdateLadderField (JsonCombatStatus jcs)
		{
			UpdateLadderField ulf = new UpdateLadderField (jcs.id);
			
			Util.RPC_Send(ulf, new RPCHandlers(delegate(object req, RPCClient client) {
			}, delegate(object req, RPCClient client) {
			}));
		}
		
		#region Error
		/// <summary>
		/// Returns silently when the server setting disables combat exception reset, or when the
		/// player profile exists and this is the first login. Otherwise it opens a modal. The first
		/// callback shows the skip button for replay ids, and for other ids resets the combat on
		/// the server. The second callback shows the skip button. tag is passed through to the
		/// modal, and each call site in this class uses a different letter.
		/// </summary>
		public static void ShowCompleteCombatErrorDialog(bool completeError, string combatID, string tag)
		{
			if (!Util_ServerValue.IsEnableCombatExceptionReset()) {
				return;
			}
			if(Mode.abs_me != null && Mode.IsFirstLogin()) {
				return;
			}
			Util.PushActionHistory("ShowCompleteCombatErrorDialog");

			Helper.View.Modal.ShowCompleteCombatErrorDialog(completeError, (_modal_common_Anchor comp) => {
				if (JsonCombatType.isReplayID(combatID)) {
					ShowErrorCombatSkipButton(completeError);
				} else {
					RemoveCurrentCombat (combatID);
				}
				
				NGUITools.Destroy (comp.gameObject);
				
			}, (_modal_common_Anchor comp) => {
				NGUITools.Destroy (comp.gameObject);
				
				ShowErrorCombatSkipButton(completeError);
				
			},tag);
		}
		/// <summary>
		/// Confirming the message resets the combat on the server, which then reloads the basecamp.
		/// </summary>
		public static void ShowSecretWeaponUnavailable(bool completeError, string combatID) {
			Helper.View.Modal.ShowSimpleConfirm("secretweapon_save_file_unavailable", delegate() {
				RemoveCurrentCombat(combatID);
			});
		}
		
		/// <summary>
		/// Each UI lookup is null-checked, and any exception is only logged, so the basecamp reload
		/// below still runs when completeError is true.
		/// </summary>
		private static void ShowErrorCombatSkipButton (bool completeError)
		{
			try {
				if(WarcloudApp.BF != null && WarcloudApp.BF.UI != null && WarcloudApp.BF.UI.MenuProgress != null) {
					NGUITools.SetActive(WarcloudApp.BF.UI.MenuProgress,true);
					_B_MenuProgress_Anchor _mp = WarcloudApp.BF.UI.MenuProgress.GetComponent<_B_MenuProgress_Anchor>();
					if(_mp != null) {
						_mp.ShowCombatErrorSkipButton ();
					}
				}

			}catch(System.Exception e) {
				if(DebugHelper.enableLog) Debug.LogWarning(e);
			}
			
			if(completeError == true) {
				Helper.View.ReloadBasecamp(true);// 결과 리포트 못받았으므로 재로그인 해야함.
			}
		}
		/// <summary>
		/// Sends ResetCombat. Both outcomes end in a basecamp reload; on failure, the reload
		/// happens only after the user confirms the error message.
		/// </summary>
		public static void RemoveCurrentCombat (string combatID)
		{
			Util.PushActionHistory("RemoveCurrentCombat"+combatID);
			Util.ShowLoadingWait (true);
			ResetCombat cmd = new ResetCombat(combatID);
			
			Util.RPC_Send(cmd, new RPCHandlers((req,client) => {
				Util.ShowLoadingWait (false);
				Helper.View.ReloadBasecamp(true);
			}, (req,client) => {
				Util.ShowLoadingWait (false);
				Helper.View.Modal.ShowSimpleConfirm("text_combat_reset_error", () => {
					Helper.View.ReloadBasecamp(true);
				});
			}));
			
		}
		#endregion
		/// <summary>
		/// In the battle editor, the combat is only removed from the local dictionary, with no RPC
		/// and no status change. Otherwise the retreat is sent with the combat's snapshot. The
		/// success handler marks RecvOK, refreshes invasions, revenge data, the force and units,
		/// then removes the combat by the response id. The failure handler marks RecvCancel and
		/// reloads the basecamp.
		/// </summary>
		public static void SendRetreatCombat(JsonCombatStatus _combat)
		{
			if(DebugConfig.isBattleEditor) {
				SingletonStringKeyDictionary<WCombat>.Instance.Remove (_combat.id);
				return;
			}
			sRequestCompleteCombatStatus = RequestCompleteCombatStatus.Requested;
			Util.PushActionHistory("SendRetreatCombat");
			
			RetreatCombat retreatCombat = new RetreatCombat (_combat.id, _combat.Snapshot);
			
			Util.RPC_Send(retreatCombat, new RPCHandlers(delegate(object req, RPCClient client) {
				RetreatCombat cReq	= (RetreatCombat)req;
				sRequestCompleteCombatStatus = RequestCompleteCombatStatus.RecvOK;
				try {
					if(_combat.isDefense || _combat.isInvasion) {
						ContentsValue.SetOneTimeReloadField(LoadForce.Field.Invasions);
					}
					
					RecordRevengeAfterPVPDefense(_combat);
					
					Helper.Net.update_force(cReq.response.force);
				}catch(System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
				
				// This loop is outside the try above, so an exception here stops before the combat
				// is removed. Unit ids not found among the player's units are logged and skipped.
				foreach (JsonUnit ju in cReq.response.units) {
					Unit unit = Mode.Player.Units.GetByID (ju.id);
					
					if (unit == null) {
						if(DebugHelper.enableLog) Debug.Log ("unit not found: " + ju.id);
					} else {
						unit.Update (ju);
						JsonUnit jUnit;
						if(Mode.abs_me.units.TryGetValue(ju.id, out jUnit)) {
							jUnit = ju;
						}
					}
				}
				SingletonStringKeyDictionary<WCombat>.Instance.Remove ( cReq.response.combat.id );
			}, delegate(object req, RPCClient client) {
				sRequestCompleteCombatStatus = RequestCompleteCombatStatus.RecvCancel;
				Helper.View.ReloadBasecamp(true);
			}));
		}
		
	}
}
