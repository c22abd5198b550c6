/*
 * Runs the battlefield's mine-detection, dynamite and hidden-unit reveal items, plus tactic
 * cooldown checks, enemy redeployment and the insertion of an airborne unit into the running
 * combat. Mine detection and dynamite work the same way. The caller's pattern is walked around the
 * chosen cell, and matching obstacles on the same side are collected. A UseItem RPC is then sent,
 * and the coroutine waits until the RPC handlers move the state enum to RequestOK or
 * RequestCancel. After that it plays effects and returns the mode to idle. The shared fields
 * mDetectedMinePositions, mDynamitePositions, mDynamiteState, mMineDetectState and mRemoveHiding
 * carry progress between the public entry points and these coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class WarcloudBattlefield : MonoBehaviour {
    
    /// <summary>
    /// Linear scan with an exact coordinate match. CO_DetectMine uses it so a cell already revealed
    /// by an earlier detection is not counted again.
    /// </summary>
    private bool IsDetectedMinePosition(int x, int y) {
		foreach (JsonPosition pos in mDetectedMinePositions) {
			if (pos.x == x && pos.y == y) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the live list rather than a copy. An empty list is reported as null, so callers must
	/// test for null instead of checking Count.
	/// </summary>
	public List<JsonPosition> GetRemovedObstaclePositions() {
		if (mDynamitePositions != null && mDynamitePositions.Count > 0) {
			return mDynamitePositions;
		}
		return null;
	}

	/// <summary>
	/// Same contract as GetRemovedObstaclePositions: the stored list itself, or null when it is
	/// missing or empty.
	/// </summary>
	public List<JsonPosition> GetDetectMinePositions() {
		if (mDetectedMinePositions != null && mDetectedMinePositions.Count > 0) {
			return mDetectedMinePositions;
		}
		return null;
	}

    /// <summary>
    /// Takes the item being spent, the field unit at the centre of the pattern, and the pattern
    /// grid. Util.ForeachDamagePattern places the grid around that unit, using the current area
    /// direction.
    /// </summary>
    IEnumerator CO_DetectMine(JsonGameItem gi, FieldUnit fu, int[,] detect_pattern) {
        GameObject fxPrefab = WarcloudApp.BF.FX.DetectMinePrefab;
		JsonPosition pos = GetJsonPosition(fu);
        Vector2 size = Vector2.one;
        int direction = BFArea1_.direction;
        if (WarcloudApp.BF == null || WarcloudApp.BF.UI == null || WarcloudApp.BF.UI.MenuNew == null) {
            yield break;
        }
        var comp = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
        if (comp == null) {
            yield break;
        }
		var jct = comp.mCombatIssue.JCombatType;
        SFXTable.Play(SFX.BUILDING_PRODUCE);
		List<JsonCombatObstacleInstance> curDetectedList = new List<JsonCombatObstacleInstance>();
		bool findMine = false;
		// The walk only gathers hits and records their positions. The item is consumed later by
		// the RPC, and the results are shown only after the RPC has answered.
		Util.ForeachDamagePattern(detect_pattern, pos.x, pos.y, direction, delegate(int x, int y, int detect) {
			if (detect > 0) {
                FieldUnit targetFU = GetJsonField(x, y, size);
                if (targetFU != null) {
                    // Cells on the other side of the field are skipped, so detection never reveals
                    // anything on the opposing area.
                    if (targetFU.isLeftArea == fu.isLeftArea) {
                        Util.AddFX(targetFU.latticeObject, fxPrefab);
						// The already-detected check runs before the obstacle loop, so a revisited
						// cell plays its effect but adds nothing to curDetectedList.
						if (IsDetectedMinePosition(x, y) == false) {
							foreach (var obs in jct.obstacles) {
							    JsonCombatObstacleType obsType;
							    if (Mode.meta.combatObstacleTypes.TryGetValue(obs.obstacle_type, out obsType) && obsType.category == "mine") {
                                    if (obs.x == x && obs.y == y) {
										curDetectedList.Add(obs);
										// The position is recorded before the request is sent, and
										// the coroutine keeps it whichever way the request ends.
										AddDetectedMinePosition(x, y);
										findMine = true;
									}
								}
							}
						}
                    }
                }
			}
		});
			
		// From here the handlers below are the only code that moves the state to RequestOK or
		// RequestCancel, and the wait loop further down depends on that.
		mMineDetectState = MineDetectState.Requesting;
			
		try {
			var req = new UseItem(gi.id);
			// The handlers run asynchronously. Success bumps the local usage counter, applies the
			// force data returned by the server and refreshes the unit dialog before marking
			// RequestOK.
			Util.RPC_Send(req, new RPCHandlers(
				delegate (object q, RPCClient u) {
					var UseItem_ = (UseItem)q;
					ContentsValue.detectMineCount++;
					Helper.Net.update_force(UseItem_.response.force);
					ObjectTag.SendMessage(ObjectType.Dialog, "battleUnit", "RefreshAll");
					mMineDetectState = MineDetectState.RequestOK;
				}, 
					
				delegate (object q, RPCClient u) {
					mMineDetectState = MineDetectState.RequestCancel;
				}
			));
		} catch (Exception exe1) {
			mMineDetectState = MineDetectState.RequestCancel;
			if (DebugHelper.enableLog == true) {
				Debug.LogWarning(exe1);
			}
		}
			
		// The fixed two-second pause gives a minimum time for the effect. Only after it does the
		// loop poll each frame for the final state.
		yield return new WaitForSeconds(2.0f);
			
		while (mMineDetectState != MineDetectState.RequestOK && mMineDetectState != MineDetectState.RequestCancel) {
			yield return null;
		}
			
		// These effects play for every found mine whether the request ended in RequestOK or
		// RequestCancel.
		foreach (var obs in curDetectedList) {
			ShowDirectionEffect(obs, "tactic-detect");
		}
			
		yield return new WaitForSeconds(1.0f);
			
		// The localized format string receives the hit count. For example, two mines found gives
		// Count 2 as the format argument.
		if (curDetectedList.Count > 0) {
			string str = string.Format(Localization.instance.Get("MineDetectResultCount"), curDetectedList.Count);
			UI.TooltipHelper.CenterHelp.ShowText(str, 2.5f);
		} else {
			UI.TooltipHelper.CenterHelp.ShowText(Localization.instance.Get("MineDetectResultNone"), 2.5f);
		}
			
		if (findMine == true) {
			SFXTable.Play(SFX.EXP_UP);
		}
			
		// DetectDone is set before SetMineDetectMode(false), which completes the cycle back to the
		// idle mode.
		mMineDetectState = MineDetectState.DetectDone;
		SetMineDetectMode(false);
    }
    /// <summary>
    /// Plays a one-off direction animation on the obstacle's cell, with infantry as the unit
    /// category, no attacker and no history. Simulate is started as its own coroutine and is not
    /// awaited, so the caller continues at once.
    /// </summary>
    private void ShowDirectionEffect(JsonCombatObstacleInstance obs, string effectDirectionType) {
        if (obs == null) {
            return;
        }
        FieldUnit fu = GetJsonField(obs.x, obs.y);
        if (fu != null) {
            string directionType = effectDirectionType;
            string unitCategory = "infantry";
            bool isAttacker = false;
            bool dodge = false;

            DirectionModule direction = new DirectionModule();
            direction.ResetUnitCategory(unitCategory);
            direction.ResetJValue(WDirection.GetData(directionType));
            direction.ResetHistory(null, null);
            direction.ResetObjects(null, fu, isAttacker, dodge);
            Util.StartCoroutine(direction.Simulate());
        }
    }

    /// <summary>
    /// True in every state except None, including the Used and Requesting phases while the
    /// coroutine runs.
    /// </summary>
    public bool isDynamiteMode {
        get {
            return mDynamiteState != DynamiteState.None;
        }
    }
    public bool isDynamiteSelectMode {
        get {
            return mDynamiteState == DynamiteState.Select;
        }
    }
    /// <summary>
    /// Only two transitions are accepted: None to Select on enable, and Select or DynamiteDone to
    /// None on disable. Any other call is ignored. For example, a disable while in Requesting does
    /// nothing.
    /// </summary>
    public void SetDynamiteMode(bool enable) {
        if ((mDynamiteState == DynamiteState.None && enable == true) || ((mDynamiteState == DynamiteState.Select || mDynamiteState == DynamiteState.DynamiteDone) && enable == false)) {
            mDynamiteState = enable ? DynamiteState.Select : DynamiteState.None;
            if (enable == true) {
                UpdateLatticeForDynamite();
                Helper.View.Combat.ActivateBattleUnitList(false);
                Helper.View.Combat.ShowDynamiteComment(true);
                // Entering select mode refreshes the lattice for targeting, hides the unit list,
                // shows the hint text and focuses the camera on cell (2,2) of area 1.
                Util.FocusBattleUnit(BFArea1_.At(2,2).latticeObject);
            } else {
                BFArea1_.UpdateLattice(1, 1);
                BFArea1_.FillBlank_OnlyEmpty();
                Helper.View.Combat.ShowDynamiteComment(false);
            }
        }
    }
    private bool IsDynamitePosition(int x, int y) {
		foreach (JsonPosition pos in mDynamitePositions) {
			if (pos.x == x && pos.y == y) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Adds a position only if it is not already present, so mDynamitePositions holds unique cells.
	/// </summary>
	private void AddDynamitePosition(int x, int y) {
		if (IsDynamitePosition(x, y) == false) {
			mDynamitePositions.Add(new JsonPosition(x, y));
		}
	}

    /// <summary>
    /// Starts the dynamite coroutine only while in Select and only when the player holds at least
    /// one "dynamite" item. The stored count is not reduced here.
    /// </summary>
    public void UseDynamite(FieldUnit fu, int[,] dynamite_pattern) {
        if (mDynamiteState == DynamiteState.Select) {
            JsonGameItem curItem;
            if (Mode.abs_me.items.TryGetValue("dynamite", out curItem)) {
                if (curItem.count > 0) {
                    // Switching to Used before StartCoroutine means a second tap while the first
                    // throw is running fails the Select check.
                    mDynamiteState = DynamiteState.Used;
                    StartCoroutine(CO_Dynamite(curItem, fu, dynamite_pattern));
                }
            }
        }
    }
    IEnumerator CO_Dynamite(JsonGameItem gi, FieldUnit fu, int[,] dynamite_pattern) {
        GameObject fxPrefab = WarcloudApp.BF.FX.DynamitePrefab;
		JsonPosition pos = GetJsonPosition(fu);
        Vector2 size = Vector2.one;
        int direction = BFArea1_.direction;
        if (WarcloudApp.BF == null || WarcloudApp.BF.UI == null || WarcloudApp.BF.UI.MenuNew == null) {
            yield break;
        }
        var comp = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
        if (comp == null) {
            yield break;
        }
		var jct = comp.mCombatIssue.JCombatType;
        SFXTable.Play(SFX.BUILDING_PRODUCE);

		// DestroyObstacle는 통신 후에 처리한다. 
        FieldUnit dynamiteFU = null;
        List<JsonCombatObstacleInstance> curDynamiteList = new List<JsonCombatObstacleInstance>();
        bool useDynamite = false;
		// Dynamite targets obstacles with category "obstacle" or "block" on the player's own side.
		// dynamiteFU is overwritten on every match, so it ends up as the last matching cell the
		// walk visits.
		Util.ForeachDamagePattern(dynamite_pattern, pos.x, pos.y, direction, delegate(int x, int y, int dynamite) {
			if (dynamite > 0) {
                FieldUnit cellFU = GetJsonField(x, y, size);
                if (cellFU != null) {
                    if (cellFU.isLeftArea == fu.isLeftArea) {
						foreach (var obs in jct.obstacles) {
						    JsonCombatObstacleType obsType;
						    if (Mode.meta.combatObstacleTypes.TryGetValue(obs.obstacle_type, out obsType)) {
						        if (obsType.category == "obstacle" || obsType.category == "block") {
                                    if (obs.x == x && obs.y == y) {
										curDynamiteList.Add(obs);
										dynamiteFU = cellFU;
											AddDynamitePosition(x, y);
										useDynamite = true;
									}
								}
							}
						}
                    }
                }
			}
		});

        // When no target is found, the whole throw, the RPC and the item use are skipped. The
        // coroutine then goes straight to DynamiteDone and leaves the mode.
        if (curDynamiteList.Count > 0) {

            // The grenade is aimed at dynamiteFU, which holds the field unit from the last target
            // cell the walk found.
            int dir = dynamiteFU.area_.direction;
            // Field coordinates are turned into tile coordinates by the area's direction, so the
            // grenade object is created on the matching tile.
            int tileX = fieldMgr.ToTileX(dynamiteFU.x, dir);
            int tileY = fieldMgr.ToTileY(dynamiteFU.y, dir);

            // 수류탄 출력
            Vector2 screenRatio = new Vector2(0.0f, 1.0f);
            Vector3 adjustWorld = new Vector3(0.0f, -1500.0f, -200f);
            float bombingHeight = 1000.0f;
            bool rotate = true;
            string spriteImage = "dynamite";
            float totalThrowTime = 1.5f;
            const float angleZ = 0.0f;
            // The wait before the hit effect, 1.25 seconds. totalThrowTime is 1.5, so the
            // explosion effect appears before the throw animation ends.
            const float hitTiming = 1.0f + 0.25f;
            const float targetAdjustX = 0.0f;
            const float targetAdjustY = 0.0f;

            // 폭탄 등장 위치 정보
            GameObject grenade = fieldMgr.CreateBattleObject(tileX, tileY, spriteImage);

            // 폭탄 목표 위치 정보
            Vector3 targetPos = grenade.transform.localPosition;

            targetPos.x += targetAdjustX;
            targetPos.y += targetAdjustY;

            // 전투 오브젝트는 Z값이 +일수록 더 멀리 있다고 판단한다.
            targetPos.z -= 200f;

            // 폭탄 객체 제어 정보
            BattleObjectControl boc = grenade.GetComponent<BattleObjectControl>();

            // 폭발 효과 지연 시간
            float extraWaitingDelay = 0.0f;
            // 폭탄 스케일
            float bombScale = 2.0f;

            // The bombing visual is started without being awaited. Timing is controlled only by
            // the hitTiming delay on the next line.
            StartCoroutine(boc.CO_ShowBombingVisual(screenRatio, adjustWorld, targetPos, bombingHeight, totalThrowTime, extraWaitingDelay, rotate, angleZ, bombScale));

            yield return StartCoroutine(CO_OnlyDelay(hitTiming));

            Util.AddFX(dynamiteFU.latticeObject, fxPrefab);
            
            // As in mine detection, only the RPC handlers or the catch block end the Requesting
            // state.
            mDynamiteState = DynamiteState.Requesting;

            try {
                var req = new UseItem(gi.id);
                Util.RPC_Send(req, new RPCHandlers(
                    delegate (object q, RPCClient u) {
                        var UseItem_ = (UseItem)q;
                        ContentsValue.dynamiteCount++;
                        Helper.Net.update_force(UseItem_.response.force);
                        ObjectTag.SendMessage(ObjectType.Dialog, "battleUnit", "RefreshAll");
                        mDynamiteState = DynamiteState.RequestOK;
                    }, 
                    
                    delegate (object q, RPCClient u) {
                        mDynamiteState = DynamiteState.RequestCancel;
                    }
                ));
            } catch (Exception exe1) {
                mDynamiteState = DynamiteState.RequestCancel;
                if (DebugHelper.enableLog == true) {
                    Debug.LogWarning(exe1);
                }
            }

            yield return new WaitForSeconds(2.0f);

            // The total time from throw to clearing is at least 1.25 + 2 + 1 = 4.25 seconds,
            // longer if the server is slow.
            while (mDynamiteState != DynamiteState.RequestOK && mDynamiteState != DynamiteState.RequestCancel) {
                yield return null;
            }

			foreach (var obs in curDynamiteList) {
				if (obs != null) {
					ShowDirectionEffect(obs, "tactic-detect");
				}
			}

			// Broken visuals and removal happen only on RequestOK. On RequestCancel the obstacles
			// stay, though their positions were already added to mDynamitePositions during the
			// walk.
			if (mDynamiteState == DynamiteState.RequestOK) {
				foreach (var obs in curDynamiteList) {
		            FieldUnit targetFU = GetJsonField(obs.x, obs.y, size);

		            if (targetFU != null && targetFU.unitObject != null) {
		                BattleObstacleControl obsControl = targetFU.unitObject.GetComponent<BattleObstacleControl>();
		                if (obsControl != null) {
		                    obsControl.ShowBrokenVisual();
		                }
		            }
				}
			}
			
            yield return new WaitForSeconds(1.0f);

            if (mDynamiteState == DynamiteState.RequestOK) {
                // 성공했을 경우만 애니 하고 대상 치움.
				foreach (var obs in curDynamiteList) {
		            FieldUnit targetFU = GetJsonField(obs.x, obs.y, size);
		
		            if (targetFU != null && targetFU.unitObject != null) {
		                // The tile coordinates of each target are derived again, because targets
		                // can sit on cells other than dynamiteFU.
		                int clearTileX = fieldMgr.ToTileX(targetFU.x, targetFU.area_.direction);
		                int clearTileY = fieldMgr.ToTileY(targetFU.y, targetFU.area_.direction);
		
		                // 폭파 대상 전장 객체 삭제.
		                fieldMgr.RemoveObject(clearTileX, clearTileY);
		
		                // 폭파 대상 오브젝트 삭제
		                DestroyObstacle(targetFU);
		            }
				}
            }
        }

        // The coroutine ends here whether or not anything was hit, and the following
        // SetDynamiteMode(false) call is accepted because of this state.
        mDynamiteState = DynamiteState.DynamiteDone;
        SetDynamiteMode(false);
    }

    public bool isRemoveHiding {
        get {
            // 은폐 해제 중인 경우
            return mRemoveHiding;
        }
    }
    /// <summary>
    /// The mRemoveHiding flag blocks re-entry until CO_RemoveHiding clears it at its end.
    /// </summary>
    public void UseRemoveHiding(bool removeAll) {
        if (mRemoveHiding) {
            return;
        }
        mRemoveHiding = true;
        StartCoroutine(CO_RemoveHiding(removeAll));
    }
    public bool IsNeedRemoveHiding() {
        var units = GetHidingUnits();
        return units != null && units.Count > 0;
    }
    /// <summary>
    /// Scans the 5×5 block of columns 5–9 and rows 0–4 for units whose BattleUnitControl is a
    /// dummy. A unit covering several cells is kept once, with the first cell found. The result is
    /// never null but may be empty.
    /// </summary>
    public Dictionary<BattleUnitControl, FieldUnit> GetHidingUnits() {
        // 은폐 처리된 유닛들
        var units = new Dictionary<BattleUnitControl, FieldUnit>();

        for (int i = 5; i < 10; ++i) {
            for (int j = 0; j < 5; ++j) {
                FieldUnit fu = GetJsonField(i, j);
                if (fu != null) {
                    if (fu.unitObject != null) {
                        BattleUnitControl buc = fu.unitObject.GetComponent<BattleUnitControl>();
                        if (buc != null && buc.isDummy && !units.ContainsKey(buc)) {
                            units.Add(buc, fu);
                        }
                    }
                }
            }
        }
        return units;
    }
    IEnumerator CO_RemoveHiding(bool removeAll) {
        UIHelper.ShowByLayer(WarcloudApp.BF.UI.BattleUnits, false);

        var units = GetHidingUnits();

        if (units.Count > 0) {
            // Random.Range with ints excludes the upper bound, so dice is 1–99. With the default
            // ratio of 10, values 1–9 pick two units: 9 of 99 outcomes, about 9%.
            int dice = UnityEngine.Random.Range(1, 100);

            // 1 to 2 unit
            int removeCount = 1;

            if (removeAll) {
                removeCount = units.Count;
            } else {
                // 은폐 유닛 2개 해제 확률, default : 10
                int twoUnitRatio = Util_ServerValue.GetConfigInt("remove_hiding_two_unit_ratio", 10);

                if (dice < twoUnitRatio) {
                    removeCount = 2;
                }
            }

            // 해제 표시 유닛 수
            int showCount = Mathf.Min(removeCount, units.Count);

            FieldUnit[] funits = new FieldUnit[units.Count];

                    int idxR = 0;
                    foreach (FieldUnit fu in units.Values) {
                        funits[idxR++] = fu;
                    }
            int maxCount = funits.Length;
            // Partial Fisher–Yates: each pick is swapped to the end of the live range, and the
            // range then shrinks, so no unit is shown twice. With three units and two picks, the
            // second pick comes only from the two left.
            for (int i = 0; i < showCount; i++) {
                int sel = UnityEngine.Random.Range(0, maxCount);
                FieldUnit selFU = funits[sel];

                RefreshUnitAnimation(selFU);
                
                Util.FocusBattleUnit(selFU.unitObject);
                yield return new WaitForSeconds(1.0f);

                Helper.View.Combat.ShowUnitInfo(selFU);

                FieldUnit tmp = selFU;
                funits[sel] = funits[maxCount - 1];
                funits[maxCount - 1] = tmp;
                maxCount--;
            }

            // The battle clouds are cleared only when every hidden unit was shown, which is always
            // the case with removeAll.
            if (showCount == units.Count) {
                ClearBattleClouds();
            }
        }

        // The unit layer hidden at the start is restored and the dialog is refreshed. After one
        // frame and a one-second pause the unit info panel is hidden.
        UIHelper.ShowByLayer(WarcloudApp.BF.UI.BattleUnits, true);
        ObjectTag.SendMessage(ObjectType.Dialog, "battleUnit", "RefreshAll");
        yield return null;

        yield return new WaitForSeconds(1.0f);
        Helper.View.Combat.HideUnitInfo(false);

        mRemoveHiding = false;
    }
    /// <summary>
    /// Cooldown bookkeeping for one tactic. usedRound 0 means never used, and all timings come from
    /// the tactic's meta entry looked up by id.
    /// </summary>
    public class TacticUseInfo {
        public string id;
        public int usedRound;
        public bool isUsed {
            get { return usedRound > 0; }
        }
        /// <summary>
        /// Example: used in round 3 with cooltime 2 gives enableRound 5. An unused tactic waits for
        /// prepare_cooltime instead.
        /// </summary>
        public int enableRound {
            get {
                JsonTacticType jtype = Mode.meta.tacticTypes[id];
                // 사용 이후에는 라운드 + 쿨타임
                return usedRound > 0 ? usedRound + jtype.cooltime : jtype.prepare_cooltime;
            }
        }
        public bool isEnable {
            get {
                // 지금은 전면전에서 에너지 사용량이 0인 전술만 쓸 수 있기 때문에 0보다 클 경우는 false.
                bool isTotalWar = false;
                if (WarcloudApp.Main != null && WarcloudApp.Main.Script != null && WarcloudApp.Main.Script.combatIssue != null && WarcloudApp.Main.Script.combatIssue.JCombatType != null) {
                    isTotalWar = WarcloudApp.Main.Script.combatIssue.JCombatType.isTotalWar;
                }
                // In total war, a tactic that needs energy is blocked only when the
                // "enable_use_energy_in_totalwar" config is off. The config defaults to on.
                if (isTotalWar && requiredEnergy > 0 && !Util_ServerValue.IsEnableConfig("enable_use_energy_in_totalwar", true)) {
                    return false;
                }

                if (isTotalWar && id == "airborne") {
                    return false;
                }

                var bf = WarcloudApp.BF.CoreScript;
                return bf.curTurn >= enableRound;
            }
        }
        public int remainRound {
            get {
                var bf = WarcloudApp.BF.CoreScript;
                // Rounds left until use, never negative. For example, enableRound 5 at turn 3
                // gives 2.
                return Mathf.Max(0, enableRound - bf.curTurn);
            }
        }
        public int requiredEnergy {
            get {
                JsonTacticType jtype = Mode.meta.tacticTypes[id];
                return jtype.energy;
            }
        }
    }
    /// <summary>
    /// The field is cleared and the tile marks hidden before the enemy units load. The deploy
    /// checks on both areas then run against the new layout.
    /// </summary>
    public void RedeployEnemyUnits(JsonCombatType jct) {
        // 모든 유닛을 지운다.
        ClearFields();
        fieldMgr.HideAllTileMark();

        // 적군 부대를 모두 배치하는 시점에서만 배치 효과를 조사한다.
        LoadDeployEnemyUnits(jct, null);

        BFArea1_.CheckLatticeDeploy();
        BFArea2_.CheckLatticeDeploy();
    }
    private class BattleOrderInfo {
        public string key;
        public int order;
        public BattleOrderInfo(string _key, int _order) {
            key = _key;
            order = _order;
        }
    }

    private class IncomingBattleUnit {
        public BattleUnit bu;
        public bool myUnit;
    }

    /// <summary>
    /// All the work happens before the single yield, so the first MoveNext completes the insertion.
    /// int.Parse throws FormatException if the target id is not numeric.
    /// </summary>
    public IEnumerator RequestAirborne(JsonPosition _target, string _targetid) {
        // 공정 항공 투하 지점 정보 초기화
        this.tacticTargetFU = null;

        // 공정 항공 추가 유닛 고유값
        int unit_id = int.Parse(_targetid);
        DebugHelper.Assert(Mode.abs_me.units.ContainsKey(unit_id), "cannot find airborne " + _targetid);
        var unit = Mode.abs_me.units[unit_id];

        // 전투 유닛 계열 정보 고치기
        JsonCombatUnit playerUnit = JsonCombatUnit.Create(unit, "p", unit_id, _target.x, _target.y);

        // 공정 항공으로 생성된 유닛은 현재 턴 값을 할당한다.
        // 공정 항공은 공격을 사용하고 끝내더라도 행동력이 남아 있을 수 있으며 그런 경우 항공 유닛으로 다시 한번 공격할 수 있으며 
        // 이 때는 턴 값과 최대 행동력 간의 관계를 이용하여 턴 값이 변경될 수 있다.
        playerUnit.turn = CombatSimulator.Instance.combat.turn;
        playerUnit.original = unit_id;
        playerUnit.wasSpawned = true;

        // 공정 항공 추가 유닛에게 지향 능력의 효과를 전파한다.
        CombatSimulator.ApplyMyAideBonus(playerUnit);

        // 유닛 정보로부터 전투 부대 유닛 정보 만들기
        // 새로운 유닛 정보
        JsonCombatUnit[] newUnits = new JsonCombatUnit[CombatSimulator.Instance.combat.forces[0].units.Length + 1];
        for (int i = 0; i < CombatSimulator.Instance.combat.forces[0].units.Length; i++) {
            newUnits[i] = CombatSimulator.Instance.combat.forces[0].units[i];
        }
        newUnits[CombatSimulator.Instance.combat.forces[0].units.Length] = playerUnit;
        CombatSimulator.Instance.combat.forces[0].units = newUnits;

        // 전투 부대 유닛 타입 준비
        JsonCombatUnitType eut = JsonCombatUnitType.Create(playerUnit);

        Unit _unit = new Unit(eut, WarcloudApp.Main.Script.combatIssue, unit_id);
        BattleUnit bunit = new BattleUnit(_unit, CombatSimulator.Instance.combat.forces[0].category);
        _unit.jcvalue_ = playerUnit;
        bunit.jlink_.key_ = playerUnit.key;

        // 전장에 투입
        FieldUnit fu = AddBattleUnitToField(bunit, true);
		if (fu != null && fu.unitObject != null) {
			if (DebugHelper.enableLog) {
                Debug.Log("Incoming FieldUnit : [" + bunit.jcvalue_.key + "] " + bunit.jcvalue_.nickname);
            }

			var buc = fu.unitObject.GetComponent<BattleUnitControl>();
			if (buc != null) {
				buc.ShowIncomingVisual();
			}
		}

        // 공정 항공을 사용했으니 응답 결과에서 공격 턴 순서 정보가 바뀌었을 것이다.
        // 이에 맞춰 현재 전투의 턴 순서 정보를 갱신해주어야 한다.
        Mode.CurrentCombat.Update(CombatSimulator.Instance.combat);

        // 현재 전투의 턴 순서 정보 갱신
        Mode.CurrentCombat.jvalue_.ResetBattleOrder();

        // Both the owning unit and the new combat unit are saved with VerifyHelper after the
        // combat state changes.
        VerifyHelper.SaveUnit(unit);
        VerifyHelper.SaveCombatUnit(playerUnit);

        yield return null;
    }

    private class FieldUnitCheckInfo {
        public FieldUnit fu;
        public bool isObstacle;
        public FieldUnitCheckInfo(FieldUnit _fu, bool _isObstacle) {
            fu = _fu;
            isObstacle = _isObstacle;
        }
    }

    /// <summary>
    /// Values are separate bits, so the composite members add up like a bitwise OR: DefaultAttack
    /// is 6, AreaAttack is 14, AreaHelp is 8.
    /// </summary>
    public enum SelectFlag {
        Enemy = 2,
        Obstacle = 4,
        Empty = 8,
        DefaultHelp = 0,
        AreaHelp = Empty,
        DefaultAttack = Enemy + Obstacle,
        AreaAttack = Enemy + Obstacle + Empty,
    }

    public enum STATE {
        INIT,
        ATTACK,
        DEFEND,
        DODGE,
        ITEM,
        ITEM_I,
        ITEM_II,
        INFO,
        PASS
    }

    /// <summary>
    /// States run in order: None, Select (UseDynamite), Used, Requesting, RequestOK or
    /// RequestCancel from the RPC, then DynamiteDone, which SetDynamiteMode(false) turns back into
    /// None.
    /// </summary>
    private enum DynamiteState {
        None,
        Select,
        Used,
        Requesting,
        RequestOK,
        RequestCancel,
        DynamiteDone,
    }

    /// <summary>
    /// CO_DetectMine moves this state through Requesting, then RequestOK or RequestCancel, then
    /// DetectDone.
    /// </summary>
    private enum MineDetectState {
        None,
        Select,
        Detecting,
        Requesting,
        RequestOK,
        RequestCancel,
        DetectDone,
    }
}
