/*
 * Plays back one already-resolved simple combat exchange on the battlefield as a Unity component.
 * Init stores the FightInfo; Start builds the DirectionInfo slots and launches CO_StartScene,
 * which prepares the battlefield and picks one of three playback coroutines: no attackers (tactic
 * or mine), no defenders (self action), or a normal attack with a counter. Each playback marks hit
 * tiles, starts per-target ProcessAction workers in parallel, joins them through localWaits, then
 * shows buffs, kills and the turn change, and ends with Fini and Destroy. Start reads info_
 * directly, so Init must run before Unity calls Start. Every delay is scaled by
 * ContentsValue.battleSpeed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightSceneSimpleNew : MonoBehaviour
{
	/// <summary>
	/// Per-tile callback from DoAttackArea. It receives the tile's field unit, its grid x and y,
	/// and the pattern's damage value, which is always at least 1 when this is called.
	/// </summary>
	public delegate void AttackAreaDelegate(FieldUnit fu, int x, int y, int damage);

	/// <summary>
	/// Picks which shared direction data key plays for a tactic or mine effect;
	/// GetDirection_AttackerUnitType turns it into the key string.
	/// </summary>
	private enum TacticEffectType
	{
		Bombing = 0,
		Heal = 1,
		Repair = 2,
		Mine = 3
	}

	/// <summary>
	/// Battlefield core script fetched in Start. If it is null, Start launches no playback and the
	/// component stays alive.
	/// </summary>
	private WarcloudBattlefield wbf_;

	public FightInfo info_;

	/// <summary>
	/// One DirectionInfo per defender slot, indexed by the idx given to ProcessAction, so workers
	/// running at the same time each drive their own DirectionModule.
	/// </summary>
	private List<DirectionInfo> mDirections;

	/// <summary>
	/// Join counter for parallel workers; only Count matters, never the stored values. A worker
	/// adds an entry when it starts and removes index 0 when it ends, and the playback coroutines
	/// poll until the list is empty.
	/// </summary>
	private List<int> localWaits = new List<int>();

	/// <summary>
	/// Lazily built static table from buff category to a display branch in Start_DisplayDamageText;
	/// it is shared by every instance once built.
	/// </summary>
	private static Dictionary<string, int> byx;

	/// <summary>
	/// Lazily built static table from buff category to the idle/no-idle result of CheckIdleAction.
	/// </summary>
	private static Dictionary<string, int> byy;

	private void Start()
	{
		wbf_ = WarcloudApp.BF.CoreScript;
		UT.CombatViewHelper.ShowCombatMenu(false);
		int defenderCount = info_.mDefenders.mFighters.Count;
		mDirections = new List<DirectionInfo>();
		// Mathf.Max keeps at least one slot, because ProcessNormalActions still starts
		// ProcessAction with idx 0 when there are no defenders. For example, 3 defenders give 3
		// slots and 0 defenders give 1.
		for (int i = Mathf.Max(1, defenderCount); i > 0; i--)
		{
			mDirections.Add(new DirectionInfo());
		}
		if (wbf_ != null)
		{
			StartCoroutine(CO_StartScene());
		}
	}

	private IEnumerator CO_StartScene()
	{
		if (info_ != null)
		{
			// Preparation is awaited so the camera focus and lattice fill below see the prepared
			// battlefield. It is skipped when info_ is null.
			yield return StartCoroutine(wbf_.CO_FightSimple_Prepare(info_));
		}
		// C# forbids a yield return inside a try that has a catch, so the chosen playback
		// coroutine is started without being awaited.
		try
		{
			if (info_ != null && info_.mAttackers != null && info_.mAttackers.mFighters != null && info_.mAttackers.mFighters.Count > 0 && info_.mAttackers.mFighters[0].FUnit != null && info_.mAttackers.mFighters[0].FUnit.latticeObject != null)
			{
				Util.FocusBattleUnit(info_.mAttackers.mFighters[0].FUnit.latticeObject);
			}
			wbf_.UpdateLattice_FillBlank();
			int attackerCount = 0;
			int defenderCount = 0;
			if (info_ != null && info_.mAttackers != null && info_.mAttackers.mFighters != null)
			{
				attackerCount = info_.mAttackers.mFighters.Count;
			}
			if (info_ != null && info_.mDefenders != null && info_.mDefenders.mFighters != null)
			{
				defenderCount = info_.mDefenders.mFighters.Count;
			}
			// An attacker's action of "attack" with zero defenders does not take the no-defender
			// path; it reaches ProcessNormalActions, which plays against the hit_pos field
			// instead.
			if (attackerCount <= 0)
			{
				StartCoroutine(ProcessNoneAttackerActions());
			}
			else if (defenderCount <= 0 && info_ != null && info_.history_ != null && info_.history_.attacker != null && info_.history_.attacker._action != "attack")
			{
				StartCoroutine(ProcessNoneDefenderActions());
			}
			else
			{
				StartCoroutine(ProcessNormalActions());
			}
		}
		catch (Exception ex)
		{
			// The flag and the error report cover only this synchronous startup; failures inside
			// the started playback are handled there.
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
	}

	private void OnDestroy()
	{
		if (mDirections != null)
		{
			mDirections.Clear();
		}
	}

	/// <summary>
	/// Runs only when the turn changed and the combat is not yet won or lost. It plays the start
	/// scene for the next turn number and polls every 0.05 × battleSpeed seconds until the scene
	/// callback clears waitScene.
	/// </summary>
	private IEnumerator CheckTurn(FightInfo _info)
	{
		if (_info.TurnChange_ && !Mode.CurrentCombat.IsWinLose())
		{
			bool waitScene = true;
			WDirection.TurnStart_Scene(_info.history_.turn + 1, false, delegate
			{
				waitScene = false;
			});
			while (waitScene)
			{
				yield return new WaitForSeconds(0.05f * ContentsValue.battleSpeed);
			}
		}
	}

	/// <summary>
	/// Playback for a tactic or mine with no attacking unit. It marks hit tiles through the
	/// tactic/mine branch of Start_PreAttack, then starts a ProcessAction with f1 null for each
	/// defender, which routes to Start_Tactic or Start_Mine.
	/// </summary>
	public IEnumerator ProcessNoneAttackerActions()
	{
		if (0 < info_.mDefenders.mFighters.Count)
		{
			Util.FitBattleCameraZoom(info_.mDefenders.mFighters[0].FUnit.unitObject, info_.mDefenders.mFighters[0].FUnit.unitObject);
		}
		if (info_ != null && info_.events_ != null)
		{
			yield return Util.StartCoroutine(CheckApplyBuff());
		}
		yield return Util.StartCoroutine(Start_PreAttack(null, info_.mDefenders.mFighters));
		int idx = 0;
		if (info_.mDefenders.mFighters.Count > 0)
		{
			foreach (Fighter f in info_.mDefenders.mFighters)
			{
				if (idx == 0)
				{
					Util.FocusBattleUnit(f.FUnit.latticeObject);
				}
				// currentIdx picks this defender's DirectionInfo slot; the first defender uses
				// slot 0.
				int currentIdx = idx;
				idx = currentIdx + 1;
				Util.StartCoroutine(ProcessAction(currentIdx, null, f, false, false, idx != 0));
				// Staggers the workers' start times: at battleSpeed 1 with 3 defenders, the third
				// worker starts 0.2 s after the first.
				yield return new WaitForSeconds(0.1f * ContentsValue.battleSpeed);
			}
		}
		// Joins every ProcessAction and ShowEmptyTileAttack worker before the lattice is restored.
		while (0 < localWaits.Count)
		{
			yield return null;
		}
		try
		{
			// Failures here are only logged and do not set fightSceneErrorOccurred, unlike the
			// same step in ProcessNormalActions.
			wbf_.UpdateLattice_FillBlank(false);
			wbf_.fieldMgr.HideAllTileMark();
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		yield return Util.StartCoroutine(CheckWounded(info_.events_.dropweapon_events_, info_.events_.killreward_events_));
		yield return Util.StartCoroutine(CheckTurn(info_));
		// Fini reports completion to the battlefield, so it has to run before the component
		// destroys itself.
		Fini();
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Playback when the single attacker acts on itself (stance, buff or pass) with no defender
	/// list to animate; it uses only the first attacker.
	/// </summary>
	public IEnumerator ProcessNoneDefenderActions()
	{
		Fighter fi = info_.mAttackers.mFighters[0];
		bool waitSecond = true;
		// A defense or dodge stance refreshes the status and skips the closing 0.25 s pause. A
		// buff action refreshes the status but keeps the pause.
		if ("defense" == fi.HUnit.stance || "dodge" == fi.HUnit.stance)
		{
			wbf_.RefreshBattleUnitStatus_InFight(fi, fi);
			waitSecond = false;
		}
		else if ("buff" == fi.HUnit._action)
		{
			wbf_.RefreshBattleUnitStatus_InFight(fi, fi);
		}
		// When the opponent acts first, SelectAIAttack is awaited for each defender in order.
		if (!info_.MyUnitFirst_)
		{
			JsonCombatUnit ju = info_.history_.attacker;
			if (!string.IsNullOrEmpty(ju._action))
			{
				Fighter attacker = info_.mAttackers.mFighters[0];
				foreach (Fighter defender in info_.mDefenders.mFighters)
				{
					yield return Util.StartCoroutine(SelectAIAttack(attacker, defender));
				}
			}
		}
		if (info_ != null && info_.events_ != null)
		{
			yield return Util.StartCoroutine(CheckUpdateAttackerBuff());
		}
		if (fi.FUnit != null && "pass" == fi.HUnit._action)
		{
			// Heal amount is the current hp minus the hp_prev that Fini stored after the previous
			// fight. For example, hp 80 and hp_prev 65 show 15 in green; zero or a loss shows
			// nothing.
			int healed_hp = fi.hp - fi.FUnit.hp_prev;
			if (healed_hp > 0)
			{
				string healText = string.Format(LangConf.GetText("battle-action-healed"), healed_hp);
				fi.FUnit.ShowCommand(healText, Util.Green);
			}
		}
		if (waitSecond)
		{
			yield return new WaitForSeconds(0.25f * ContentsValue.battleSpeed);
		}
		fi.UpdateFuryText();
		if (info_ != null && info_.events_ != null)
		{
			yield return Util.StartCoroutine(CheckApplyBuff());
			yield return Util.StartCoroutine(CheckWounded(info_.events_.dropweapon_events_, info_.events_.killreward_events_));
		}
		yield return Util.StartCoroutine(CheckTurn(info_));
		Fini();
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Worker for one actor/target pair, started without being awaited. With an actor, it shows the
	/// action text and then either pauses before the damage text (pass/disable), forces idle (see
	/// CheckIdleAction), or runs the full attack direction on slot idx. Without an actor, it plays
	/// the history's tactic, or else its mine. _inverse flips the sides, _counter marks a counter
	/// attack and _noattack leaves the attacker out of the direction.
	/// </summary>
	public IEnumerator ProcessAction(int idx, Fighter f1, Fighter f2, bool _inverse, bool _counter, bool _noattack)
	{
		DirectionInfo di = mDirections[idx];
		// Registers before any delay, so a waiter polling localWaits already sees this worker
		// during its initial wait.
		localWaits.Add(0);
		if (f2 != null && f2.HUnit != null && f2.HUnit._delay > 0f)
		{
			// Per-target delay taken from history, in seconds; unlike the other waits it is not
			// scaled by battleSpeed.
			yield return new WaitForSeconds(f2.HUnit._delay);
		}
		if (f1 != null)
		{
			if (f1 == null || f1.HUnit == null)
			{
				UnityEngine.Debug.DebugBreak();
			}
			if (f1.HUnit == null)
			{
				if (DebugHelper.enableLog)
				{
					UnityEngine.Debug.LogError("Attacker is not Unit! ");
				}
			}
			else if (!string.IsNullOrEmpty(f1.HUnit._action))
			{
				yield return Util.StartCoroutine(Start_DisplayActionText(f1, f2, _counter));
				if ("pass" == f1.HUnit._action || "disable" == f1.HUnit._action)
				{
					yield return new WaitForSeconds(0.3f * ContentsValue.battleSpeed);
					yield return Util.StartCoroutine(Start_DisplayDamageText(f1, f2));
				}
				else if (f2 != null && CheckIdleAction(f1.HUnit, f2.HUnit))
				{
					yield return Util.StartCoroutine(ForcedIdleAction(f1.FUnit));
					yield return Util.StartCoroutine(Start_DisplayDamageText(f1, f2));
				}
				else
				{
					yield return Util.StartCoroutine(Start_Attack(di, f1, f2, _inverse, _noattack));
				}
			}
		}
		else if (!string.IsNullOrEmpty(info_.history_.tactic))
		{
			yield return Util.StartCoroutine(Start_Tactic(di, info_.history_.tactic, f2, _inverse));
			yield return Util.StartCoroutine(Start_DisplayTacticDamageText(f2));
		}
		else if (!string.IsNullOrEmpty(info_.history_.mine))
		{
			yield return Util.StartCoroutine(Start_Mine(di, info_.history_.mine, f2, _inverse));
			yield return Util.StartCoroutine(Start_DisplayTacticDamageText(f2));
		}
		// Removes index 0 rather than its own entry; this is enough because the entries are
		// interchangeable and only the count is read.
		localWaits.RemoveAt(0);
	}

	/// <summary>
	/// Only for attackers whose unit type id ends with "-dora". It starts the bombardment visual on
	/// the attacker's control, aimed at the field under history hit_pos, and does nothing when no
	/// field lies there.
	/// </summary>
	private void AttackRailwayGun(Fighter f1)
	{
		if (f1 != null && f1.FUnit != null && f1.FUnit.bunit != null && f1.FUnit.bunit.Type.id_.EndsWith("-dora"))
		{
			JsonPosition hit_pos = info_.history_.hit_pos;
			FieldUnit jsonField = wbf_.GetJsonField(hit_pos.x, hit_pos.y);
			if (jsonField != null)
			{
				BattleUnitControl component = f1.FUnit.unitObject.GetComponent<BattleUnitControl>();
				if (component != null)
				{
					component.StartCoroutine(component.CO_DoraBombVisual(jsonField.latticeObject));
				}
			}
		}
	}

	/// <summary>
	/// Main playback when an attacking unit exists. The phases are: camera fit, status reset,
	/// attacker fire DOT, hit tile marks, concurrent attacks per defender, join, buffs, one counter
	/// action, join, cleanup, kills, level-ups, turn check, Fini. Each synchronous phase has its
	/// own try/catch that flags and reports the error, so the later phases still run.
	/// </summary>
	public IEnumerator ProcessNormalActions()
	{
		Fighter f1 = null;
		try
		{
			f1 = info_.mAttackers.mFighters[0];
			if (info_.mDefenders.mFighters.Count > 0)
			{
				// Finds the defender farthest from the attacker by squared distance, which keeps
				// the same order as true distance without a square root. Because the comparison is
				// strict, ties keep the earlier defender: squared distances 4, 9, 9 pick the
				// second.
				UnityEngine.Vector3 basePos = f1.FUnit.latticeObject.transform.position;
				FieldUnit farFU = null;
				float maxSqrDist = 0f;
				foreach (Fighter defender in info_.mDefenders.mFighters)
				{
					UnityEngine.Vector3 position = defender.FUnit.latticeObject.transform.position;
					float sqrMagnitude = (basePos - position).sqrMagnitude;
					if (farFU == null || sqrMagnitude > maxSqrDist)
					{
						farFU = defender.FUnit;
						maxSqrDist = sqrMagnitude;
					}
				}
				Util.FitBattleCameraZoom(f1.FUnit.unitObject, farFU.unitObject);
			}
		}
		catch (Exception ex)
		{
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		try
		{
			wbf_.ResetBattleUnitStatus_InFight(f1);
		}
		catch (Exception ex)
		{
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		if (info_ != null && info_.events_ != null)
		{
			yield return Util.StartCoroutine(CheckUpdateAttackerBuff());
			// Ensures no tracked worker is still running before the tile marks start.
			while (0 < localWaits.Count)
			{
				yield return null;
			}
		}
		if (info_ != null && info_.mAttackers != null && info_.mDefenders != null)
		{
			yield return Util.StartCoroutine(Start_PreAttack(info_.mAttackers.mFighters, info_.mDefenders.mFighters));
		}
		int idx = 0;
		try
		{
			// The railway gun visual starts before the defender actions, so it overlaps them.
			AttackRailwayGun(f1);
			if (info_.mDefenders.mFighters.Count > 0)
			{
				foreach (Fighter defender in info_.mDefenders.mFighters)
				{
					if (idx == 0)
					{
						Util.FocusBattleUnit(defender.FUnit.latticeObject);
					}
					// inverse is true when the attacking side is not the local player's. Only slot
					// 0 gets noattack false, so the attacker's animation plays once while the
					// other slots show only target effects.
					Util.StartCoroutine(ProcessAction(idx, f1, defender, !info_.mAttackers.mIsMine, false, idx != 0));
					idx++;
				}
			}
			else
			{
				// With no defender, one action runs with a null target, and Start_Attack resolves
				// the target field from hit_pos.
				Util.StartCoroutine(ProcessAction(idx, f1, null, !info_.mAttackers.mIsMine, false, idx != 0));
			}
		}
		catch (Exception ex)
		{
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		while (0 < localWaits.Count)
		{
			yield return null;
		}
		if (info_ != null && info_.events_ != null)
		{
			yield return Util.StartCoroutine(CheckApplyBuff());
		}
		f1.UpdateFuryText();
		try
		{
			// Resets command text and idle animation between the attack phase and the counter
			// phase.
			Clear(f1);
			foreach (Fighter defender in info_.mDefenders.mFighters)
			{
				Clear(defender);
			}
		}
		catch (Exception ex)
		{
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		try
		{
			// Counter phase. It takes the first defender or, if that one has no action, the first
			// defender that has one; if none has an action, it stays with the first. No counter
			// plays when that defender shares the attacker's key.
			if (info_ != null && info_.mDefenders != null && info_.mDefenders.mFighters != null && info_.mDefenders.mFighters.Count > 0)
			{
				idx = 0;
				Fighter f2_first = info_.mDefenders.mFighters[0];
				if (f2_first.HUnit != null)
				{
					if (string.IsNullOrEmpty(f2_first.HUnit._action))
					{
						foreach (Fighter defender in info_.mDefenders.mFighters)
						{
							if (defender.HUnit != null && !string.IsNullOrEmpty(defender.HUnit._action))
							{
								f2_first = defender;
								break;
							}
						}
					}
					if (f2_first.HUnit != null && f1.HUnit.key != f2_first.HUnit.key)
					{
						if (!string.IsNullOrEmpty(f2_first.HUnit._action))
						{
							// The camera returns to the attacker only when the counter actor
							// actually has an action to show.
							Util.FocusBattleUnit(f1.FUnit.latticeObject);
						}
						// Runs in slot 0 with _counter true, so an "attack" action shows the
						// counter_attack mark, and noattack is false so the defender's own attack
						// animation plays.
						Util.StartCoroutine(ProcessAction(idx, f2_first, f1, !info_.mDefenders.mIsMine, true, idx != 0));
						idx++;
					}
				}
			}
		}
		catch (Exception ex)
		{
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		while (0 < localWaits.Count)
		{
			yield return null;
		}
		try
		{
			// Final cleanup of every fighter on both sides after the counter phase has joined.
			Clear(f1);
			foreach (Fighter defender in info_.mDefenders.mFighters)
			{
				Clear(defender);
			}
			Clear(f1);
			foreach (Fighter attacker in info_.mAttackers.mFighters)
			{
				Clear(attacker);
			}
		}
		catch (Exception ex)
		{
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		try
		{
			wbf_.UpdateLattice_FillBlank(false);
			wbf_.fieldMgr.HideAllTileMark();
		}
		catch (Exception ex)
		{
			wbf_.fightSceneErrorOccurred = true;
			BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		if (info_ != null && info_.events_ != null)
		{
			yield return Util.StartCoroutine(CheckWounded(info_.events_.dropweapon_events_, info_.events_.killreward_events_));
		}
		// Level-up events are matched only against the local player's side: the attackers when
		// MyUnitFirst_ is set, otherwise the defenders.
		List<Fighter> myFighters = (!info_.MyUnitFirst_) ? info_.mDefenders.mFighters : info_.mAttackers.mFighters;
		foreach (JsonEventUnitLevelUp ld in info_.events_.unitlevelup_events_)
		{
			try
			{
				Fighter myFighter = null;
				foreach (Fighter fighter in myFighters)
				{
					if (fighter.FUnit != null && fighter.FUnit.bunit != null && fighter.FUnit.bunit.jcvalue_ != null && fighter.FUnit.bunit.jcvalue_.key == ld.key)
					{
						myFighter = fighter;
						break;
					}
				}
				if (myFighter == null)
				{
					// An unmatched event skips the 0.8 s pause below as well, because continue
					// bypasses the rest of the loop body.
					continue;
				}
				myFighter.FUnit.ShowCommand(LangConf.GetText("battle-result-levelup"), Util.Green);
				BattleUnitControl buc = myFighter.FUnit.unitObject.GetComponent<BattleUnitControl>();
				if (buc != null)
				{
					buc.ShowLevelUpVisual();
				}
			}
			catch (Exception ex)
			{
				wbf_.fightSceneErrorOccurred = true;
				BaseExternalAPICaller.CallFlurryError("FightSceneSimpleNew", ex.ToString(), "EXCEPTION");
				if (DebugHelper.enableLog)
				{
					UnityEngine.Debug.LogWarning(ex);
				}
			}
			yield return new WaitForSeconds(0.8f * ContentsValue.battleSpeed);
		}
		yield return new WaitForSeconds(0.05f * ContentsValue.battleSpeed);
		yield return Util.StartCoroutine(CheckTurn(info_));
		Fini();
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Must be called before Unity runs Start, which reads info_ without a null check.
	/// </summary>
	public void Init(FightInfo _info)
	{
		info_ = _info;
	}

	/// <summary>
	/// Copies every fighter's hp into FUnit.hp_prev, the baseline that later heal texts subtract
	/// from, then reports the finished fight. An exception is only logged and skips
	/// FightSimple_Complete.
	/// </summary>
	private void Fini()
	{
		try
		{
			foreach (Fighter mFighter in info_.mAttackers.mFighters)
			{
				mFighter.FUnit.hp_prev = mFighter.hp;
			}
			foreach (Fighter mFighter2 in info_.mDefenders.mFighters)
			{
				mFighter2.FUnit.hp_prev = mFighter2.hp;
			}
			wbf_.FightSimple_Complete(info_);
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
	}

	/// <summary>
	/// Clears the actor's old text. A defense or dodge stance refreshes status at once. Otherwise,
	/// after one frame: buff refreshes status, disable shows nothing, attack shows only the counter
	/// mark when _counter is set, and any other action shows the text for key "battle-action-" +
	/// action (for example battle-action-heal).
	/// </summary>
	private IEnumerator Start_DisplayActionText(Fighter fi1, Fighter fi2, bool _counter)
	{
		fi1.FUnit.ClearCommand();
		if ("defense" == fi1.HUnit.stance || "dodge" == fi1.HUnit.stance)
		{
			wbf_.RefreshBattleUnitStatus_InFight(fi1, fi2);
		}
		else
		{
			yield return null;
			if (string.IsNullOrEmpty(fi1.HUnit._action))
			{
				if (DebugHelper.enableLog)
				{
					UnityEngine.Debug.LogError("No Action Text - action null");
				}
			}
			else if ("buff" == fi1.HUnit._action)
			{
				wbf_.RefreshBattleUnitStatus_InFight(fi1, fi2);
			}
			else if (!("disable" == fi1.HUnit._action))
			{
				if ("attack" == fi1.HUnit._action)
				{
					if (_counter)
					{
						fi1.FUnit.ShowBattleMark("counter_attack");
					}
				}
				else
				{
					fi1.FUnit.ShowCommand(LangConf.GetText("battle-action-" + fi1.HUnit._action));
				}
			}
		}
	}

	/// <summary>
	/// Waits until the earlier of the offense effect or the defense reaching 30 % of its length,
	/// then starts the damage text without waiting on it. Example: offense start 0.5 and total 1.0
	/// give 0.8; defense start 0.6 and total 0.5 give 0.75; the wait is 0.75 × battleSpeed.
	/// </summary>
	private IEnumerator WaitFor_DisplayDamageText(Fighter f1, Fighter f2, JDirectionData jd)
	{
		float offenseTime = jd.offense_effect_start + jd.offense_effect_total * 0.3f;
		float defenseTime = jd.defense_start + jd.defense_total * 0.3f;
		float waitTime = Mathf.Min(offenseTime, defenseTime);
		yield return new WaitForSeconds(waitTime * ContentsValue.battleSpeed);
		Util.StartCoroutine(Start_DisplayDamageText(f1, f2));
	}

	/// <summary>
	/// Shows the result on the target. It does nothing without a target field unit, and after
	/// clearing the target's text it shows nothing when the actor is in a defense or dodge stance.
	/// Otherwise it branches on the action, then refreshes the hp and fury texts.
	/// </summary>
	private IEnumerator Start_DisplayDamageText(Fighter fi1, Fighter fi2)
	{
		if (fi2 == null || fi2.FUnit == null)
		{
			yield break;
		}
		fi2.FUnit.ClearCommand();
		if ("defense" == fi1.HUnit.stance || "dodge" == fi1.HUnit.stance)
		{
			yield break;
		}
		string action = fi1.HUnit._action;
		if ("buff" == action)
		{
			// The buff heal amount uses combat_hp as its baseline, while the heal/repair branch
			// below uses hp_prev.
			int healed_hp = fi2.hp - fi2.combat_hp;
			// The buff category depends on whether the attacker's fury was active in this
			// exchange.
			string buff = fi1.FUnit.bunit.Type.jvalue_.GetBuffCategory(info_.history_.attackerFury);
			string text = buff;
			if (text != null)
			{
				Dictionary<string, int> dictionary = byx;
				if (dictionary == null)
				{
					dictionary = new Dictionary<string, int>(8);
					dictionary.Add("dot", 0);
					dictionary.Add("heal", 1);
					dictionary.Add("repair", 1);
					dictionary.Add("invincible", 2);
					dictionary.Add("confusion", 2);
					dictionary.Add("evade", 2);
					dictionary.Add("hit", 2);
					dictionary.Add("damage", 2);
					byx = dictionary;
				}
				int value;
				if (dictionary.TryGetValue(text, out value))
				{
					// Branch 0 (dot) appends damage_taken, branch 1 (heal, repair) appends the
					// healed amount, and branch 2 shows the label alone unless the hit was a miss.
					// Categories missing from the table show nothing.
					switch (value)
					{
					case 0:
						fi2.FUnit.ShowCommand(LangConf.GetText("text_battle_deaction_" + buff) + " " + fi2.damage_taken);
						break;
					case 1:
						fi2.FUnit.ShowCommand(LangConf.GetText("text_battle_deaction_" + buff) + " " + healed_hp);
						break;
					case 2:
						if (fi2.hit != "miss")
						{
							fi2.FUnit.ShowCommand(LangConf.GetText("text_battle_deaction_" + buff));
						}
						break;
					}
				}
			}
		}
		else if ("heal" == action || "repair" == action)
		{
			if ("healed" == fi2.hit)
			{
				int curr = fi2.hp;
				int hp_prev = fi2.FUnit.hp_prev;
				int hp_healed = curr - hp_prev;
				string actionText = string.Format(LangConf.GetText("battle-action-" + fi2.hit), hp_healed);
				fi2.FUnit.ShowCommand(actionText, Util.Green);
			}
			else if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogError("No Action Text - action heal - hit not healed");
			}
		}
		else if ("attack" == action)
		{
			bool isPinpoint = false;
			Color color = Util.Red;
			string fmtAction = null;
			// A pinpoint fury buff replaces the hit and critical text keys with
			// battle-action-pinpoint and switches to orange color and style.
			if (info_.history_.attackerFury && fi1 != null && fi1.FUnit != null && fi1.FUnit.bunit != null && fi1.FUnit.bunit.Type.jvalue_.fury_buff_category == "pinpoint")
			{
				fmtAction = "battle-action-pinpoint";
				color = Util.Orange;
				isPinpoint = true;
			}
			if ("hit" == fi2.hit)
			{
				string langKey = (!string.IsNullOrEmpty(fmtAction)) ? fmtAction : "battle-action-hit";
				string strHit = LangConf.GetText(langKey);
				_BattleText.Style style = ((!isPinpoint) ? _BattleText.Style.Normal : _BattleText.Style.Orange);
				// damage_taken is passed negated to the format, so a damage of 30 is formatted as
				// -30.
				fi2.FUnit.ShowCommand(string.Format(strHit, -fi2.damage_taken), color, style);
			}
			else if ("critical" == fi2.hit)
			{
				string langKey = (!string.IsNullOrEmpty(fmtAction)) ? fmtAction : "battle-action-critical";
				string strCriticalHit = string.Format(LangConf.GetText(langKey), -fi2.damage_taken);
				_BattleText.Style style = ((!isPinpoint) ? _BattleText.Style.Critical : _BattleText.Style.OrangeCritical);
				fi2.FUnit.ShowCommand(strCriticalHit, color, style);
			}
			else if (!("miss" == fi2.hit))
			{
				// A hit value that is neither hit, critical nor miss is logged only for units
				// outside a bunker.
				if (!fi2.FUnit.isInBunker && DebugHelper.enableLog)
				{
					UnityEngine.Debug.LogError("No Action Text - action attack - hit not defined : " + fi2.hit);
				}
			}
		}
		else if (!("disable" == action) && DebugHelper.enableLog)
		{
			UnityEngine.Debug.LogError("No Action Text - action not defined : [" + action + "]");
		}
		fi2.UpdateHpText();
		fi2.UpdateFuryText();
	}

	/// <summary>
	/// Result text for a tactic or mine target. Hit and any unrecognised value use the red hit
	/// text, critical uses the critical style, and healed or repair shows the absolute damage_taken
	/// as a heal, so -25 shows 25. It then pauses 0.15 × battleSpeed.
	/// </summary>
	private IEnumerator Start_DisplayTacticDamageText(Fighter fi2)
	{
		if ("hit" == fi2.hit)
		{
			string strHit = LangConf.GetText("battle-action-hit");
			fi2.FUnit.ShowCommand(string.Format(strHit, -fi2.damage_taken), Util.Red);
		}
		else if ("critical" == fi2.hit)
		{
			string strCriticalHit = string.Format(LangConf.GetText("battle-action-critical"), -fi2.damage_taken);
			fi2.FUnit.ShowCommand(strCriticalHit, Util.Red, _BattleText.Style.Critical);
		}
		else if ("healed" == fi2.hit || "repair" == fi2.hit)
		{
			int healed_hp = Mathf.Abs(fi2.damage_taken);
			fi2.FUnit.ShowCommand(LangConf.GetText("text_battle_deaction_heal") + " " + healed_hp);
		}
		else
		{
			string strHit = LangConf.GetText("battle-action-hit");
			fi2.FUnit.ShowCommand(string.Format(strHit, -fi2.damage_taken), Util.Red);
		}
		fi2.UpdateHpText();
		fi2.UpdateFuryText();
		yield return new WaitForSeconds(0.15f * ContentsValue.battleSpeed);
	}

	/// <summary>
	/// Looks up the attacker's damage pattern by its unit_type in meta and uses the attacker's
	/// facing direction. Tiles the attacker itself occupies are excluded; a field unit without
	/// bunit does nothing.
	/// </summary>
	private void DoAttackArea(FieldUnit attackerFU, JsonPosition basisPos, AttackAreaDelegate aaDelegate)
	{
		if (attackerFU.bunit != null)
		{
			JsonUnitType jsonUnitType = Mode.meta.unitTypes[attackerFU.bunit.jcvalue_.unit_type];
			DoAttackArea(basisPos, jsonUnitType.damage_pattern, attackerFU.area_.direction, attackerFU.bunit.lattices, aaDelegate);
		}
	}

	/// <summary>
	/// Walks the pattern around the basis position and calls the delegate only for cells with
	/// damage ≥ 1 that map to a field unit not in exceptFU. A null exceptFU excludes nothing, and
	/// tactics and mines pass direction -1.
	/// </summary>
	private void DoAttackArea(JsonPosition basisPos, int[,] damage_pattern, int direction, List<FieldUnit> exceptFU, AttackAreaDelegate aaDelegate)
	{
		Util.ForeachDamagePattern(damage_pattern, basisPos.x, basisPos.y, direction, delegate(int x, int y, int damage)
		{
			if (damage >= 1)
			{
				FieldUnit jsonField = wbf_.GetJsonField(x, y);
				if (jsonField != null && ((exceptFU == null) || !exceptFU.Contains(jsonField)))
				{
					aaDelegate(jsonField, x, y, damage);
				}
			}
		});
	}

	/// <summary>
	/// True when the tile's unit or obstacle key appears among the history's defenders or
	/// obstacles, so the tile already gets its own direction. Empty tiles always give false.
	/// </summary>
	private bool IsExistDefenderAction(FieldUnit fu)
	{
		if (fu.isEmpty)
		{
			return false;
		}
		if (info_.history_.defenders != null && fu.bunit != null)
		{
			string key = fu.bunit.jcvalue_.key;
			foreach (JsonCombatUnit defender in info_.history_.defenders)
			{
				if (defender.key == key)
				{
					return true;
				}
			}
		}
		if (info_.history_.obstacles != null && fu.obstacle_ != null)
		{
			string key = fu.obstacle_.key;
			foreach (JsonCombatObstacle obstacle in info_.history_.obstacles)
			{
				if (obstacle.key == key)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Plays a generic impact on a tile hit by the area but not animated elsewhere. Attackers that
	/// are rifle infantry skip it entirely and never register in localWaits. After 0.1 + extraDelay
	/// seconds (scaled), tiles with their own defender action are left alone.
	/// </summary>
	private IEnumerator ShowEmptyTileAttack(FieldUnit fu, BattleUnit attacker, float extraDelay)
	{
		if (attacker != null && attacker.Type.category_ == "infantry" && attacker.Type.jvalue_.damage_type == "rifle")
		{
			yield break;
		}
		localWaits.Add(0);
		yield return new WaitForSeconds((0.1f + extraDelay) * ContentsValue.battleSpeed);
		if (!IsExistDefenderAction(fu))
		{
			string attackerUnitType = "infantry";
			string targetCategory;
			if (attacker == null)
			{
				string tacticID = info_.history_.tactic;
				string mineID = info_.history_.mine;
				if (!string.IsNullOrEmpty(tacticID))
				{
					JsonTacticType jtt;
					if (Mode.meta.tacticTypes.TryGetValue(tacticID, out jtt))
					{
						TacticEffectType etype = GetTacticEffectType(jtt);
						attackerUnitType = GetDirection_AttackerUnitType(etype);
					}
				}
				else if (!string.IsNullOrEmpty(mineID))
				{
					JsonCombatObstacleType obsType;
					if (Mode.meta.combatObstacleTypes.TryGetValue(mineID, out obsType))
					{
						TacticEffectType etype = TacticEffectType.Mine;
						attackerUnitType = GetDirection_AttackerUnitType(etype);
					}
				}
				else
				{
					// Fallback when neither a tactic nor a mine is set: nationality "us" uses the
					// m4-sherman direction, any other uses tiger.
					attackerUnitType = (("us" != Mode.nationality) ? "tiger" : "m4-sherman");
				}
				targetCategory = "infantry";
			}
			else
			{
				attackerUnitType = attacker.Type.id_;
				targetCategory = "infantry";
			}
			bool hasDamage = false;
			// The target category is always infantry and hasDamage is false; inverse is set when
			// the tile is not an enemy's.
			bool inverse = !fu.isEnemy;
			DirectionModule dm = new DirectionModule();
			dm.ResetUnitCategory(targetCategory);
			dm.ResetJValue(WDirection.GetData(attackerUnitType));
			dm.ResetHistory(null, null);
			dm.ResetObjects(null, fu, hasDamage, inverse);
			yield return Util.StartCoroutine(dm.Simulate());
		}
		localWaits.RemoveAt(0);
	}

	/// <summary>
	/// Only the "fire" category plays anything: the crocodile direction on the unit, the text
	/// scheduled at the same 30 % timing as WaitFor_DisplayDamageText, and the DOT sound. Other
	/// categories only register and unregister in localWaits.
	/// </summary>
	private IEnumerator ShowUpdateBuff(FieldUnit fu, string buffCategory, string damageText)
	{
		localWaits.Add(0);
		if (buffCategory == "fire")
		{
			string targetCategory = "infantry";
			string attackerUnitType = "crocodile";
			if (fu.bunit != null)
			{
				targetCategory = fu.bunit.Type.category_;
			}
			bool hasDamage = false;
			bool inverse = !fu.isEnemy;
			JDirectionData jd = WDirection.GetData(attackerUnitType);
			DirectionModule dm = new DirectionModule();
			dm.ResetUnitCategory(targetCategory);
			dm.ResetJValue(jd);
			dm.ResetHistory(null, null);
			dm.ResetObjects(null, fu, hasDamage, inverse);
			float offenseTime = jd.offense_effect_start + jd.offense_effect_total * 0.3f;
			float defenseTime = jd.defense_start + jd.defense_total * 0.3f;
			float waitTime = Mathf.Min(offenseTime, defenseTime);
			StartCoroutine(ShowUpdateBuffText(fu, damageText, waitTime));
			SFXTable.Play(SFX.FIRE_DOT_DAMAGE);
			yield return Util.StartCoroutine(dm.Simulate());
		}
		localWaits.RemoveAt(0);
	}

	/// <summary>
	/// Marks the tiles a hit will reach and starts an empty-tile impact for each. With attackers it
	/// uses the first attacker's pattern around hit_pos; without them, the history's tactic (taking
	/// priority) or mine. Tiles on the other half of the field are skipped.
	/// </summary>
	private IEnumerator Start_PreAttack(List<Fighter> _attackers, List<Fighter> _defenders)
	{
		if (_attackers != null && 0 < _attackers.Count)
		{
			try
			{
				FieldUnit attacker = _attackers[0].FUnit;
				if (attacker.bunit != null)
				{
					int centerX = wbf_.fieldMgr.areaWidth;
					bool isAttack = _attackers[0].HUnit._action == "attack";
					JsonPosition basisPos = info_.history_.hit_pos;
					bool ignoreSplashDamageByWall = attacker.damage_type != "railway howitzer";
					DoAttackArea(attacker, basisPos, delegate(FieldUnit fu, int x, int y, int damage)
					{
						// The field halves split at areaWidth. With areaWidth 5, a basis at x 2
						// skips tiles with x ≥ 5, and a basis at x 6 skips tiles with x < 5.
						if ((basisPos.x < centerX && x >= centerX) || (basisPos.x >= centerX && x < centerX))
						{
							return;
						}
						// This reduces to: railway howitzers ignore walls, and every other damage
						// type needs IsProtectByWall to be false.
						if (!ignoreSplashDamageByWall || (ignoreSplashDamageByWall && !wbf_.fieldMgr.IsProtectByWall(basisPos.x, basisPos.y, x, y)))
						{
							float delay = 0f;
							if (attacker.bunit.Type.jvalue_.buff_category == "fire")
							{
								float delayStep = 0.075f;
								// Fire-buff attackers ripple outward at 0.075 s per tile. For a
								// left-area attacker with basis (3,2) and tile (5,4): distX = 5 -
								// 3 = 2 and distY = 2, giving a delay of 0.3. Tiles behind the
								// basis get distX 0.
								int distY = Mathf.Abs(y - basisPos.y);
								if (attacker.isLeftArea)
								{
									int distX = Mathf.Max(x, basisPos.x) - basisPos.x;
									delay = (distX + distY) * delayStep;
								}
								else
								{
									int distX = basisPos.x - Mathf.Min(x, basisPos.x);
									delay = (distX + distY) * delayStep;
								}
							}
							wbf_.fieldMgr.ShowHitTargetTile(fu, damage, isAttack);
							StartCoroutine(ShowEmptyTileAttack(fu, attacker.bunit, delay));
						}
					});
				}
				// Range(0,100) on ints returns 0 to 99, so the combat voice plays on 10 of those
				// 100 values.
				if (UnityEngine.Random.Range(0, 100) < 10)
				{
					UnitSoundTable.GetCombatSound(attacker.bunit.IsFemale()).PlaySFX(attacker.unitObject);
				}
				bool atFirst = true;
				// Only the first defender is used, and the target selection lattice is shown only
				// for attackers that are not area attackers.
				foreach (Fighter defender in _defenders)
				{
					if (atFirst)
					{
						atFirst = false;
						if (!attacker.isAreaAttacker && defender.FUnit != null)
						{
							wbf_.UpdateLattice_TargetSelected(attacker, defender.FUnit, info_.history_.attackerFury);
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					UnityEngine.Debug.LogWarning(ex);
				}
			}
			yield return new WaitForSeconds(0.05f * ContentsValue.battleSpeed);
		}
		else
		{
			string tacticID = info_.history_.tactic;
			string mineID = info_.history_.mine;
			if (!string.IsNullOrEmpty(tacticID))
			{
				JsonTacticType jtt;
				if (Mode.meta.tacticTypes.TryGetValue(tacticID, out jtt))
				{
					JsonPosition basisPos = info_.history_.hit_pos;
					int centerX = wbf_.fieldMgr.areaWidth;
					int tacticDirection = -1;
					// Healing tactics pass isAttack false, which changes the hit tile mark.
					bool isAttack = !jtt.is_healing;
					bool ignoreSplashDamageByWall = jtt.damage_type != "railway howitzer";
					DoAttackArea(basisPos, jtt.damage_pattern, tacticDirection, null, delegate(FieldUnit fu, int x, int y, int damage)
					{
						if ((basisPos.x < centerX && x >= centerX) || (basisPos.x >= centerX && x < centerX))
						{
							return;
						}
						if (!ignoreSplashDamageByWall || (ignoreSplashDamageByWall && !wbf_.fieldMgr.IsProtectByWall(basisPos.x, basisPos.y, x, y)))
						{
							wbf_.fieldMgr.ShowHitTargetTile(fu, damage, isAttack);
							StartCoroutine(ShowEmptyTileAttack(fu, null, 0f));
						}
					});
				}
			}
			else
			{
				JsonCombatObstacleType obsType;
				if (!string.IsNullOrEmpty(mineID) && Mode.meta.combatObstacleTypes.TryGetValue(mineID, out obsType))
				{
					JsonPosition basisPos = info_.history_.hit_pos;
					int centerX = wbf_.fieldMgr.areaWidth;
					int tacticDirection = -1;
					bool isAttack = true;
					// Mines apply no wall check and always mark their tiles as attacks.
					DoAttackArea(basisPos, obsType.damage_pattern, tacticDirection, null, delegate(FieldUnit fu, int x, int y, int damage)
					{
						if ((basisPos.x < centerX && x >= centerX) || (basisPos.x >= centerX && x < centerX))
						{
							return;
						}
						wbf_.fieldMgr.ShowHitTargetTile(fu, damage, isAttack);
						StartCoroutine(ShowEmptyTileAttack(fu, null, 0f));
					});
				}
			}
			yield return new WaitForSeconds(0.05f * ContentsValue.battleSpeed);
		}
	}

	/// <summary>
	/// Configures the slot's DirectionModule: target category (infantry with no target), direction
	/// data by attacker unit_type, objects, and the history pair. It then schedules the damage text
	/// and awaits the simulation. A setup exception is only logged, and the simulation still runs
	/// on the module's current state.
	/// </summary>
	private IEnumerator Start_Attack(DirectionInfo dir, Fighter f1, Fighter f2, bool _inverse, bool noattack)
	{
		try
		{
			dir.mDirection.ResetUnitCategory((f2 != null) ? f2.unit_category : "infantry");
			JDirectionData jd = WDirection.GetData(f1.FUnit.bunit.jcvalue_.unit_type);
			dir.mDirection.ResetJValue(jd);
			// Passed in the same position other callers use for hasDamage; it is true only when
			// the target has positive Damage.
			bool hasCounterAttack = f2 != null && 0 < f2.Damage;
			FieldUnit f2FUnit = null;
			if (f2 != null)
			{
				f2FUnit = f2.FUnit;
			}
			else
			{
				// With no target fighter, the direction aims at whatever field unit lies under
				// hit_pos.
				f2FUnit = wbf_.GetJsonField(info_.history_.hit_pos.x, info_.history_.hit_pos.y);
			}
			JsonCombatUnit f2HUnit = (f2 != null) ? f2.HUnit : null;
			if (noattack)
			{
				dir.mDirection.ResetObjects(null, f2FUnit, hasCounterAttack, _inverse);
			}
			else
			{
				dir.mDirection.ResetObjects(f1.FUnit, f2FUnit, hasCounterAttack, _inverse);
			}
			dir.mDirection.ResetHistory(f1.HUnit, f2HUnit);
			Util.StartCoroutine(WaitFor_DisplayDamageText(f1, f2, jd));
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		yield return Util.StartCoroutine(dir.mDirection.Simulate());
	}

	/// <summary>
	/// Defaults to Bombing. A heal buff category gives Heal when the effect is "medic" and Repair
	/// otherwise; this method never returns Mine.
	/// </summary>
	private TacticEffectType GetTacticEffectType(JsonTacticType jtt)
	{
		TacticEffectType result = TacticEffectType.Bombing;
		bool isHealing = jtt.buff_category == "heal";
		if (isHealing)
		{
			result = ((!(jtt.effect == "medic")) ? TacticEffectType.Repair : TacticEffectType.Heal);
		}
		return result;
	}

	/// <summary>
	/// Maps an effect type to its shared direction data key; anything other than Heal, Repair or
	/// Mine uses tactic-bombing.
	/// </summary>
	private string GetDirection_AttackerUnitType(TacticEffectType etype)
	{
		string result = null;
		if (etype == TacticEffectType.Heal)
		{
			result = "tactic-heal";
		}
		else if (etype == TacticEffectType.Repair)
		{
			result = "tactic-repair";
		}
		else if (etype == TacticEffectType.Mine)
		{
			result = "tactic-mine";
		}
		else
		{
			result = "tactic-bombing";
		}
		return result;
	}

	/// <summary>
	/// Plays a tactic's shared direction on the target with no attacker object. An unknown tactic
	/// id plays nothing and returns at once.
	/// </summary>
	private IEnumerator Start_Tactic(DirectionInfo dir, string tactic, Fighter f2, bool _inverse)
	{
		JsonTacticType jtt;
		if (Mode.meta.tacticTypes.TryGetValue(tactic, out jtt))
		{
			TacticEffectType etype = GetTacticEffectType(jtt);
			string attackerUnitType = GetDirection_AttackerUnitType(etype);
			bool hasDamage = 0 < f2.Damage;
			string targetUnitCategory = f2.unit_category;
			dir.mDirection.ResetUnitCategory(targetUnitCategory);
			dir.mDirection.ResetJValue(WDirection.GetData(attackerUnitType));
			dir.mDirection.ResetObjects(null, f2.FUnit, hasDamage, _inverse);
			dir.mDirection.ResetHistory(null, f2.HUnit);
			yield return Util.StartCoroutine(dir.mDirection.Simulate());
		}
	}

	/// <summary>
	/// Same as Start_Tactic but with the fixed mine direction, and it also shows the mine visual on
	/// unit targets.
	/// </summary>
	private IEnumerator Start_Mine(DirectionInfo dir, string mine, Fighter f2, bool _inverse)
	{
		JsonCombatObstacleType obsType;
		if (Mode.meta.combatObstacleTypes.TryGetValue(mine, out obsType))
		{
			TacticEffectType etype = TacticEffectType.Mine;
			string attackerUnitType = GetDirection_AttackerUnitType(etype);
			bool hasDamage = 0 < f2.Damage;
			string targetUnitCategory = f2.unit_category;
			dir.mDirection.ResetUnitCategory(targetUnitCategory);
			dir.mDirection.ResetJValue(WDirection.GetData(attackerUnitType));
			dir.mDirection.ResetObjects(null, f2.FUnit, hasDamage, _inverse);
			dir.mDirection.ResetHistory(null, f2.HUnit);
			if (f2.FUnit != null && f2.FUnit.bunit != null)
			{
				BattleUnitControl buc = f2.FUnit.unitObject.GetComponent<BattleUnitControl>();
				if (buc != null)
				{
					buc.ShowMineVisual();
				}
			}
			yield return Util.StartCoroutine(dir.mDirection.Simulate());
		}
	}

	/// <summary>
	/// Plays idle in place of an attack animation and holds it for 0.5 × battleSpeed seconds.
	/// </summary>
	private IEnumerator ForcedIdleAction(FieldUnit _fu)
	{
		tk2dAnimatedSprite aniSprite = _fu.unitObject.GetComponent<BattleUnitControl>().body;
		if (null != aniSprite)
		{
			aniSprite.Play("idle");
		}
		yield return new WaitForSeconds(0.5f * ContentsValue.battleSpeed);
	}

	/// <summary>
	/// True only for buff actions whose fury-dependent category is repair, evade, hit or damage.
	/// Dot, heal, invincible and confusion give false, an unknown category is logged and gives
	/// false, and non-buff actions give false.
	/// </summary>
	private bool CheckIdleAction(JsonCombatUnit _ju1, JsonCombatUnit _ju2)
	{
		if ("buff" == _ju1._action)
		{
			JsonUnitType jsonUnitType = Mode.meta.unitTypes[_ju1.unit_type];
			string buffCategory = jsonUnitType.GetBuffCategory(info_.history_.attackerFury);
			string text = buffCategory;
			if (text != null)
			{
				Dictionary<string, int> dictionary = byy;
				if (dictionary == null)
				{
					dictionary = new Dictionary<string, int>(8);
					dictionary.Add("dot", 0);
					dictionary.Add("heal", 0);
					dictionary.Add("invincible", 0);
					dictionary.Add("confusion", 0);
					dictionary.Add("repair", 1);
					dictionary.Add("evade", 1);
					dictionary.Add("hit", 1);
					dictionary.Add("damage", 1);
					byy = dictionary;
				}
				int value;
				if (dictionary.TryGetValue(text, out value))
				{
					switch (value)
					{
					case 0:
						return false;
					case 1:
						return true;
					}
				}
			}
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.LogError("Not Defined action buff:" + buffCategory);
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Clears the unit's text and returns its body to idle; fighters without a field unit are left
	/// as they are.
	/// </summary>
	private void Clear(Fighter f)
	{
		if (f.FUnit != null)
		{
			f.FUnit.ClearCommand();
			BattleUnitControl buc = f.FUnit.unitObject.GetComponent<BattleUnitControl>();
			if (buc != null)
			{
				tk2dAnimatedSprite body = buc.body;
				if (null != body)
				{
					body.Play("idle");
				}
			}
		}
	}

	/// <summary>
	/// After the delay, shows the fire text in red and refreshes the hp text of every attacker,
	/// since the DOT event targets the attacker.
	/// </summary>
	private IEnumerator ShowUpdateBuffText(FieldUnit fu, string fireText, float showDelay)
	{
		yield return new WaitForSeconds(showDelay * ContentsValue.battleSpeed);
		fu.ShowCommand(fireText, Util.Red);
		if (info_ != null && info_.mAttackers != null && info_.mAttackers.mFighters != null)
		{
			foreach (Fighter mFighter in info_.mAttackers.mFighters)
			{
				mFighter.UpdateHpText();
			}
		}
	}

	/// <summary>
	/// Handles update-buff events aimed at the first attacker's key. Each fire event with a nonzero
	/// effect_value shows its text and awaits ShowUpdateBuff, one event after another.
	/// </summary>
	private IEnumerator CheckUpdateAttackerBuff()
	{
		if (info_ != null && info_.mAttackers != null && info_.mAttackers.mFighters != null && info_.mAttackers.mFighters.Count > 0)
		{
			Fighter attacker = info_.mAttackers.mFighters[0];
			List<JsonEventApplyBuff> updateBuffs = info_.events_.updatebuff_events_;
			foreach (JsonEventApplyBuff ejb in updateBuffs)
			{
				if (!string.IsNullOrEmpty(ejb.buff.category) && ejb.unit == attacker.FUnit.key)
				{
					FieldUnit fu = wbf_.GetFieldUnit(ejb.unit);
					if (fu != null)
					{
						string buffCategory = ejb.buff.category;
						if (buffCategory == "fire")
						{
							int fire_damge = ejb.buff.effect_value;
							if (fire_damge != 0)
							{
								if (!CombatSimulator.IsVersionUsable(CombatSimulator.VERSION_FIRE_DOT_FIX))
								{
									// Before the fire DOT fix version, hp_prev is shifted by the
									// DOT value, which changes later hp - hp_prev amounts: hp_prev
									// 60 with a value of 10 becomes 70.
									fu.hp_prev += fire_damge;
								}
								string fireText = string.Format(LangConf.GetText("battle-action-fire"), fire_damge);
								yield return StartCoroutine(ShowUpdateBuff(fu, buffCategory, fireText));
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides removed buff icons first and then shows applied ones, so a category removed and
	/// re-applied in the same fight ends up shown. Events with an empty category or a unit without
	/// an object are skipped.
	/// </summary>
	private IEnumerator CheckApplyBuff()
	{
		List<JsonEventApplyBuff> removeBuffs = info_.events_.removebuff_events_;
		List<JsonEventApplyBuff> newBuffs = info_.events_.applybuff_events_;
		foreach (JsonEventApplyBuff removedBuff in removeBuffs)
		{
			if (!string.IsNullOrEmpty(removedBuff.buff.category))
			{
				FieldUnit fu = wbf_.GetFieldUnit(removedBuff.unit);
				if (fu != null && fu.unitObject != null)
				{
					BattleUnitControl buc = fu.unitObject.GetComponent<BattleUnitControl>();
					if (buc != null)
					{
						buc.ShowBuff(removedBuff.buff.category, false);
					}
				}
			}
		}
		foreach (JsonEventApplyBuff appliedBuff in newBuffs)
		{
			if (!string.IsNullOrEmpty(appliedBuff.buff.category))
			{
				FieldUnit fu = wbf_.GetFieldUnit(appliedBuff.unit);
				if (fu != null && fu.unitObject != null)
				{
					BattleUnitControl buc2 = fu.unitObject.GetComponent<BattleUnitControl>();
					if (buc2 != null)
					{
						buc2.ShowBuff(appliedBuff.buff.category, true);
					}
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Shows nothing for fewer than 2 kills. Counts 2 to 5 use key battle_kill_count_N, in yellow
	/// for 2 and 3 and orange for 4 and 5; 6 or more use battle_kill_count_mass in red. For
	/// example, 4 kills show battle_kill_count_4 in orange.
	/// </summary>
	private void DisplayKillCount(FieldUnit firstKilledEnemy, int killCount)
	{
		if (firstKilledEnemy != null && killCount >= 2)
		{
			string key = string.Empty;
			Color col = Util.Yellow;
			if (killCount <= 5)
			{
				key = "battle_kill_count_" + killCount;
				if (killCount > 3)
				{
					col = Util.Orange;
				}
			}
			else
			{
				key = "battle_kill_count_mass";
				col = Util.Red;
			}
			firstKilledEnemy.ShowCommand(LangConf.GetText(key), col);
		}
	}

	/// <summary>
	/// Shakes the camera and plays the killed visual for units, or the broken visual for obstacles;
	/// objects with neither control get no effect.
	/// </summary>
	private void ShowKilledVisual(GameObject killedUnitObject)
	{
		if (!(killedUnitObject != null))
		{
			return;
		}
		BattleUnitControl buc = killedUnitObject.GetComponent<BattleUnitControl>();
		if (buc != null)
		{
			WarcloudApp.BF.Cameras.cameraImpact.ImpactRandom(new UnityEngine.Vector3(-5f, -5f, 15f), new UnityEngine.Vector3(5f, 5f, 20f), 0.05f);
			buc.ShowKilledVisual();
		}
		else
		{
			BattleObstacleControl obstacleControl = killedUnitObject.GetComponent<BattleObstacleControl>();
			if (obstacleControl != null)
			{
				WarcloudApp.BF.Cameras.cameraImpact.ImpactRandom(new UnityEngine.Vector3(-5f, -5f, 15f), new UnityEngine.Vector3(5f, 5f, 20f), 0.05f);
				obstacleControl.ShowBrokenVisual();
			}
		}
	}

	/// <summary>
	/// Collects the dead: the first attacker when its hp ≤ 0, and each defender with hp ≤ 0. A dead
	/// defender gets reward popups from matching kill-reward events (obstacles only when they have
	/// no resource) and is hidden. Only defenders with a unit count as enemy kills. Visuals play
	/// for each non-null object; any enemy kill triggers the multi-kill check, the kill count text
	/// and a 1.6 s pause.
	/// </summary>
	private IEnumerator CheckWounded(List<JsonEventDropWeapon> _dropweapons, List<JsonEventKillReward> _killrewards)
	{
		List<GameObject> killedUnitObjects = new List<GameObject>();
		if (0 < info_.mAttackers.mFighters.Count && info_.mAttackers.mFighters[0].hp <= 0)
		{
			Fighter f1 = info_.mAttackers.mFighters[0];
			wbf_.HideFieldUnit(f1.FUnit);
			killedUnitObjects.Add(f1.FUnit.bunkerOrUnitObject);
		}
		int enemyUnitKillCount = 0;
		FieldUnit firstKilledEnemy = null;
		if (0 <= info_.mDefenders.mFighters.Count)
		{
			foreach (Fighter f in info_.mDefenders.mFighters)
			{
				if (f.hp <= 0)
				{
					if (_killrewards != null)
					{
						foreach (JsonEventKillReward killReward in _killrewards)
						{
							if (killReward.key == f.FUnit.key && (!f.isObstacle || (f.isObstacle && string.IsNullOrEmpty(f.FUnit.obstacle_.resource))))
							{
								Helper.Net.update_reward(killReward.reward, f.FUnit.bunkerOrUnitObject, Helper.Net.RewardApply.None);
							}
						}
					}
					GameObject killedObject = null;
					if (f.HObstacle != null)
					{
						f.FUnit.HideObstacle();
						killedObject = f.FUnit.obstacleObject;
					}
					else
					{
						if (f.FUnit != null && f.FUnit.bunit != null)
						{
							enemyUnitKillCount++;
							if (firstKilledEnemy == null)
							{
								firstKilledEnemy = f.FUnit;
							}
						}
						wbf_.HideFieldUnit(f.FUnit);
						killedObject = f.FUnit.mUnitObject;
					}
					killedUnitObjects.Add(killedObject);
				}
			}
		}
		int killedCount = 0;
		foreach (GameObject killedUnitObject in killedUnitObjects)
		{
			if (killedUnitObject != null)
			{
				ShowKilledVisual(killedUnitObject);
				killedCount++;
			}
		}
		if (enemyUnitKillCount > 0)
		{
			try
			{
				Fighter me = info_.mAttackers.mFighters[0];
				// The multi-kill check runs only when the first attacker is a unit that is not an
				// NPC.
				if (me.isUnit && !me.HUnit.IsNpcUnit)
				{
					GameCenterEvent.Instance.CheckMultiKill(enemyUnitKillCount);
				}
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogWarning(ex.ToString());
			}
			DisplayKillCount(firstKilledEnemy, enemyUnitKillCount);
			yield return new WaitForSeconds(1.6f * ContentsValue.battleSpeed);
		}
		yield return null;
	}

	public IEnumerator SelectAIAttack(Fighter fi1, Fighter fi2)
	{
		yield break;
	}

	/// <summary>
	/// Returns true only for an attack, a heal or an empty action; every other action gives false.
	/// </summary>
	private bool IsHistoryUnitActive(JsonCombatUnit _ju1, JsonCombatUnit _ju2)
	{
		if ("attack" == _ju1._action || "heal" == _ju1._action)
		{
			return true;
		}
		if (string.IsNullOrEmpty(_ju1._action))
		{
			return true;
		}
		return ("defense" == _ju1.stance || "dodge" == _ju1.stance || "pass" == _ju1.stance || "disable" == _ju1.stance) && false;
	}
}
