/*
 * Simulates a turn-based battle on a 5-row by 10-column grid. The constructor builds the grid from
 * a stored combat status. Run plays one step: a tactic, a mine set off under the first unit, or
 * that unit's own action. Save writes turn, order, rewards, forces, obstacles and statistics back.
 * Actions resolve through Battle, Heal, ApplyBuff, Rest or CallAirborne, which set per-target
 * results (hit, damage_taken, exp_boost) and append a SimHistory entry. PostRun then checks for
 * the end, advances the turn, adds reinforcements, ticks buffs and rebuilds the order until a
 * living unit leads, all drawing from one shared seeded dice sequence when a seed exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the whole battle state for one combat; Run and Save are the entry points, and every other
/// method works on the shared grids, units map, history and events.
/// </summary>
class BattleSimulator
{
	/// <summary>
	/// Grid height; the three grid arrays are indexed [y, x], so a row index must stay below this
	/// value.
	/// </summary>
	public const int max_rows = 5;
	/// <summary>
	/// Grid width; several methods use half of it (5) as the column boundary between the two sides.
	/// </summary>
	public const int max_columns = 10;

	// variables
	public string version = string.Empty;

	// member variables
	public List<SimForce> forces;
	/// <summary>
	/// Set from the force whose category is "player"; every other category is stored in axis, so
	/// only the last non-player force read is kept here.
	/// </summary>
	public SimForce allies;
	public SimForce axis;
	/// <summary>
	/// Placed units keyed by SimUnit.Key; BattleOrder is built from this map, so a unit takes turns
	/// only after Add has registered it.
	/// </summary>
	public Dictionary<string, SimUnit> units;
	/// <summary>
	/// Normal obstacles and bunkers keyed by id; Add and AddBunker use Dictionary.Add, so a
	/// repeated id throws.
	/// </summary>
	public Dictionary<int, SimObstacle> obstacles;
	/// <summary>
	/// Ground-layer objects such as mines and terrain; they live in the ground array and never
	/// occupy mField cells.
	/// </summary>
	public Dictionary<int, SimObstacle> groundObstacles;
	public BattleOrder battle_order;
	/// <summary>
	/// One entry per resolved action or per skipped dead unit; PostRun and UpdateBuff write into
	/// the last entry, so at least one entry must exist when they run.
	/// </summary>
	public List<SimHistory> history;
	string combatID;
	string mode;
	string mode_arg;
	public int turn;
	public int max_turn;
	public bool is_ended;
	public StringWriter logs;
	public int log_level;
	public List<JsonEvent> events;
	/// <summary>
	/// Zero means no seeded generator is created and Dice falls back to UnityEngine.Random.
	/// </summary>
	public int random_seed;
	/// <summary>
	/// Static, so it is shared by every simulator; constructing a new one with a nonzero seed
	/// replaces it.
	/// </summary>
	public static WRandom wrandom;
	/// <summary>
	/// Position in the seeded sequence; each seeded Dice call uses it and then increments it, so
	/// one extra or missing roll shifts every later outcome.
	/// </summary>
	private static int sRandomIndex;

	/// <summary>
	/// Decides whether a level-up restores HP and fury; set in the constructor and read by add_exp.
	/// </summary>
	private bool HPFullByLevelUp = true;
	/// <summary>
	/// Units and normal obstacles; one reference is stored in every cell a multi-cell target
	/// covers.
	/// </summary>
	private SimTarget[,] mField;
	/// <summary>
	/// Bunkers, kept apart so a unit can stand in the same cell; GetTargetByPosition returns a live
	/// bunker before the unit under it.
	/// </summary>
	private SimTarget[,] mBunker;
	/// <summary>
	/// Mines and terrain; CanDeploy rejects "block" cells and CheckActivateMine looks for mines
	/// here.
	/// </summary>
	private SimTarget[,] ground;
	readonly int checkDirCount = 4;
	JsonPosition targetPosition;
	JsonPosition hitPosition; // 공격으로 인해 폭발이 있을 경우 폭발 표시 지점
	/// <summary>
	/// The four orthogonal unit steps; RepositionIncomingUnit cycles through them in this order to
	/// walk a square spiral.
	/// </summary>
	readonly JsonPosition[] checkDir = new JsonPosition[]
	{
		new JsonPosition(+0, -1),
		new JsonPosition(-1, +0),
		new JsonPosition(+0, +1),
		new JsonPosition(+1, +0)
	};
	/// <summary>
	/// Player tactics with the last turn each was used; DoTactic updates it and Save copies it
	/// back.
	/// </summary>
	List<JsonTactic> tactics;
	/// <summary>
	/// Added to the primary weight of a cell whose hit would strike a unit with an active
	/// invincible shield, so such cells outrank any ordinary score.
	/// </summary>
	const float HighPriorityTargetValue = 29999;
	/// <summary>
	/// Bonus added before the kill multiplier in AddTargetWeight, so any expected kill outranks
	/// scores built only from distance or hit counts.
	/// </summary>
	const float KillPriorityTargetValue = 999;
	bool isLadder;
	bool isReplay;
	bool isCorpsCombat;
	bool givePlayerCombatAdvantage = true;

	/// <summary>
	/// Predicate over an attacker and a candidate; CanAttack requires every filter named by the
	/// attacker to return true.
	/// </summary>
	public delegate bool TargetFilter(SimTarget attacker, SimTarget target);
	private Dictionary<string, TargetFilter> targetFilters;
	/// <summary>
	/// Score of one candidate aim cell; FindTarget sorts these descending by primary, then by
	/// secondary.
	/// </summary>
	private class TargetWeight
	{
		public int primary;
		public int secondary;
		public JsonPosition targetPos;

		public TargetWeight(int primary, int secondary, JsonPosition targetPos)
		{
			this.primary = primary;
			this.secondary = secondary;
			this.targetPos = targetPos;
		}
	}

	/// <summary>
	/// Result of ExpectedDamage: hit-weighted damage and whether one hit would finish the target.
	/// </summary>
	private class ExpectedDamageInfo
	{
		public float damage;
		public bool isKill;

		public ExpectedDamageInfo()
		{
		}
	}

	/// <summary>
	/// Builds the simulation from a stored combat. Units are placed before obstacles, so when both
	/// claim a cell the obstacle ends up in mField; the battle order is built last, from the units
	/// collected.
	/// </summary>
	public BattleSimulator(JsonCombatStatus combat, JsonCombatType combat_type)
	{
		combatID = combat_type.id;
		mode = combat_type.mode;
		mode_arg = combat_type.mode_arg;
		turn = combat.turn;
		max_turn = combat_type.max_turn;
		is_ended = false;
		history = new List<SimHistory>();
		logs = new StringWriter();
		random_seed = combat.random_seed;
		version = combat.version;
		isLadder = combat.isLadder;
		isReplay = combat.isReplay;
		isCorpsCombat = combat.isCorpsCombat;
		// Level-ups refill HP and fury only in ordinary battles; ladder, replay and corps combats
		// leave HP as it is.
		HPFullByLevelUp = !combat.isLadder && !combat.isReplay && !combat.isCorpsCombat;
		givePlayerCombatAdvantage = combat.givePlayerCombatAdvantage;

		// A seeded run starts its dice index at turn * 653, so a combat reloaded at turn 4 resumes
		// from index 2612 and the index depends only on the turn.
		if (combat.random_seed != 0)
		{
			wrandom = new WRandom();
			wrandom.SetBaseSeed(combat.random_seed);
			sRandomIndex = turn * 653;
		}
		else
		{
			wrandom = null;
		}

		events = new List<JsonEvent>();
		mField = new SimTarget[max_rows, max_columns];
		mBunker = new SimTarget[max_rows, max_columns];
		ground = new SimTarget[max_rows, max_columns];

		targetFilters = new Dictionary<string, TargetFilter>();
		PrepareFilters();

		// make forces
		forces = new List<SimForce>();
		units = new Dictionary<string, SimUnit>();
		foreach (JsonCombatForce f1 in combat.forces)
		{
			// Only "player" maps to allies; any other category, such as "enemy", becomes axis.
			var category = f1.category == "player" ? "allies" : "axis";

			var f_ = new SimForce(f1, category);

			forces.Add(f_);
			if (category == "allies")
			{
				allies = f_;
			}
			else
			{
				axis = f_;
			}

			foreach (var unit in f_.units)
			{
				// Dead units stay in the force model but are not put on the grid or into units.
				if (unit.IsAlive == false)
				{
					continue;
				}

				// Units present from the start (model turn 0) or already spawned are placed; the
				// rest wait for UpdateIncomingUnits on their turn.
				if (unit.model.turn == 0 || unit.model.wasSpawned)
				{
					Add(unit);
				}
			}
		}

		// prepare obstacles
		obstacles = new Dictionary<int, SimObstacle>();
		if (combat.obstacles != null)
		{
			foreach (JsonCombatObstacle o in combat.obstacles)
			{
				// Destroyed obstacles are dropped here, so they leave the field and are absent
				// from the next Save.
				if (o.hp <= 0)
				{
					continue;
				}

				// Bunkers go to their own layer so they can cover a unit standing in the same
				// cell.
				if (o.isBunker)
				{
					AddBunker(new SimObstacle(o));
				}
				else
				{
					Add(new SimObstacle(o));
				}
			}
		}
		
		// prepare ground obstacles
		groundObstacles = new Dictionary<int, SimObstacle>();
		if (combat.groundObstacles != null)
		{
			foreach (JsonCombatObstacle o in combat.groundObstacles)
			{
				// Ground objects are kept even at zero HP; CheckActivateMine skips spent mines by
				// their HP.
				AddGround(new SimObstacle(o));
			}
		}

		// prepare tactic
		tactics = new List<JsonTactic>();
		if (combat.tactics != null)
		{
			foreach (JsonTactic t in combat.tactics)
			{
				tactics.Add(t);
			}
		}

		// prepare battle order
		battle_order = new BattleOrder(units, max_columns, combat.givePlayerCombatAdvantage);
	}

	/// <summary>
	/// Writes the simulator state into combat. combat.forces must be in the same order as when this
	/// simulator was built, because forces[i] updates combat.forces[i].
	/// </summary>
	public void Save(JsonCombatStatus combat)
	{
		// update combat
		combat.turn = turn;
		combat.battle_order = (string[])battle_order;
		combat.tactics = tactics.ToArray();
		combat.random_seed = random_seed;
		combat.version = version;
		
		if (is_ended==true)
		{
			// is_victory is nullable and is set by CheckEnded before is_ended can be true.
			combat.status = ((bool)PlayerForce.is_victory == true) ? "win" : "lose";
		}

		// kill rewards
		if (combat.reward == null)
		{
			combat.reward = new CombatReward();
		}
		foreach (JsonEvent evt in events)
		{
			if (evt.type.EndsWith("reward"))
			{
				JsonEventKillReward ev = (JsonEventKillReward)evt.data;
				combat.reward.exp += ev.reward.exp;
				combat.reward.fame += ev.reward.fame;
				combat.reward.coin += ev.reward.coin;
				combat.reward.supply += ev.reward.supply;
				combat.reward.fuel += ev.reward.fuel;
				combat.reward.energy += ev.reward.energy;
			}
		}

		// update forces
		for (int i = 0; i < combat.forces.Length; i++)
		{
			// combat.forces may not have more entries than forces, or forces[i] goes out of range.
			forces[i].Update(combat.forces[i]);
		}

		// update obstacles
		var obstacleList = new List<JsonCombatObstacle>();
		if (obstacles != null)
		{
			foreach (var o in obstacles.Values)
			{
				obstacleList.Add((JsonCombatObstacle)o);
			}
		}
		combat.obstacles = obstacleList.ToArray();

		// update ground obstacles
		var groundObstacleList = new List<JsonCombatObstacle>();
		if (groundObstacles != null)
		{
			foreach (var o in groundObstacles.Values)
			{
				groundObstacleList.Add((JsonCombatObstacle)o);
			}
		}
		combat.groundObstacles = groundObstacleList.ToArray();

		// update statistic
		JsonCombatStat Stat = combat.Stat;
		// Statistics are summed over every entry in history: tactic energy spent, damage dealt and
		// taken, criticals and multi-kill score.
		foreach (var hist in history)
		{
			if (!string.IsNullOrEmpty(hist.tactic))
			{
				var tacticType = Mode.meta.tacticTypes[hist.tactic];
				Stat.tactic += tacticType.energy;
			}

			// An attacker's own damage_taken comes from a counterattack or fire; for a player
			// attacker it counts as damage taken, for an enemy attacker as damage the player
			// dealt.
			if (hist.attacker != null)
			{
				if (hist.attacker.IsPlayerUnit)
				{
					Stat.damageTaken += hist.attacker._damage_taken;
				}
				else
				{
					Stat.damage += hist.attacker._damage_taken;
				}
			}

			int kills = 0;
			foreach (var defender in hist.defenders)
			{
				if (defender.IsPlayerUnit)
				{
					Stat.damageTaken += defender._damage_taken;
				}
				else
				{
					Stat.damage += defender._damage_taken;
					if (defender._hit == "critical")
					{
						Stat.critical++;
					}
					if (defender.hp <= 0)
					{
						kills++;
					}
				}
			}
			// Multi-kill score grows with the square: three enemy kills in one entry add 9, while
			// a single kill adds nothing.
			if (kills > 1)
			{
				Stat.score_multi_kill += kills * kills;
			}

			// Obstacle damage and criticals count only when a player unit was the attacker.
			foreach (var obstacle in hist.obstacles)
			{
				if (hist.attacker != null
					&& hist.attacker.IsPlayerUnit)
				{
					Stat.damage += obstacle._damage_taken;
					if (obstacle._hit == "critical")
					{
						Stat.critical++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Combat ids beginning with "@" mark a PvP invasion; CheckEnded then grants obstacle rewards
	/// when all enemies are dead.
	/// </summary>
	private bool isPVPInvasion
	{
		get { return combatID.StartsWith("@"); }
	}

	private bool isTotalWar
	{
		get { return combatID.StartsWith("!"); }
	}

	/// <summary>
	/// Plays one step. Events are cleared first, so Save must run after each Run to collect that
	/// step's rewards. Outside tactic mode, a live mine under the first unit replaces that unit's
	/// action for this step.
	/// </summary>
	public void Run(string mode, string action,
		JsonPosition target, string forceCategory, string option)
	{
		DebugHelper.Assert(is_ended == false, "end of combat");

		events.Clear();

		Log("------------------------------------------");
		Log("RUN mode={0} action={1} target={2}",
		  mode.ToUpper(), action == null ? "null" : action.ToUpper(), target);

		if (mode == "tactic")
		{
			DoTactic(action, target, forceCategory, option);
		}
		else
		{
			bool isActivatedMine = false;
			// Index 0 of the battle order is the unit whose turn it is.
			SimUnit attacker = battle_order[0];
			if (attacker != null && attacker.IsActive)
			{
				var mine = CheckActivateMine(attacker);
				if (mine != null)
				{
					isActivatedMine = true;
					ActivateMine(action, mine);				
				}
			}

			if (isActivatedMine == false)
			{
				Combat(action, target);
			}			
		}
	}

	/// <summary>
	/// Resolves a tactic used by either side through a temporary SimTactic attacker at the target
	/// cell. Only player tactics are recorded, with the last-used turn updated in place.
	/// PostRun(false) keeps the same unit first and does not advance the turn.
	/// </summary>
	private void DoTactic(string action, JsonPosition target, string forceCategory, string option)
	{
		JsonTacticType tacticType = Mode.meta.tacticTypes[action];

		bool isPlayerForce = forceCategory == "player";
		var force = isPlayerForce ? PlayerForce : EnemyForce;
		SimTarget attacker = new SimTactic(tacticType, force, target);

		if (isPlayerForce)
		{
			bool exist = false;
			foreach (var tactic in tactics)
			{
				if (tactic.id == tacticType.id)
				{
					tactic.turn = turn;
					exist = true;
					break;
				}
			}
			if (exist == false)
			{
				tactics.Add(new JsonTactic(tacticType.id, turn));
			}
		}

		// bombing and grenade categories deal damage, heal and repair restore HP, buff and
		// pointfire attach buffs, and airborne rebuilds the field.
		switch (tacticType.category)
		{
			case "grenade":
			case "bombing":
			case "bombing-item":
				Battle(attacker, target, false);
				break;

			case "heal":
			case "repair":
				Heal(attacker, target, false);
				break;

			case "buff":
			case "pointfire":
				ApplyBuff(attacker, target);
				break;

			case "airborne":
				CallAirborne(attacker, target, option);
				break;

			default:
				Log("invalid tactic category: ", tacticType.category);
				break;
		}

		Log("post_run");
		PostRun(false);
	}

	bool CanActivateFury(SimUnit attacker)
	{
		DebugHelper.Assert(attacker != null, "attacker is dead");

		if (GameConfig.CanUseFury(attacker.Fury))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only units carry fury; for a tactic or mine attacker this does nothing.
	/// </summary>
	void UseFury(SimTarget attacker)
	{
		if (attacker != null && attacker is SimUnit)
		{
			SimUnit unit = (SimUnit)attacker;
			unit.Fury = 0;
		}
	}
	bool IsConfusion(SimTarget attacker)
	{
		if (attacker != null && attacker.HasBuff("confusion"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Set per Combat call; Heal reads it to skip healing fury when fury was the chosen action.
	/// </summary>
	bool isFury;

	/// <summary>
	/// Sets off the mine under the first unit. The mine is given the force opposing that unit so
	/// the default "enemy" filter lets it hit the unit, it attacks its own cell, and then its HP is
	/// set to 0. PostRun(false) keeps the same unit first, and because the mine is spent the next
	/// Run lets that unit act.
	/// </summary>
	void ActivateMine(string action, SimObstacle mineObstacle)
	{
		SimUnit attacker = battle_order[0];
		DebugHelper.Assert(attacker != null, "first unit is dead");

		attacker.Reset();

		if (attacker.IsActive)
		{
			UpdateAttackerBuff(attacker);

			// Without VERSION_FIRE_DOT_FIX the mine always fires; with it the mine fires only
			// while the unit is still alive after its buff update.
			bool isFixedVersion = CombatSimulator.IsVersionUsable(
				CombatSimulator.VERSION_FIRE_DOT_FIX);
			if (isFixedVersion == false || (isFixedVersion && attacker.IsAlive))
			{ 
				// The opposite force of the stepping unit, so a player unit steps on an
				// enemy-owned mine and the reverse.
				var mineForce = (attacker.force != PlayerForce) ? PlayerForce : EnemyForce;
				JsonPosition pos = mineObstacle.positions[0];
				SimTarget mine = new SimMine(mineObstacle.obstacle_type, mineForce, pos);
				Battle(mine, pos, false);
			}

			// kill mine
			mineObstacle.Hp = 0;
		}
		else
		{
			Log("{0} is not active. skip round", attacker);
		}

		Log("post_run");
		PostRun(false);
	}

	/// <summary>
	/// Resolves the first unit's turn. A caller-given action is used as is, an empty one lets
	/// SelectAction choose, and confusion overrides both with a pass. PostRun(true) then consumes
	/// the turn.
	/// </summary>
	private void Combat(string action, JsonPosition target)
	{
		Debug.LogWarning(">>>>>BAT-Combat------------" + action + ":" + (target == null ? string.Empty : target.x + "," + target.y));

		Log(battle_order.ToString());	

		SimUnit attacker = battle_order[0];
		DebugHelper.Assert(attacker != null, "first unit is dead");

		attacker.Reset();

		isFury = false;

		if (attacker.IsActive)
		{
			// Fire ticks here at the start of the unit's own turn, before its action is chosen.
			UpdateAttackerBuff(attacker);

			bool isFixedVersion = CombatSimulator.IsVersionUsable(
				CombatSimulator.VERSION_FIRE_DOT_FIX);
			// A unit disabled by its buff update, or killed by it when VERSION_FIRE_DOT_FIX is
			// usable, passes instead of acting.
			if (attacker.IsActive == false || (isFixedVersion && attacker.IsAlive == false))
			{
				action = "pass";
			}
			if (string.IsNullOrEmpty(action))
			{
				KeyValuePair<string, JsonPosition> pair = SelectAction(attacker);
				action = pair.Key;
				target = pair.Value;
			}
			
			if (IsConfusion(attacker))
			{
				Log("Rest:{0} by confusion", attacker.Name);
				action = "pass";
				target = null;
			}

			// The fury action counts as an attack only when GameConfig.CanUseFury accepts the
			// unit's current fury.
			if (action == "fury" && CanActivateFury(attacker))
			{
				isFury = true;
				attacker.isFury = true;
			}

			if (action == "attack" || isFury)
			{
				DebugHelper.Assert(attacker.Hp > 0, "attacker is dead");

				// Any attack drops a defense or dodge stance.
				attacker.Stance = "normal";

				if (target == null)
				{
					Log("no target found. skip round");
					Rest(attacker);
				}
				else if (attacker.HasNonDamageWeapon)
				{
					// Units whose weapon deals no damage either heal or buff the chosen cell
					// instead of attacking it.
					if (attacker.HasHealingWeapon)
					{
						Heal(attacker, target, false);
					}
					else
					{
						ApplyBuff(attacker, target);
					}
				}
				else
				{
					Battle(attacker, target, isFury);
				}
			}
			else if (action == "defense" || action == "dodge")
			{
				// The stance stays until the unit acts again; HitRoll and DamageRoll read it when
				// the unit is attacked, and Attack refuses to counter from it.
				Log("{0} {1}!", attacker.Name, action);
				attacker.action = action;
				attacker.Stance = action;

				// When VERSION_FIRE_ZOMBIE_FIX is usable, fire damage queued this turn is applied
				// even though the unit does not fight.
				if (CombatSimulator.IsVersionUsable(
					CombatSimulator.VERSION_FIRE_ZOMBIE_FIX))
				{
					ApplyDamage(attacker);
				}

				AddHistory(attacker);
			}
			else if (action == "pass")
			{
				Log("{0} PASS!", attacker.Name);

				if (CombatSimulator.IsVersionUsable(
					CombatSimulator.VERSION_FIRE_ZOMBIE_FIX))
				{
					ApplyDamage(attacker);
				}

				Rest(attacker);
			}
			else
			{
				Debug.LogError("should not reach here");
				Debug.DebugBreak();
			}
		}
		else
		{
			Log("{0} is not active. skip round", attacker);
		}

		PostRun(true);
	}

	/// <summary>
	/// Loops until combat ends or a living unit leads the order. With consume_battle_order, the
	/// first pass advances the turn, adds reinforcements for the new turn, and ticks buff turns and
	/// speed for the unit that just acted. Each pass then updates all buffs, rebuilds the order and
	/// stamps it into the last history entry; a dead leader gets an empty entry and the loop
	/// repeats.
	/// </summary>
	private void PostRun(bool consume_battle_order)
	{
		Log("post_run");

		while (true)
		{
			if (CheckEnded() == true)
			{
				break;
			}

			if (consume_battle_order)
			{
				++turn;

				// Reinforcements are matched against the new turn value, so they must arrive after
				// the increment.
				UpdateIncomingUnits(incomingAtEnd: false, playerWin: false);

				// The order is not rebuilt yet, so index 0 is still the unit that just acted.
				SimUnit attacker = battle_order[0];

				UpdateBuffTurn(attacker);	// update buff turn not remain turn
				attacker.SpeedUp(givePlayerCombatAdvantage);

				consume_battle_order = false;
			}

			// sorting by (combat speed, team priority, unit level)
			UpdateBuffAll();
			// The rebuild takes every unit in units, so units added this turn join the order here.
			battle_order.Rebuild(units, GameConfig.BATTLE_ORDER_COUNT, givePlayerCombatAdvantage);

			SimUnit nextunit = battle_order[0];
			// Needs at least one history entry.
			history[history.Count - 1].battle_order = (string[])battle_order;

			if (nextunit.Hp > 0)
			{
				break;
			}
			else
			{
				Log("{0} DEAD!!", nextunit.Name);
				// The skipped turn of a dead leader is recorded as an entry with no attacker,
				// which also gives the next pass a fresh entry to stamp.
				AddHistory(null);
				continue;
			}
		}

		Log(battle_order.ToString());
	}

	void AddHistory(SimTarget attacker)
	{
		AddHistory(attacker, new List<SimTarget>());
	}

	void AddHistory(SimTarget attacker, SimTarget defender)
	{
		List<SimTarget> defenderList = new List<SimTarget>();
		defenderList.Add(defender);
		AddHistory(attacker, defenderList);
	}

	/// <summary>
	/// Snapshots the turn, the order and the current events into a SimHistory. hitPosition falls
	/// back to targetPosition when no separate impact cell was set; both fields keep whatever the
	/// last action set, so an entry can carry the positions of an earlier action.
	/// </summary>
	void AddHistory(SimTarget attacker, List<SimTarget> targets)
	{
		SimHistory hist = new SimHistory(
			turn, attacker, targets, (string[])battle_order, events
		);
		hist.targetPosition = targetPosition;
		hist.hitPosition = hitPosition != null ? hitPosition : targetPosition;
		history.Add(hist);
	}

	/// <summary>
	/// AI choice for the first unit: decides whether to use fury, then asks FindTarget for the best
	/// cell. A unit with a non-damage weapon and no buff category passes even when a target exists.
	/// </summary>
	KeyValuePair<string, JsonPosition> SelectAction(SimUnit attacker)
	{
		string action = string.Empty;
		JsonPosition target = null;

		if (string.IsNullOrEmpty(action))
		{
			// Missing HP raises the fury chance: at 30/100 HP the bonus is 100 - 30 = 70, so a
			// unit with 20 fury that may use it triggers on a roll of 90 or less.
			int fury_bonus = 100 - (100 * attacker.Hp)/attacker.HpMax;
			if (attacker.Fury >= GameConfig.FURY_MAX ||
				(GameConfig.CanUseFury(attacker.Fury) && Dice(0, 100) <= (attacker.Fury + fury_bonus)))
			{
				attacker.isFury = true;
			}

			// From version 1.0.2 a healer with usable fury also uses it whenever some unit it may
			// target would benefit from a heal.
			bool isVersionUsable = CombatSimulator.VersionToInt(version) >= CombatSimulator.VersionToInt("1.0.2");
			if (isVersionUsable && 
				!attacker.isFury && GameConfig.CanUseFury(attacker.Fury) && attacker.HasHealingWeapon)
			{
				// fury_fix
				// fury 회복을 받을 수 있는 unit만 발동하는 문제 fix : fury있고 힐러이고 힐을 줄 수 있으면 발동

				int potentialTargetCount = 0;
				// Scans grid cells for an active unit this healer may target that would still be
				// short of full HP after a normal heal, or that carries a dot or fire buff to
				// cure.
				for (int x = 0, columnCount = max_columns;
					x < columnCount;
					x++)
				{
					for (int y = 0; y < max_columns; y++)
					{
						var t = GetTargetByPosition(new JsonPosition(x, y), checkBunker: false);

						if (t == null || !(t is SimUnit) || !t.IsActive||
							!CanAttack(attacker, t)) continue;

						var heal = attacker.CreateBuff();
						int effect = heal.compute_effect(t.HpMax);

						var invincible = attacker.GetBuff("invincible");

						if (invincible != null) effect = invincible.compute_effect(effect);

						int healValue = attacker.Attack + effect;
						int missHp = t.HpMax - t.Hp;

						// E.g. a heal of 30 on a target missing 40 HP counts; one missing 20 HP
						// does not, unless dot or fire is present.
						if (healValue < missHp || t.GetBuff("dot") != null ||  t.GetBuff("fire") != null)
						{
							potentialTargetCount++;
						}
					}
				}
				if (potentialTargetCount > 0)
				{
					attacker.isFury = true;
				}
			}

			// The fury decision above is made before the target is known, so a unit may keep
			// isFury set even when it ends up passing.
			JsonPosition pos = FindTarget(attacker);
			if (pos != null)
			{
				if (attacker.HasNonDamageWeapon == false || string.IsNullOrEmpty(attacker.GetBuffCategory()) == false)
				{
					action = !attacker.isFury ? "attack" : "fury";
					target = pos;
				}
			}
		}

		if (string.IsNullOrEmpty(action))
		{
			action = "pass";
		}

		return new KeyValuePair<string, JsonPosition>(action, target);
	}

	/// <summary>
	/// incoming_turn -3 arrives at the end whatever the outcome, -1 only when the player won and -2
	/// only when the player lost.
	/// </summary>
	private bool IsIncomingUnitAtEnd(JsonCombatUnitType combatUnitType, bool playerWin)
	{
		if (combatUnitType.incoming_turn == -3
			|| (playerWin == true && combatUnitType.incoming_turn == -1)
			|| (playerWin == false && combatUnitType.incoming_turn == -2))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates reinforcements from the current combat type: those whose incoming_turn equals turn
	/// during play, or those IsIncomingUnitAtEnd accepts at the end. npc_units join the player
	/// force with prefix "n", enemy_units the enemy force with prefix "e". Ids continue from the
	/// force's MaxID and rise by one per created unit, including units that find no cell.
	/// </summary>
	void UpdateIncomingUnits(bool incomingAtEnd, bool playerWin)
	{
		JsonCombatType combatType = Mode.CurrentCombat.Type;
		string difficulty = Util_ServerValue.Combat.GetCombatDifficulty(combatType);
		CombatDifficulty difficultyValue = GameConfig.Difficulties[difficulty];
		if (combatType.npc_units != null)
		{
			int last_unit_id = -1;
			for (int i = 0; i < combatType.npc_units.Length; i++)
			{
				JsonCombatUnitType combatUnitType = combatType.npc_units[i];
				bool isTurnMatched = combatUnitType.incoming_turn == turn;

				bool bIn = false;

				if (incomingAtEnd == false && isTurnMatched != false)
				{
					bIn = true;
				}
				else if (incomingAtEnd == true)
				{
					if (IsIncomingUnitAtEnd(combatUnitType, playerWin))
					{
						bIn = true;
					}
				}

				{
					if (bIn)
					{
						// MaxID is read once per call, so units created in the same call get
						// consecutive ids.
						if (last_unit_id < 0)
						{
							last_unit_id = PlayerForce.MaxID + 1;
						}

						JsonCombatUnit u = JsonCombatUnit.Create(combatUnitType, "n", last_unit_id++, difficultyValue);

						if (AddIncomingUnit(u, isPlayerForce: true) == false)
						{
							Log("CANNOT NPC INCOMING BY POSITION: id={0}, key={1}, pos=({2}, {3})",
								u.id, u.key, u.x, u.y);
						}
					}
				}
			}
		}

		if (combatType.enemy_units != null)
		{
			int last_unit_id = -1;
			for (int i = 0; i < combatType.enemy_units.Length; i++)
			{
				JsonCombatUnitType combatUnitType = combatType.enemy_units[i];
				bool isTurnMatched = combatUnitType.incoming_turn == turn;

				bool bIn = false;

				if (incomingAtEnd == false && isTurnMatched != false)
				{
					bIn = true;
				}
				else if (incomingAtEnd == true)
				{
					if (IsIncomingUnitAtEnd(combatUnitType, playerWin))
					{
						bIn = true;
					}
				}

				if (bIn)
				{
					if (last_unit_id < 0)
					{
						last_unit_id = EnemyForce.MaxID + 1;
					}

					JsonCombatUnit u = JsonCombatUnit.Create(combatUnitType, "e", last_unit_id++, difficultyValue);

					if (AddIncomingUnit(u, isPlayerForce: false) == false)
					{
						Log("CANNOT ENEMY INCOMING BY POSITION: id={0}, key={1}, pos=({2}, {3})",
							u.id, u.key, u.x, u.y);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds a reinforcement to both the stored combat model and the live simulation. A free cell
	/// must be found first; if none is, nothing else changes. The new JSON record is appended to
	/// the first matching force by copying into an array one element longer.
	/// </summary>
	bool AddIncomingUnit(JsonCombatUnit newUnit, bool isPlayerForce)
	{
		if (RepositionIncomingUnit(newUnit) == false)
		{
			return false;
		}

		JsonCombatStatus combat = CombatSimulator.Instance.combat;
		// The arriving unit's speed comes from combat.GetMaxCombatSpeed() before it is added.
		newUnit.combat_speed = combat.GetMaxCombatSpeed();

		Log("INCOMING_UNIT: id={0}, key={1}", newUnit.id, newUnit.key);

		foreach (JsonCombatForce f in combat.forces)
		{
			if ((isPlayerForce == true && f.category == "player")
				|| (isPlayerForce == false && f.category != "player"))
			{
				JsonCombatUnit[] src = f.units;
				JsonCombatUnit[] dest = new JsonCombatUnit[src.Length + 1];
				System.Array.Copy(src, dest, src.Length);
				dest[src.Length] = newUnit;

				f.units = dest;

				break;
			}
		}

		// Live side: the first SimForce with the matching category creates the SimUnit, which Add
		// then places on the grid and registers in units.
		foreach (SimForce force in forces)
		{
			if ((isPlayerForce == true && force.model.category == "player")
				|| (isPlayerForce == false && force.model.category != "player"))
			{
				SimUnit simUnit = force.AddUnit(newUnit);

				Add(simUnit);
				
				break;
			}
		}

		DebugHelper.Assert(newUnit.hp <= newUnit.hp_max,
				string.Format("unit hp={0}/{1}", newUnit.hp, newUnit.hp_max));
		
		return true;
	}


	/// <summary>
	/// Searches outward from the requested cell in a square spiral for a spot where the whole
	/// footprint fits. Each run length is walked twice in successive directions (1, 1, 2, 2, 3, 3
	/// and so on) up to runs of 7; the step is taken after each check, so the requested cell itself
	/// is tested first.
	/// </summary>
	bool RepositionIncomingUnit(JsonCombatUnit newUnit)
	{
		JsonPosition origin = new JsonPosition(newUnit.x, newUnit.y);

		if (isValidPos(origin))
		{
			JsonUnitType unitType = Mode.meta.unitTypes[newUnit.unit_type];
			JsonPosition sz = SimTarget.GetSize(unitType.size);

			// Column 5 splits the two sides; a candidate is skipped if the footprint would cross
			// from the requested side to the other one.
			int teamLine = 5;

			int ring = 1;

			int dir = 0;

			JsonPosition checkPos = new JsonPosition(origin.x, origin.y);
			while (ring < 8)
			{
				for (int k = 0; k < 2; k++)
				{
					JsonPosition dirVector = checkDir[dir % checkDirCount];
					dir++;

					// E.g. from (6,2) with a 1x1 unit the checks run (6,2), (6,1), (5,1), (5,2),
					// (5,3) and so on, one step at a time.
					for (int i = 0; i < ring; i++, checkPos.x += dirVector.x, checkPos.y += dirVector.y)
					{
						/* 아군 유닛이 보스 부대 등장 위치에서 함께 등장하였을 때 */
						if ((origin.x < teamLine && checkPos.x + (sz.x - 1) >= teamLine)
							|| (origin.x >= teamLine && checkPos.x < teamLine))
						{
							continue;
						}

						if (CanDeploy(checkPos, sz))
						{
							newUnit.x = checkPos.x;
							newUnit.y = checkPos.y;
							return true;
						}
					}
				}
				++ring;
			}
		}

		if (DebugHelper.enableLog)
		{
			Debug.LogError("Unknown Position: " + newUnit.key + ", " + "pos=(" + newUnit.x + ", " + newUnit.y + ")");
		}

		return false;
	}

	/// <summary>
	/// Every cell of the sz.x by sz.y footprint starting at checkPos must be on the grid, have an
	/// empty mField cell and not lie on "block" ground; bunkers and mines do not stop placement.
	/// </summary>
	bool CanDeploy(JsonPosition checkPos, JsonPosition sz)
	{
		for (int x = 0; x < sz.x; x++)
		{
			for (int y = 0; y < sz.y; y++)
			{
				JsonPosition pos = new JsonPosition(checkPos.x + x, checkPos.y + y);

				// 정해진 구역을 벗어났는지 체크
				if (isValidPos(pos) == false
					|| mField[pos.y, pos.x] != null)
				{
					return false;
				}

				// 지형 체크
				SimTarget groundTarget = ground[pos.y, pos.x];
				if (groundTarget != null && groundTarget.Category == "block")
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Runs one attack exchange. The attacker hits every allowed target in its area; the first
	/// struck defender may counter if it survives its pending damage, is not confused, deals
	/// damage, may target the attacker and rolls below its Counter value. HP changes only after
	/// both phases, then experience flows both ways.
	/// </summary>
	void Battle(SimTarget attacker, JsonPosition target, bool isFury)
	{
		Debug.LogWarning(">>>>>BAT-Battle------------" + attacker.Name + ":" + (target == null ? string.Empty : target.x + "," + target.y) + ":" + isFury);

		DebugHelper.Assert(attacker != null, "attacker is null");
		DebugHelper.Assert(target != null, "target is null");
		
		Log("ATTACKER: {0}", attacker.ToString());
		Log("TARGET: ({0},{1})", target.x, target.y);

		targetPosition = target;
		hitPosition = target;

		// check incoming unit
		SimTarget incomingUnit = GetTargetByPosition(target);
		// When the unit found at the aimed cell does not report that cell through Contains, the
		// aim moves to its attack pivot relative to the attacker.
		if (incomingUnit != null && incomingUnit.Contains(target) == false)
		{
			targetPosition = target = incomingUnit.GetAttackPivot(attacker.positions[0]);
			hitPosition = target;
		}

		List<SimTarget> defenders = Attack(attacker, target, false);

		// If nothing was struck, defender keeps the unit found at the aimed cell.
		SimTarget defender = incomingUnit;

		bool is_defender_alive;
		List<SimTarget> counter_defenders;

		if (defenders.Count > 0)
		{
			defender = defenders[0];
			// Damage is still pending, so survival is judged by HP against damage_taken rather
			// than by HP alone.
			is_defender_alive = defender.Hp > defender.damage_taken;
		
			if (is_defender_alive && !defender.HasBuff("confusion") && defender.DamageType != "none"
				&& CanAttack(defender, attacker) && Roll(100, defender.Counter))
			{
				counter_defenders = Attack(defender, attacker.positions[0], true);
				if(counter_defenders != null && counter_defenders.Count >0)
				{
					// Fury for being countered is granted only when the counter struck something.
					attacker.AddFury(GameConfig.FuryPoint.CounterAttacked);
				}
			}
		}

		// Applying damage only now means the counter above was resolved with pre-attack HP values.
		ApplyDamage(attacker);
		foreach (var d in defenders)
		{
			ApplyDamage(d);
		}

		foreach (var d in defenders)
		{
			ApplyExp(attacker, d);
		}

		// The defender earns experience only if its counter dealt damage, since ApplyExp needs a
		// positive damage_taken on the attacker.
		if (defender != null)
		{
			ApplyExp(defender, attacker);
		}

		AddHistory(attacker, defenders);
	}

	/// <summary>
	/// Returns the first live mine on the ground layer under any cell of the attacker's footprint,
	/// or null.
	/// </summary>
	SimObstacle CheckActivateMine(SimTarget attacker)
	{
		if (attacker != null && attacker.positions != null)
		{
			foreach (JsonPosition pos in attacker.positions)
			{
				if (isValidPos(pos))
				{
					SimTarget t = ground[pos.y, pos.x];
					if (t != null && t is SimObstacle && t.Category == "mine")
					{
						if (t.Hp > 0)
						{
							return (SimObstacle)t;
						}
					}
				}
			}
		}

		return null;
	}

	public bool isValidPos(JsonPosition pos)
	{
		if (0 <= pos.x && pos.x < max_columns
			&& 0 <= pos.y && pos.y < max_rows)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides what an attack aimed at (x, y) actually strikes. Counterattacks and howitzer-type
	/// weapons strike the aimed target. Sniper rifles are stopped only by obstacles whose option
	/// contains "wall", struck at the wall's first cell. Other non-mine attackers are stopped by
	/// any live obstacle or wall unit on the blocking path, struck at the cell GetWallHitPosition
	/// chooses.
	/// </summary>
	SimTarget FindDefender(SimTarget attacker, int x, int y, bool isCounterAttack)
	{
		SimTarget defender = GetTargetByPosition(x, y);

		bool isHowitzerDamageType = attacker.IsHowitzerDamageType();
		if (isCounterAttack || isHowitzerDamageType)
		{
			return defender;
		}

		var myPos = new JsonPosition(x, y);
		var posList = new List<JsonPosition>() { myPos };

		bool isSniperRifle = attacker.DamageType == "sniper rifle";
		if (isSniperRifle)
		{
			// Half the grid width is passed as the column limit of the blocking path.
			int X_POSITION_MAX = max_columns / 2;
			var positionList = attacker.GetBlockObstaclePositions(posList, X_POSITION_MAX);
			if (positionList != null)
			{
				var wall = GetDefenderObstacle(positionList, FilterOption: "wall", excludeTarget: defender);
				if (wall != null)
				{
					defender = wall;
					this.hitPosition = wall.positions[0];
				}
			}

			return defender;
		}

		if (attacker is SimMine == false)
		{
			int X_POSITION_MAX = max_columns / 2;
			var positionList = attacker.GetBlockObstaclePositions(posList, X_POSITION_MAX);
			if (positionList != null)
			{
				SimTarget block = GetDefenderObstacle(positionList, FilterOption: "", excludeTarget: defender);

				if (block != null && block != defender)
				{
					defender = block;
					this.hitPosition = GetWallHitPosition(block, myPos);
				}
			}
		}

		return defender;
	}

	/// <summary>
	/// Picks the cell of the blocker in the target's row that lies farthest from the target. For a
	/// wall on (3,2) and (4,2) and a target at (7,2) the distances are 4 and 3, so (3,2) is chosen;
	/// if no cell shares the row, the first cell is returned.
	/// </summary>
	JsonPosition GetWallHitPosition(SimTarget target, JsonPosition targetPos)
	{
		const int INVALID_VALUE = -1;
		int siftAbs = INVALID_VALUE;

		JsonPosition resultPos = target.positions[0];

		foreach (JsonPosition pos in target.positions)
		{
			if (pos.y != targetPos.y)
			{
				continue;
			}

			int siftTmp = Mathf.Abs(pos.x - targetPos.x);

			if (siftAbs < 0 || siftTmp > siftAbs)
			{
				siftAbs = siftTmp;
				resultPos = pos;
			}
		}

		return resultPos;
	}

	/// <summary>
	/// AI reachability check: false when a blocker other than the defender, or a wall for sniper
	/// rifles, lies on the path to the defender's cells. When VERSION_HOWITZER_AI_IGNORE_WALL is
	/// usable, howitzer types always reach.
	/// </summary>
	bool IsInHitPosition(SimTarget attacker, SimTarget defender)
	{
		if (attacker != null && defender != null)
		{
			if (CombatSimulator.IsVersionUsable(CombatSimulator.VERSION_HOWITZER_AI_IGNORE_WALL))
			{
				bool isHowitzerDamageType = attacker.IsHowitzerDamageType();
				if (isHowitzerDamageType)
				{
					return true;
				}
			}

			int X_POSITION_MAX = max_columns / 2;
			var positionList = attacker.GetBlockObstaclePositions(defender.positions, X_POSITION_MAX);
			if (positionList != null)
			{
				bool isSniperRiffleDamageType = attacker.DamageType == "sniper rifle";
				string FilterOption = "";
				if (isSniperRiffleDamageType)
				{
					FilterOption = "wall";
				}

				var hit_obstacle = GetDefenderObstacle(positionList, FilterOption, excludeTarget: defender);
				if (hit_obstacle != null && hit_obstacle != defender)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Yields the bunker before the unit or obstacle in the same cell, so callers that stop at the
	/// first match prefer the bunker.
	/// </summary>
	IEnumerable GetFieldTargets(JsonPosition pos)
	{
		if (isValidPos(pos))
		{
			var bunker = mBunker[pos.y, pos.x];
			if (bunker != null)
			{
				yield return bunker;
			}

			var unit_or_obstacle = mField[pos.y, pos.x];
			if (unit_or_obstacle != null)
			{
				yield return unit_or_obstacle;
			}
		}
	}

	/// <summary>
	/// Returns the first live blocker along posList in list order, other than excludeTarget: an
	/// obstacle whose Option contains FilterOption (an empty filter accepts any obstacle) or a unit
	/// flagged isWall. Ordinary live units never block.
	/// </summary>
	SimTarget GetDefenderObstacle(List<JsonPosition> posList, string FilterOption, SimTarget excludeTarget)
	{
		if (posList != null)
		{
			foreach (var pos in posList)
			{
				foreach (SimTarget target in GetFieldTargets(pos))
				{
					if (target != null
						&& target != excludeTarget
						&& target.Hp > 0)
					{
						if (target is SimObstacle)
						{
							var obstacle = (SimObstacle)target;
							if (string.IsNullOrEmpty(FilterOption)
								|| (string.IsNullOrEmpty(obstacle.Option) == false
									&& obstacle.Option.IndexOf(FilterOption) >= 0))
							{
								return target;
							}
						}
						else if (target is SimUnit && target.isWall)
						{
							return target;
						}
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Runs the attack phase or the counter phase. Units in defense or dodge stance do nothing, and
	/// non-damage weapons are disabled. Otherwise the real defender is resolved: a counter strikes
	/// only that target and never a bunker it aimed at, while a normal attack strikes each allowed
	/// target in the damage area once.
	/// </summary>
	List<SimTarget> Attack(SimTarget attacker, JsonPosition target, bool is_counter_attack)
	{
		Log("{0} phase: {1}",
			!is_counter_attack ? "ATTACK" : "COUNTER ATTACK", attacker.Name);
		List<SimTarget> defenders = new List<SimTarget>();

		if (attacker.Stance == "defense" || attacker.Stance == "dodge")
		{
			Log("pass by stance={0}", attacker.Stance);
			attacker.action = "pass";
		}
		else if (attacker.HasNonDamageWeapon)
		{
			Log("not attackable weapon");
			attacker.action = "disable";
		}
		else
		{
			SimTarget defender = FindDefender(attacker, target.x, target.y, is_counter_attack);

			if (defender != null)
			{
				// When a blocker is struck instead of the aimed target, the aim moves onto the
				// blocker so the damage area centres there.
				if (defender.Contains(target) == false)
				{
					target = defender.positions[0];
				}
				else if (is_counter_attack && defender is SimObstacle)
				{
					var obstacle = (SimObstacle)defender;
					if (obstacle.Category == "bunker")
					{
						return defenders;
					}
				}
			}

			attacker.action = "attack";

			bool useFury = false;
			bool isHitDamageTypeNotHowitzer = attacker.DamageType != "railway howitzer";
			
			if (is_counter_attack)
			{
				Hit(attacker, defender, target, out useFury);
				defenders.Add(defender);
			}
			else
			{
				// An attacker with no positions of its own uses the aimed cell as the area origin.
				var center = attacker.positions.Count > 0 ? attacker.positions[0] : target;
				var damageArea = attacker.GetDamageArea(center, target);
				foreach (var pos in damageArea)
				{
					if (isHitDamageTypeNotHowitzer)
					{
						// With preventWallSplashDamage on, splash cells that have a wall between
						// them and the impact column are skipped; railway howitzers ignore walls.
						if (ContentsConfig.preventWallSplashDamage
							&& IsProtectByWall(target, pos))
						{
							continue;
						}
					}
					
					SimTarget t = GetTargetByPosition(pos);
					// A target covering several area cells is struck only once.
					if (t != null && !defenders.Contains(t)	&& CanAttack(attacker, t))
					{
						Log("alive target found: {0}", t);

						bool useFuryByHit;
						Hit(attacker, t, target, out useFuryByHit);
						useFury = useFury ? true : useFuryByHit;
						defenders.Add(t);
					}
				}
			}

			// Fury is spent only if at least one hit landed while fury was active.
			if (useFury && attacker.isFury)
			{
				UseFury(attacker);
			}
		}

		return defenders;
	}

	/// <summary>
	/// Checks for a wall between a splash cell and the impact point in the same row, scanning
	/// toward the impact column: rightward from damagePos.x + 1 when the impact is in columns 0 to
	/// 4, leftward otherwise. E.g. impact at x = 3 and splash at x = 1 checks columns 2 and 3.
	/// </summary>
	bool IsProtectByWall(JsonPosition hitPos, JsonPosition damagePos)
	{
		int range = max_columns / 2;
		bool isMyForceRight = hitPos.x < range;
		if (isMyForceRight)
		{
			for (int columnPos = damagePos.x + 1; columnPos <= hitPos.x; columnPos++)
			{
				bool isExistWall = IsExistWall(columnPos, damagePos.y);
				if (isExistWall)
				{
					return true;
				}
			}
		}
		else
		{
			for (int columnPos = damagePos.x - 1; columnPos >= hitPos.x; columnPos--)
			{
				bool isExistWall = IsExistWall(columnPos, damagePos.y);
				if (isExistWall)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Goes through GetTargetByPosition with bunkers checked, so a live bunker flagged isWall
	/// counts as a wall.
	/// </summary>
	bool IsExistWall(int x, int y)
	{
		SimTarget origin = GetTargetByPosition(x, y);
		if (origin != null && origin.isWall)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Rolls one strike. A Dice(1, 100) roll at or below HitRoll hits; a second roll against
	/// CriticalRoll doubles the damage, and final damage is at least 1. An invincible buff absorbs
	/// the whole amount into its points. Results go into defender.hit, damage_taken, exp_boost and
	/// delay; HP is not changed here.
	/// </summary>
	void Hit(SimTarget attacker, SimTarget defender, JsonPosition center, out bool useFury)
	{
		string hit;
		int damage = 0;
		
		float hitBoost = attacker.GetHitBoost(defender, center);
		float damageBoost = attacker.GetDamageBoost(defender, center);
		float criticalBoost = attacker.GetCriticalBoost(defender, center);
		float expBoost = attacker.GetExpBoost(defender, center);
		float hitDelay = attacker.GetHitDelay(defender, center, max_columns / 2);

		useFury = false;
		int finalHitBonus = 0;

		// The hit die is rolled even when pinpoint later sets it to 0, so the seeded sequence
		// advances the same way either way.
		int randVal = Dice(1, 100);
		if (attacker.isFury )
		{
			string category = attacker.GetBuffCategory();
			if (category == "confusion")
			{
				hitBoost = 1.0f;
				var leadershipDiff = attacker.Leadership - defender.Leadership;
				// Confusion fury ignores hit boosts and adds a bonus from the leadership
				// difference scaled by the fury value; e.g. a difference of 4 at fury 100 gives 4
				// * 30 / 13 = 9 in integer division.
				finalHitBonus = leadershipDiff * (130 - attacker.Fury) / 13; // 10 -> 100%
			}
			else if (category == "pinpoint")
			{
				// Pinpoint fury always hits (roll 0) and scales the damage boost linearly from the
				// configured minimum at FuryEnableUsePoint to the maximum at FURY_MAX; with the
				// defaults 1.5 and 2.2, halfway between them gives 1.85.
				randVal = 0;
				int MAX_FURY_POINT = (int)GameConfig.FuryEnableUsePoint;
				float add_percentage_min = Util_ServerValue.GetConfigFloat("fury_pinpoint_damage_bonus_min", 1.5f);
				float add_percentage_max = Util_ServerValue.GetConfigFloat("fury_pinpoint_damage_bonus_max", 2.2f);
				float add_percentage_diff = add_percentage_max - add_percentage_min;

				float add_percentage = add_percentage_min 
					+ (add_percentage_diff * (attacker.Fury - MAX_FURY_POINT) / (GameConfig.FURY_MAX - MAX_FURY_POINT));

				damageBoost = damageBoost * add_percentage;
			}
		}

		int critical_dice = -1;
		bool test = false;
		if (randVal <= HitRoll(attacker, defender, hitBoost, finalHitBonus, test))
		{
			critical_dice = Dice(1, 100);
			float base_damage = DamageRoll(attacker, defender, damageBoost, test);

			if (critical_dice <= CriticalRoll(attacker, defender, criticalBoost, test))
			{
				base_damage *= 2;
				hit = "critical";
				defender.AddFury(GameConfig.FuryPoint.CriticalDamaged);
			}
			else
			{
				hit = "hit";
				defender.AddFury(GameConfig.FuryPoint.Damaged);
			}

			// Rounding happens after the critical doubling, and even a zero base still deals 1.
			int finalDamage = Mathf.Max(1, UT.Math.RoundToInt(base_damage));
			damage = finalDamage;

			if (defender != null)
			{
				var invincible = defender.GetBuff("invincible");
				if (invincible != null)
				{
					// The absorbed amount still sizes any buff created below, since that buff uses
					// finalDamage.
					invincible.UsePoint(damage);
					damage = 0;
				}
			}

			// Buff weapons attach their buff only to units, sized from the pre-absorb damage;
			// obstacles only take the damage.
			if (attacker.HasBuffWeapon && defender is SimUnit)
			{
				var buff = attacker.CreateBuff(finalDamage);

				if(attacker.isFury == true)
				{
					useFury = true;
				}

				AttachBuff((SimUnit)defender, buff);
			}
			else if (attacker.isFury)
			{
				useFury = true;
			}
		}
		else
		{
			hit = "miss";
			damage = 0;
			// A miss gives no experience boost and adds miss fury to the attacker.
			expBoost = 1.0f;
			attacker.AddFury(GameConfig.FuryPoint.AttackMiss);
		}

		Log("{0}! (hit={1} critical={2})", hit.ToUpper(), randVal, critical_dice);
		defender.hit = hit;
		defender.damage_taken = damage;
		defender.exp_boost = expBoost;
		defender.delay = hitDelay;
	}

	bool IsAlwaysHit(JsonBuff buff)
	{
		if (buff.category == "heal"
			|| buff.category == "repair"
			|| buff.category == "invincible")
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Subtracts a positive pending damage_taken from HP. Heals store negative damage_taken and are
	/// skipped, and targets already at zero HP are left alone.
	/// </summary>
	void ApplyDamage(SimTarget defender)
	{
		if (defender.damage_taken <= 0)
		{
			return;
		}

		if (defender.Hp <= 0)
		{
			Log("defender is already dead: {0}", defender);
			return;
		}

		defender.Hp -= defender.damage_taken;
		Log("{0} take {1} damage! hp=({2}/{3})", defender.Name, defender.damage_taken, defender.Hp, defender.HpMax);
		string message = string.Format("{0} take {1} damage! hp=({2}/{3})", defender.Name, defender.damage_taken, defender.Hp, defender.HpMax);
		Debug.LogWarning(">>>>>BAT-ApplyDamage-------" + message);
	}

	/// <summary>
	/// Grants experience for damage done to defender: 10 for the strike plus 10 for a kill,
	/// converted by GetUnitExp for the attacker's category, floored at COMBAT_MIN_EXP and scaled by
	/// the defender's exp_boost. A kill also emits a kill-reward event when the defender has a
	/// reward and gives fury to each living unit in the dead unit's force.
	/// </summary>
	void ApplyExp(SimTarget attacker, SimTarget defender)
	{
		if (attacker.Hp <= 0)
		{
			return;
		}

		if (defender.damage_taken <= 0)
		{
			return;
		}

		int combatExp = 10;
		int killExp = 0;

		if (defender.Hp <= 0)
		{
			Log("{0} DEAD!!", defender.Name);
			killExp = 10;

			// kill reward
			JsonRewardType reward = defender.KillReward;
			if (reward != null)
			{
				events.Add(new JsonEvent("kill-reward", new JsonEventKillReward(defender.Key, reward)));
			}

			if (defender is SimUnit){
				var simUnit = (SimUnit)defender;
				if (simUnit.force != null)
				{
					foreach (var unit in simUnit.force.units)
					{
						if (unit.Hp > 0)
						{
							unit.AddFury(GameConfig.FuryPoint.UnitDead);
						}
					}
				}
			}
		}

		int orginalExp = combatExp + killExp;
		int exp = Util_ServerValue.Combat.GetUnitExp(orginalExp, attacker.Category);
		int finalExp = Mathf.Max(GameConfig.COMBAT_MIN_EXP, exp);
		Log("exp({0}): combat({1}) + kill({2} = {3})",
			finalExp, combatExp, killExp, exp);

		// E.g. a floored value of 20 with an exp_boost of 1.5 becomes 30; fractions are truncated.
		finalExp = (int)(finalExp * defender.exp_boost);
		Log("exp({0}): {1}% boost", finalExp, defender.exp_boost * 100);

		if (attacker is SimUnit)
		{
			add_exp((SimUnit)attacker, finalExp);
		}
	}

	/// <summary>
	/// Adds experience to a living player unit below the level cap and runs level-ups; enemy and
	/// non-player units get nothing. With promotion enabled, a unit at MAX_UNIT_LEVEL still gains
	/// experience but it is clamped to ExpMax, and units above that level get nothing.
	/// </summary>
	void add_exp(SimUnit unit, int exp)
	{
		if (exp <= 0)
		{
			return;
		}

		if (unit.force == EnemyForce)
		{
			return;
		}

		DebugHelper.Assert(unit.Hp > 0, "dead unit got exp");

		if (ContentsConfig.enableUnitPromote)
		{
			if (unit.Level >= GameConfig.MAX_UNIT_LEVEL + 1)
			{
				return;
			}
		}
		else
		{
			if (unit.Level >= GameConfig.MAX_UNIT_LEVEL)
			{
				return;
			}
		}

		if (unit.IsPlayerUnit == false)
		{
			return;
		}

		unit.exp_taken += exp;
		unit.Exp += exp;

		Log("{0} get +{1} exp. (level={2} exp={3}/{4})",
			unit.Name, exp, unit.Level, unit.Exp, unit.ExpMax);

		if (ContentsConfig.enableUnitPromote)
		{
			if (unit.Level >= GameConfig.MAX_UNIT_LEVEL)
			{
				unit.Exp = Mathf.Min(unit.Exp, unit.ExpMax);
				return;
			}
		}

		// Each level-up adds 1 max HP and carries the surplus: exp 130/100 becomes the next level
		// with 30 kept toward that level's requirement from unitLevelInfo. Several levels can be
		// gained in one call.
		while (unit.Level < GameConfig.MAX_UNIT_LEVEL &&
			unit.Exp >= unit.ExpMax)
		{
			unit.HpMax += 1;  // +1 by rule

			// When HP is not refilled (ladder, replay or corps combat), no level-up event is
			// emitted.
			bool reportLevelUp = true;
			if (HPFullByLevelUp)
			{
				unit.Hp = unit.HpMax;

				if (unit.HasFury)
				{
					unit.Fury = GameConfig.FURY_MAX;
				}
			}
			else
			{
				reportLevelUp = false;
			}

			unit.Level += 1;
			unit.Exp -= unit.ExpMax;
			unit.ExpMax = Mode.meta.unitLevelInfo[unit.Level].exp;

			Log("{0} Level UP! level={1} exp={2}/{3}",
				unit.Name, unit.Level, unit.Exp, unit.ExpMax);

			if (reportLevelUp)
			{
				events.Add(new JsonEvent("unit-levelup",
					new JsonEventUnitLevelUp(unit.Key, unit.Level, new JsonUnitAttributes(), null)));
			}
		}
	}


	/// <summary>
	/// Hit chance in percent: (DEFAULT_HIT + accuracy) * 100 / (100 + evade), plus finalBonus and
	/// any defender "hit" buff, then scaled by boost, which a dodging defender lowers by 0.3 when
	/// test is false. E.g. 90 against evade 20 gives 75, and dodge with boost 1.0 makes it 52.
	/// </summary>
	int HitRoll(SimTarget attacker, SimTarget defender, float boost, int finalBonus, bool test)
	{
		float accuracy = 0f;
		if (attacker != null)
		{
			accuracy = attacker.Accuracy 
				+ attacker.GetAbilityBonus("accuracy", defender.SubCategory);
		}

		float evade = defender.Evade
			+ defender.GetAbilityBonus("evade", attacker.DamageType);

		int denominator = (100 + (int)evade);
		int hit = 0;
		// With evade of -100 or lower the division is avoided and the chance starts at 100 before
		// bonuses.
		if (denominator <= 0)
		{
			hit = 100;
		}
		else
		{
			hit = (int)((GameConfig.DEFAULT_HIT + accuracy) * 100 / denominator);
		}
		hit += finalBonus;

		if (test == false)
		{
			Log("hit({0}%) = attacker({1}) vs. defender({2})", hit, accuracy, evade);
		}

		var buff = defender.GetBuff("hit");
		if (buff != null)
		{
			int effectVal = buff.compute_effect(hit);
			hit += effectVal;
			if (test == false)
			{
				Log("hit({0}%) : {1} hit bonus by hit buff", hit, buff.effect);
			}
		}

		if (defender.Stance == "dodge")
		{
			if (test == false)
			{
				boost -= 0.3f;
				Log("30% hit penalty by dodge stance");
			}
		}

		hit = (int)(hit * boost);

		if (test == false)
		{
			Log("hit({0}%): {1}% boost", hit, boost * 100);
		}
		
		return hit;
	}

	/// <summary>
	/// Critical chance is the attacker's Critical scaled by boost; the defender plays no part. E.g.
	/// 12 with boost 1.5 gives 18.
	/// </summary>
	int CriticalRoll(SimTarget attacker, SimTarget defender, float boost, bool test)
	{
		int attackerCritical = attacker == null ? 0 : attacker.Critical;
		int critical = attackerCritical;
		if (test == false)
		{
			Log("critical({0}%): attacker({1}) vs. defender(0)", critical, attackerCritical);
		}
		
		critical = (int)(critical * boost);
		if (test == false)
		{
			Log("critical({0}): {1}% boost", critical, boost * 100);
		}

		return critical;
	}

	/// <summary>
	/// Damage is attack * 100 / (100 + armor), where attack includes an ability bonus against the
	/// defender's subcategory and any invincible adjustment. A defender "damage" buff is then added
	/// and the total scaled by boost, less 0.5 against a defending target when test is false. E.g.
	/// attack 50 against armor 25 gives 40, halved to 20 by defense stance.
	/// </summary>
	int DamageRoll(SimTarget attacker, SimTarget defender, float boost, bool test)
	{
		float attack = 0f;
		int range = 0;
		if (attacker != null)
		{
			int abilityInc = attacker.GetAbilityBonus("attack", defender.SubCategory);
			attack = attacker.Attack + abilityInc;
			
			var invincible = attacker.GetBuff("invincible");
			if (invincible != null)
			{
				attack = invincible.compute_effect((int)attack);
			}

			range = attacker.GetDist(defender);
		}

		int armor = defender.Armor
			+ defender.GetAbilityBonus("armor", attacker.DamageType);
			
		int damage = (int)(attack * 100 / (100 + armor));
		if (test == false)
		{
			Log("damage({0}) = attacker({1}) vs. defender({2})",
				damage, attack, armor);
		}

		var buff = defender.GetBuff("damage");
		if (buff != null)
		{
			int dmgBuffVal = buff.compute_effect(damage);
			damage += dmgBuffVal;
			if (test == false)
			{
				Log("damage({0}): {1} damage bonus by damage buff",
					damage, buff.effect);
			}
		}

		if (defender.Stance == "defense")
		{
			if (test == false)
			{
				boost -= 0.5f;
				Log("50% damage penalty by defense stance");
			}
		}

		damage = (int)(damage * boost);

		if (test == false)
		{
			Log("damage({0}): {1}% boost", damage, boost * 100);
		}

		return damage;
	}

	/// <summary>
	/// spawn_unitid holds the original id of the unit to drop in, and int.Parse throws on text that
	/// is not a number. Bunkers, ground objects and the obstacles map stay as they were.
	/// </summary>
	void CallAirborne(SimTarget attacker, JsonPosition target, string spawn_unitid)
	{
		int spawn_unitid_int = int.Parse(spawn_unitid);

		// Airborne rebuilds the grid's units, the forces and the order from the saved combat model,
		// keeping obstacles in place. Units
		// spawned since the last Save are missing unless the model was updated.
		var oldField = mField;
		mField = new SimTarget[max_rows, max_columns];
		for (int y = 0; y < max_rows; y++)
		{
			for (int x = 0; x < max_columns; x++)
			{
				if (oldField[y, x] is SimObstacle)
				{
					mField[y, x] = oldField[y, x];
				}
			}
		}
		forces = new List<SimForce>();
		units = new Dictionary<string, SimUnit>();

		SimUnit target_unit = null;
		float min_combat_speed = 1000.0f;

		foreach (JsonCombatForce jsFOrce in CombatSimulator.Instance.combat.forces)
		{
			var category = jsFOrce.category == "player" ? "allies" : "axis";

			var f_ = new SimForce(jsFOrce, category);

			forces.Add(f_);
			if (category == "allies")
			{
				allies = f_;
			}
			else
			{
				axis = f_;
			}

			foreach (var unit in f_.units)
			{
				if (unit.IsAlive == false)
				{
					continue;
				}

				if (unit.model.turn == 0 || unit.model.wasSpawned)
				{
					Add(unit);

					min_combat_speed = Mathf.Min(min_combat_speed, unit.CombatSpeed);

					if (unit.model.original == spawn_unitid_int)
					{
						target_unit = unit;
					}
				}
			}
		}

		if (target_unit != null)
		{
			// The dropped unit gets a speed just under the slowest placed unit, e.g. 11.999999
			// when the minimum is 12, before the order is rebuilt.
			target_unit.CombatSpeed = min_combat_speed - 0.000001f;
		}

		battle_order = new BattleOrder(units, max_columns, (CombatSimulator.Instance.combat.givePlayerCombatAdvantage));
		
		this.targetPosition = target;
		AddHistory(attacker);
	}
	
	/// <summary>
	/// Heals and cures each allowed target in the area. Each heal is the attacker's Attack plus a
	/// buff effect computed from the target's HpMax, capped at missing HP; any dot or fire buff is
	/// removed first with a remove-buff event. Targets record negative damage_taken so ApplyDamage
	/// ignores them.
	/// </summary>
	void Heal(SimTarget attacker, JsonPosition target, bool test)
	{
		Debug.LogWarning(">>>>>BAT-Heal--------------" + attacker.Name + ":" + (target == null ? string.Empty : target.x + "," + target.y) + ":" + test);

		DebugHelper.Assert(attacker.HasHealingWeapon, "no healing weapon: " + attacker.GetBuffCategory());

		var buff = attacker.CreateBuff();
		if (attacker.isFury)
		{
			UseFury(attacker);
		}

		List<SimTarget> defenders = new List<SimTarget>();
		{
			var center = attacker.positions.Count > 0 ? attacker.positions[0] : target;
			var damageArea = attacker.GetDamageArea(center, target);
			foreach (var pos in damageArea)
			{
				SimTarget t = GetTargetByPosition(pos);
				if (t != null && !defenders.Contains(t) && CanAttack(attacker, t))
				{
					Log("alive target found: {0}", t);

					int effectVal = buff.compute_effect(t.HpMax);
					var invincible = attacker.GetBuff("invincible");
					if (invincible != null)
					{
						effectVal = invincible.compute_effect(effectVal);
					}

					int healVal = attacker.Attack + effectVal;

					if (test == false)
					{
						Log("heal({0}) = hp_max({1}) * buff({2})", healVal, t.HpMax, buff.effect);
					}

					// cure
					var dot = t.GetBuff("dot");
					if (dot != null)
					{
						events.Add(new JsonEvent("remove-buff",
							new JsonEventApplyBuff(t.Key, dot)));
						DetachBuff(t, dot);
						t.RemoveBuff(dot.category);
					}
					var fire = t.GetBuff("fire");
					if (fire != null)
					{
						events.Add(new JsonEvent("remove-buff",
							new JsonEventApplyBuff(t.Key, fire)));
						DetachBuff(t, fire);
						t.RemoveBuff(fire.category);
					}

					// heal
					healVal = Mathf.Min(healVal, t.HpMax - t.Hp);
					if (healVal > 0)
					{
						t.Hp += healVal;
						Log("{0} healed by {1}", t.Name, healVal);
					}

					// hit history for rendering
					t.hit = "healed";
					t.damage_taken = -healVal;
					defenders.Add(t);
				}
			}
		}

		int combatExp = 10;
		if (combatExp > 0)
		{
			if (attacker is SimUnit)
			{
				// Healing fury is skipped when fury was the chosen action this turn.
				if (!isFury)
				{
					attacker.AddFury(GameConfig.FuryPoint.Healing);
				}
				int exp = Util_ServerValue.Combat.GetUnitExp(combatExp, attacker.Category);
				add_exp((SimUnit)attacker, exp);
			}
		}

		attacker.action = attacker.GetBuffCategory();

		this.targetPosition = target;
		this.hitPosition = target;
		AddHistory(attacker, defenders);
	}

	/// <summary>
	/// A pass heals a living unit below PassHealRatioMax of its HP by HpMax * PassHealRatio, capped
	/// at PassHealMax and at HpMax, and adds rest fury; outside OneWorld the heal is at least 1.
	/// E.g. 1000 max HP with ratio 0.05 and cap 30 heals 30.
	/// </summary>
	void Rest(SimUnit attacker)
	{
		if (attacker.IsAlive)
		{
			int restHealing = 0;
			float hpRatio = attacker.Hp / (float)attacker.HpMax;
			if(hpRatio < Util_ServerValue.Combat.PassHealRatioMax)
			{
				restHealing = Mathf.Min(Util_ServerValue.Combat.PassHealMax,
				                        (int)(attacker.HpMax * Util_ServerValue.Combat.PassHealRatio));

				if (Version.isOneWorld())
				{
					restHealing = Mathf.Max(0, restHealing);
				}
				else
				{
					restHealing = Mathf.Max(1, restHealing);
				}
			}

			if (restHealing > 0)
			{
				attacker.Hp += restHealing;
				if (attacker.Hp > attacker.HpMax)
				{
					attacker.Hp = attacker.HpMax;
				}
				Log("{0} rest: +{1}hp", attacker.Name, restHealing);
			}

			attacker.AddFury(GameConfig.FuryPoint.Rest);
		}

		// Dead units also reach here and still get a pass entry.
		attacker.action = "pass";
		attacker.Stance = "normal";
		AddHistory(attacker);
	}

	/// <summary>
	/// Replaces any buff of the same category, undoing its evade change first, then adds the new
	/// one. An evade buff changes Evade immediately by an amount computed from EvadeMax and stores
	/// it in effect_value so DetachBuff can take it back.
	/// </summary>
	void AttachBuff(SimTarget target, JsonBuff new_buff)
	{
		string buffName = new_buff.category;
		int duration = new_buff.duration;
		string effect = new_buff.effect;

		if (target.HasBuff(buffName))
		{
			Log("duplicated buff: {0}", buffName);
			JsonBuff old_buff = target.GetBuff(buffName);
			DetachBuff(target, old_buff);
			target.RemoveBuff(buffName);
		}

		Log("{0} buff attached: duration={1} effect={2}",
			buffName, duration, effect);

		if (buffName == "evade")
		{
			int effectVal = new_buff.compute_effect(target.EvadeMax);
			new_buff.effect_value = effectVal;
			target.Evade += effectVal;
			Log("{0} evade {1}", effectVal,
				effectVal <= 0 ? "decreased" : "increased");
		}
		else if (buffName == "dot")
		{
			int effectVal = new_buff.compute_effect(target.HpMax);
			// applying will be in UpdateBuff
		}

		target.AddBuff(new_buff);
	}

	void DetachBuff(SimTarget target, JsonBuff buff)
	{
		Log("{0} buff detached", buff.category);

		// Only evade keeps a stored change to reverse; other categories need no undo here.
		if (buff.category == "evade")
		{
			// Evade is restored by effect_value, which AttachBuff sets to the amount added, so the
			// restore undoes the change.
			target.Evade -= buff.effect_value;
			Log("{0} evade restored", -buff.effect_value);
		}
	}

	/// <summary>
	/// Runs UpdateBuff for each living unit in every force's unit list.
	/// </summary>
	void UpdateBuffAll()
	{
		foreach (SimForce f in forces)
		{
			foreach (SimUnit unit in f.units)
			{
				if (unit.Hp <= 0)
				{
					continue;
				}

				UpdateBuff(unit);
			}
		}
	}

	/// <summary>
	/// Decrements active_turn on each buff of the unit that just acted; duration is counted
	/// separately by UpdateBuff.
	/// </summary>
	void UpdateBuffTurn(SimUnit target)
	{
		if (target.buffs.Count == 0)
		{
			return;
		}

		Log("[update_buff_turn] target={0} buffs={1}",
			target.Name, target.buffs.ToString());
		foreach (JsonBuff buff in target.buffs)
		{
			buff.active_turn --;
		}
	}

	/// <summary>
	/// Fire ticks at the start of the burning unit's turn. A negative effect is clamped so it never
	/// exceeds current HP, added to damage_taken and reported with an update-buff event; invincible
	/// units skip the tick. E.g. effect -15 on a unit with 10 HP queues 10.
	/// </summary>
	void UpdateAttackerBuff(SimUnit target)
	{
		if (target.buffs.Count == 0)
		{
			return;
		}

		foreach (JsonBuff buff in target.buffs)
		{
			bool notify = false;

			if (buff.category == "fire")
			{
				JsonBuff invincible = target.GetBuff("invincible");
				if(invincible != null)
				{
					continue;
				}

				int effectVal = int.Parse(buff.effect);
				if (effectVal < 0)
				{
					buff.effect_value = effectVal = Mathf.Max(effectVal, -target.Hp);

					// Without VERSION_FIRE_DOT_FIX the HP drops here at once; with it the queued
					// damage waits for ApplyDamage.
					bool isFixedVersion = CombatSimulator.IsVersionUsable(
						CombatSimulator.VERSION_FIRE_DOT_FIX);
					// NOTE: when attacker has fire buff, should handle with ApplyDamage()
					if (isFixedVersion == false)
					{
						target.Hp += effectVal;
					}

					target.damage_taken += -effectVal;

					notify = true;
				}
			}

			if (notify)
			{
				events.Add(new JsonEvent("update-buff",
					new JsonEventApplyBuff(target.Key, buff)));
			}
		}
	}

	/// <summary>
	/// Per-round tick for one unit: dot changes HP, each buff's duration drops by one, and expired
	/// buffs are detached. Events go into the last history entry, so one must exist.
	/// </summary>
	void UpdateBuff(SimUnit target)
	{
		if (target.buffs.Count == 0)
		{
			return;
		}

		Log("[update_buff] target={0} buffs={1}",
			target.Name, target.buffs.ToString());

		foreach (JsonBuff buff in target.buffs)
		{
			bool notify = true;

			if (buff.category == "dot")
			{
				int effectVal = buff.compute_effect(target.HpMax);
				if (effectVal > 0)
				{
					// Positive dot heals at most the missing HP and negative dot takes at most the
					// current HP: +20 on 95/100 heals 5, and -20 on 8 HP deals 8.
					buff.effect_value = effectVal = Mathf.Min(effectVal, target.HpMax - target.Hp);
				}
				else if (effectVal < 0)
				{
					buff.effect_value = effectVal = Mathf.Max(effectVal, -target.Hp);
				}
				target.Hp += effectVal;
			}

			buff.duration--;
			if (buff.is_over)
			{
				notify = false;
				history[history.Count - 1].AddEvent("remove-buff",
					new JsonEventApplyBuff(target.Key, buff));
				DetachBuff(target, buff);
			}

			if (notify)
			{
				history[history.Count - 1].AddEvent("apply-buff",
					new JsonEventApplyBuff(target.Key, buff));
			}
		}

		// Expired buffs are removed after the loop because the list cannot change while foreach
		// walks it.
		target.buffs.RemoveAll((b) => b.is_over);
		Log("[final] buffs={0}", target.buffs.ToString());
	}

	/// <summary>
	/// Attaches the attacker's buff to each allowed target in the area. When
	/// VERSION_BUFF_TO_BUNKER_UNIT_FIX is usable, bunkers are looked past so the unit inside can be
	/// buffed. Fury and experience are spent only if at least one target took the buff.
	/// </summary>
	void ApplyBuff(SimTarget attacker, JsonPosition target)
	{
		var newBuff = attacker.CreateBuff();
		bool isAttacked = false;
		bool isUnitCheckAllowed = CombatSimulator.IsVersionUsable(
			CombatSimulator.VERSION_BUFF_TO_BUNKER_UNIT_FIX) == false;

		List<SimTarget> defenders = new List<SimTarget>();
		
		var center = attacker.positions.Count > 0 ? attacker.positions[0] : target;
		var damageArea = attacker.GetDamageArea(center, target);
		foreach (var pos in damageArea)
		{
			SimTarget t = GetTargetByPosition(pos, checkBunker: isUnitCheckAllowed);
			if (t != null && !defenders.Contains(t) && CanAttack(attacker, t))
			{
				Log("alive target found: {0}", t);

				isAttacked = true;
				AttachBuff(t, newBuff);
				defenders.Add(t);
			}
		}

		if (isAttacked)
		{
			if (attacker.isFury)
			{
				UseFury(attacker);
			}

			int combatExp = 10;
			if (combatExp > 0)
			{
				if (attacker is SimUnit)
				{
					int exp = Util_ServerValue.Combat.GetUnitExp(combatExp, attacker.Category);
					add_exp((SimUnit)attacker, exp);
				}
			}
		}

		attacker.action = "buff";

		this.targetPosition = target;
		this.hitPosition = target;
		AddHistory(attacker, defenders);
	}

	/// <summary>
	/// Decides whether combat is over and who won. Assassination wins when every listed enemy is
	/// dead and rescue loses when every listed player unit is dead. At max_turn the result depends
	/// on mode, and otherwise a wiped-out side ends it. At the end both forces get is_victory, end
	/// reinforcements arrive, and a PvP invasion may grant obstacle rewards.
	/// </summary>
	bool CheckEnded()
	{
		if (is_ended == true)
		{
			return is_ended;
		}

		string victory = string.Empty;

		if (mode == "assassination")
		{
			List<int> keys = new List<int>();
			// mode_arg holds comma-separated integers used as indexes into the force's unit list;
			// a value that is not a number throws.
			foreach (string key in mode_arg.Trim().Split(','))
			{
				keys.Add(int.Parse(key));
			}

			int dead = 0;
			foreach (int key in keys)
			{
				SimUnit u = EnemyForce.units[key];
				if (u.Hp <= 0)
				{
					++dead;
				}
			}

			if (dead == keys.Count)
			{
				is_ended = true;
				victory = PlayerForce.power;
			}
		}
		else if (mode == "rescue")
		{
			List<int> keys = new List<int>();
			foreach (string key in mode_arg.Trim().Split(','))
			{
				keys.Add(int.Parse(key));
			}

			int dead = 0;
			foreach (int key in keys)
			{
				SimUnit u = PlayerForce.units[key];
				if (u.Hp <= 0)
				{
					++dead;
				}
			}

			if (dead == keys.Count)
			{
				is_ended = true;
				victory = EnemyForce.power;
			}
		}

		bool isLadderOrReplayOrCorpsCombat = isLadder || isReplay || isCorpsCombat;
		// A missing force counts as defeated.
		bool is_allies_defeated = allies == null ?  true : allies.IsDefeated(isLadderOrReplayOrCorpsCombat); 
		bool is_axis_defeated = axis == null ?  true : axis.IsDefeated(isLadderOrReplayOrCorpsCombat);
		bool is_player_defeated = ((PlayerForce.power == "allies" && is_allies_defeated)
								|| (PlayerForce.power == "axis" && is_axis_defeated));
		bool is_enemy_defeated = ((EnemyForce.power == "allies" && is_allies_defeated)
								|| (EnemyForce.power == "axis" && is_axis_defeated));

		// time over
		if (is_ended == false && max_turn > 0 && turn >= max_turn)
		{
			is_ended = true;

			// On time-out, defense wins unless the player was wiped out, rescue wins, assault wins
			// only if the enemy was wiped out, and every other mode loses.
			if (mode == "defense")
			{
				victory = is_player_defeated ? EnemyForce.power : PlayerForce.power;
			}
			else if (mode == "rescue")
			{
				victory = PlayerForce.power;
			}
			else if (mode == "assault")
			{
				victory = is_enemy_defeated ? PlayerForce.power : EnemyForce.power;
			}
			else if (mode == "assassination")
			{
				victory = EnemyForce.power;
			}
			else
			{
				victory = EnemyForce.power;
			}
		}

		if (is_ended == false)
		{
			if (is_allies_defeated || is_axis_defeated)
			{
				is_ended = true;
				if ((is_allies_defeated == true && PlayerForce.power == "allies") ||
					(is_axis_defeated == true && PlayerForce.power == "axis"))
				{
					victory = EnemyForce.power;
				}
				else
				{
					victory = PlayerForce.power;
				}
			}
		}

		if (is_ended)
		{
			// reward kills mission
			if (isPVPInvasion)
			{
				// When every enemy unit is dead, each surviving obstacle with a positive amount
				// yields its kill reward.
				bool allDead = true;
				foreach (var unit in EnemyForce.units)
				{
					if (unit.Hp > 0)
					{
						allDead = false;
						break;
					}
				}
				if (allDead)
				{
					foreach (var obstacle in obstacles.Values)
					{
						if (obstacle.model.amount > 0 && obstacle.Hp > 0)
						{
							var reward = obstacle.KillReward;
							if (reward != null)
							{
								events.Add(new JsonEvent("kill-reward", new JsonEventKillReward(obstacle.Key, reward)));
							}
						}
					}
				}
			}

			// Any victory value other than "allies" counts as an axis win.
			if (victory == "allies")
			{
				allies.is_victory = true;
				axis.is_victory = false;
			}
			else
			{
				allies.is_victory = false;
				axis.is_victory = true;
			}

			// Runs after is_victory is set, so end arrivals can depend on the outcome.
			UpdateIncomingUnits(incomingAtEnd: true, playerWin: PlayerForce.is_victory.Value);

			Log("[victory] allies={0} axis={1}", allies.is_victory, axis.is_victory);
			Log("END OF COMBAT");
		}

		return is_ended;
	}

	/// <summary>
	/// Maps "player" or "enemy" to allies or axis by the force model's category.
	/// </summary>
	SimForce FindForce(string category)
	{
		if (allies == null || axis == null)
		{
			if (category == "player")
			{
				if (allies != null && allies.model.category == category)
				{
					return allies;
				}
				else if (axis != null && axis.model.category == category)
				{
					return axis;
				}
			}
		}

		if (allies.model.category == category)
		{
			return allies;
		}
		else if (axis.model.category == category)
		{
			return axis;
		}

		DebugHelper.Assert(false, "invalid category: " + category);
		return null;
	}

	public SimForce PlayerForce
	{
		get { return FindForce("player"); }
	}
	public SimForce EnemyForce
	{
		get { return FindForce("enemy"); }
	}


	/// <summary>
	/// Scores each candidate cell with the attacker's target-weight rule and returns the best one,
	/// or null when the rule is empty, "none", or no cell affects any unit. Rules beginning close,
	/// long, front, damage or random consider only occupied cells; the others may aim at an empty
	/// cell to catch splash.
	/// </summary>
	private JsonPosition FindTarget(SimUnit attacker)
	{
		JsonPosition targetPos = null;
		bool enable_ai_kill_priority = ContentsConfig.enableAIKillPriority
				&& Util_ServerValue.IsEnableConfig("enable_ai_kill_priority", true);

		var weights = new List<TargetWeight>();

		string target_weight = attacker.GetTargetWeight();
		if (!string.IsNullOrEmpty(target_weight) && target_weight != "none")
		{
			bool isCenterHit = target_weight.StartsWith("close") ||
				target_weight.StartsWith("long") ||
				target_weight.StartsWith("front") ||
				target_weight.StartsWith("damage") ||
				target_weight.StartsWith("random");
			bool isVerticalTargeting = target_weight.Contains("_vertical");

			int x_min = 0, x_max = max_columns,
				y_min = 0, y_max = max_columns;
			if (isVerticalTargeting)
			{
				// vertical targeting only checks the middle row
				y_min = 2;
				y_max = 3;
			}

			for (int x = x_min; x < x_max; x++)
			{
				for (int y = y_min; y < y_max; y++)
				{
					var checkPos = new JsonPosition(x, y);

					if (isCenterHit && GetTargetByPosition(checkPos) == null)
					{
						continue;
					}

					AddTargetWeight(weights, attacker, checkPos, target_weight, isCenterHit, enable_ai_kill_priority);
				}
			}

			// Sorted descending by primary, then secondary; List.Sort is unstable, so equal scores
			// may come out in any order.
			weights.Sort((l, r) =>
				{
					return l.primary != r.primary ?
						r.primary.CompareTo(l.primary)
						: r.secondary.CompareTo(l.secondary);
				}
			);

			foreach (var w in weights)
			{
				Log("({0},{1}) weight=({2},{3})",
					w.targetPos.x, w.targetPos.y, w.primary, w.secondary);
			}
			if (weights.Count > 0)
			{
				targetPos = weights[0].targetPos;
			}
		}

		return targetPos;
	}

	/// <summary>
	/// Simulates an attack on targetPos without dice: sums ExpectedDamage over each active allowed
	/// unit in the area and counts hits, plus expected kills of already damaged units for the rules
	/// that may aim at empty cells. The rule then builds (primary, secondary), later lowered
	/// tenfold or raised by expected kills. Cells affecting no unit add no entry.
	/// </summary>
	private void AddTargetWeight(List<TargetWeight> weights, SimUnit attacker, JsonPosition targetPos,
		string targetWeight, bool isCenterHit, bool enable_ai_kill_priority)
	{
		float primary = 0f;
		float secondary = 0f;
		float priorityBonus = 0f;
		int hitCount = 0;
		int killCount = 0;
		float totalDamage = 0f;

		var hitTargets = new List<SimTarget>();
		var damageArea = attacker.GetDamageArea(attacker.positions[0], targetPos);
		bool hasTarget = false;

		foreach (var pos in damageArea)
		{
			if (isValidPos(pos) == false)
			{
				continue;
			}

			SimTarget t = GetTargetByPosition(pos, checkBunker: false);
			if (t != null && t is SimUnit && t.IsActive && !hitTargets.Contains(t) && CanAttack(attacker, t))
			{
				ExpectedDamageInfo expected = ExpectedDamage(attacker, t, targetPos);
				totalDamage += expected.damage;
				hitCount++;

				if (!isCenterHit && expected.isKill && t.Hp < t.HpMax)
				{
					killCount++;
				}

				var invincible = t.GetBuff("invincible");
				if (invincible != null && !invincible.is_over && invincible.remain_point > 0)
				{
					priorityBonus = HighPriorityTargetValue;
				}

				hitTargets.Add(t);
				hasTarget = true;
			}
		}

		if (hasTarget)
		{
			SimTarget centerTarget = GetTargetByPosition(targetPos, checkBunker: false);
			bool useKillPriority = true;

			if (targetWeight.StartsWith("close"))
			{
				int dist = attacker.GetDist(targetPos);
				// Closer is better: distance 3 with 2 hits scores -3 + 2 = -1.
				primary = -dist + hitCount + priorityBonus;
				secondary = totalDamage;
			}
			else if (targetWeight.StartsWith("long"))
			{
				int columnDiff = attacker.GetColumnDiff(targetPos);
				primary = columnDiff + hitCount + priorityBonus;
				secondary = totalDamage;
			}
			else if (targetWeight.StartsWith("front"))
			{
				int rowDiff = attacker.GetRowDiff(targetPos);
				primary = -rowDiff + hitCount + priorityBonus;
				secondary = totalDamage;
			}
			else if (targetWeight.StartsWith("weak"))
			{
				if (centerTarget != null)
				{
					primary = centerTarget.HpMax - centerTarget.Hp + priorityBonus;
					secondary = -centerTarget.HpMax;
				}
			}
			else if (targetWeight.StartsWith("strong"))
			{
				if (centerTarget != null)
				{
					primary = centerTarget.Hp + priorityBonus;
					secondary = centerTarget.HpMax;
				}
				useKillPriority = false;
			}
			else if (targetWeight.StartsWith("damage"))
			{
				primary = totalDamage + priorityBonus;
			}
			else if (targetWeight.StartsWith("area"))
			{
				primary = hitCount + priorityBonus;
				secondary = totalDamage;
				if (targetWeight.Contains("_vertical"))
				{
					useKillPriority = false;
				}
			}
			else if (targetWeight.StartsWith("random"))
			{
				primary = Dice(0, 1000) + priorityBonus;
				useKillPriority = false;
			}

			if (centerTarget != null)
			{
				string furyBuffCategory = attacker.FuryBuffCategory;
				if (furyBuffCategory == "confusion" && centerTarget.HasBuff("confusion"))
				{
					// Scaling by 0.1 for positive scores and by 10 for negative ones both lower
					// the score: 50 becomes 5 and -5 becomes -50.
					primary = primary >= 0f ? primary * 0.1f : primary * 10f;
				}
			}

			// A central unit behind a blocker is demoted the same way, except for the plain
			// "damage" rule and vertical rules.
			if (centerTarget != null && !IsInHitPosition(attacker, centerTarget))
			{
				if (targetWeight != "damage" && !targetWeight.Contains("_vertical"))
				{
					primary = primary >= 0f ? primary * 0.1f : primary * 10f;
					secondary = secondary >= 0f ? secondary * 0.1f : secondary * 10f;
				}
			}
			else if (useKillPriority)
			{
				if (enable_ai_kill_priority && killCount > 0)
				{
					// E.g. primary 3 with two expected kills becomes (3 + 999) * 3 = 3006.
					primary = (primary + KillPriorityTargetValue) * (killCount + 1);
				}
			}

			// Scores are truncated to int, so fractional expected damage below 1 has no effect on
			// ranking.
			weights.Add(new TargetWeight((int)primary, (int)secondary, targetPos));
		}
	}

	/// <summary>
	/// Dice-free estimate: DamageRoll damage, tripled and flagged as a kill when it would finish
	/// the target, times the HitRoll chance as a fraction. E.g. 20 damage on a 15 HP target becomes
	/// 60, which at a 75% hit chance counts as 45.
	/// </summary>
	private ExpectedDamageInfo ExpectedDamage(SimTarget attacker, SimTarget defender, JsonPosition target)
	{
		var info = new ExpectedDamageInfo();
		bool test = true;

		float hitBoost = attacker.GetHitBoost(defender, target);
		float damageBoost = attacker.GetDamageBoost(defender, target);

		int damage = DamageRoll(attacker, defender, damageBoost, test);
		if (defender.Hp <= damage)
		{
			damage *= 3;
			info.isKill = true;
		}

		int finalHitBonus = 0;
		float hitRate = HitRoll(attacker, defender, hitBoost, finalHitBonus, test) / 100f;
		info.damage = damage * hitRate;

		return info;
	}

	/// <summary>
	/// Places a unit or normal obstacle in each in-grid cell of its footprint, overwriting whatever
	/// was there, then registers it in units or obstacles; off-grid cells are skipped.
	/// </summary>
	public void Add(SimTarget unit_or_obstacle)
	{
		DebugHelper.Assert(unit_or_obstacle.positions.Count > 0, "empty positions");

		foreach (var pos in unit_or_obstacle.positions)
		{
			if (0 <= pos.x && pos.x < max_columns
				&& 0 <= pos.y && pos.y < max_rows)
			{
				SimTarget t = mField[pos.y, pos.x];
				if (t != null && DebugHelper.enableLog)
				{
					Debug.LogError(string.Format("{0} already exist in pos=({1},{2}) {3}",
						t.Key, pos.x, pos.y, unit_or_obstacle.Key));
				}
				mField[pos.y, pos.x] = unit_or_obstacle;
			}
			else if (DebugHelper.enableLog)
			{
				Debug.LogError("invalid pos: (" + pos.x + "," + pos.y + ")");
			}
		}

		if (unit_or_obstacle is SimUnit)	// allies, axis
		{
			units[unit_or_obstacle.Key] = (SimUnit)unit_or_obstacle;
		}
		else if (unit_or_obstacle is SimObstacle)
		{
			var obtacle = (SimObstacle)unit_or_obstacle;
			obstacles.Add(obtacle.id, obtacle);
		}
	}

	/// <summary>
	/// Bunkers get their own layer so a unit can stand under them, yet share the obstacles map with
	/// normal obstacles.
	/// </summary>
	public void AddBunker(SimObstacle bunker)
	{
		DebugHelper.Assert(bunker.positions.Count > 0, "empty positions");

		foreach (JsonPosition pos in bunker.positions)
		{
			if (0 <= pos.x && pos.x < max_columns
				&& 0 <= pos.y && pos.y < max_rows)
			{
				SimTarget t = mBunker[pos.y, pos.x];
				if (t != null && DebugHelper.enableLog)
				{
					Debug.LogError(string.Format("{0} already bunker exist in pos=({1},{2})",
						t.Key, pos.x, pos.y));
				}
				mBunker[pos.y, pos.x] = bunker;
			}
			else if (DebugHelper.enableLog)
			{
				Debug.LogError("invalid pos: (" + pos.x + "," + pos.y + ")");
			}
		}

		obstacles.Add(bunker.id, bunker);
	}

	/// <summary>
	/// Places a ground object in each in-grid cell of its footprint; only SimObstacle instances are
	/// also registered in groundObstacles.
	/// </summary>
	public void AddGround(SimTarget groundObstacle)
	{
		DebugHelper.Assert(groundObstacle.positions.Count > 0, "empty positions");

		foreach (JsonPosition pos in groundObstacle.positions)
		{
			if (0 <= pos.x && pos.x < max_columns
				&& 0 <= pos.y && pos.y < max_rows)
			{
				SimTarget t = ground[pos.y, pos.x];
				if (t != null && DebugHelper.enableLog)
				{
					Debug.LogError(string.Format("{0} already exist in pos=({1},{2})",
					                             t.Key, pos.x, pos.y));
				}
				ground[pos.y, pos.x] = groundObstacle;
			}
			else if (DebugHelper.enableLog)
			{
				Debug.LogError("invalid pos: (" + pos.x + "," + pos.y + ")");
			}
		}

		if (groundObstacle is SimObstacle)
		{
			var groundObtacle = (SimObstacle)groundObstacle;
			groundObstacles.Add(groundObtacle.id, groundObtacle);
		}
	}

	public SimTarget GetTargetByPosition(JsonPosition pos)
	{
		return GetTargetByPosition(pos, checkBunker: true);
	}

	public SimTarget GetTargetByPosition(JsonPosition pos, bool checkBunker)
	{
		return GetTargetByPosition(pos.x, pos.y, checkBunker);
	}

	public SimTarget GetTargetByPosition(int x, int y)
	{
		return GetTargetByPosition(x, y, checkBunker: true);
	}

	/// <summary>
	/// Returns null off the grid. Unless checkBunker is false, a live bunker in the cell hides
	/// whatever is beneath it; a dead bunker is looked past.
	/// </summary>
	public SimTarget GetTargetByPosition(int x, int y, bool checkBunker)
	{
		if (x < 0 || x >= max_columns || y < 0 || y >= max_rows)
		{	
			return null;
		}

		if (checkBunker)
		{
			SimTarget bunker = mBunker[y, x];
			if (bunker != null && bunker.IsAlive)
			{
				return bunker;
			}
		}

		return mField[y, x];
	}

	/// <summary>
	/// Registers the named predicates that attacker filter strings refer to; each also gets a
	/// negated "!" form. The random_x, random_y, x and y names accept every target here.
	/// </summary>
	void PrepareFilters()
	{
		AddFilter("alive", (attacker, target) => target.Hp > 0);
		AddFilter("dead", (attacker, target) => target.Hp <= 0);
		AddFilter("damaged", (attacker, target) => 0 < target.Hp && target.Hp < target.HpMax);
		AddFilter("self", (attacker, target) => target.Key == attacker.Key);
		AddFilter("ally", (attacker, target) => target.Key != attacker.Key && target.Power == attacker.Power);
		AddFilter("enemy", (attacker, target) => target.Power != attacker.Power);
		AddFilter("infantry", (attacker, target) => target.Category == "infantry");
		AddFilter("artillery", (attacker, target) => target.Category == "artillery");
		AddFilter("armor", (attacker, target) => target.Category == "armor");
		AddFilter("HasBuff", (attacker, target) => target.HasBuff(attacker.GetBuffCategory()));
		AddFilter("random_x", (attacker, target) => true);
		AddFilter("random_y", (attacker, target) => true);
		AddFilter("y", (attacker, target) => true);
		AddFilter("x", (attacker, target) => true);
	}

	private void AddFilter(string name, TargetFilter filter)
	{
		targetFilters[name] = filter;
		targetFilters["!" + name] = (_attacker, _target) => !filter(_attacker, _target);
	}

	/// <summary>
	/// Every one of the attacker's filters must pass. With none, the target must be an enemy, and
	/// "alive" is added unless "dead" is listed. Text from "(" on is dropped before lookup, so
	/// "random_x(2)" uses "random_x"; an unknown name throws KeyNotFoundException.
	/// </summary>
	bool CanAttack(SimTarget attacker, SimTarget target)
	{
		List<string> filters = new List<string>();
		if (attacker.GetTargetFilters() != null)
		{
			foreach (var filter in attacker.GetTargetFilters())
			{
				filters.Add(filter);
			}
		}
		if (filters.Count == 0)
		{
			filters.Add("enemy");
		}

		if (filters.Contains("dead") == false)
		{
			filters.Add("alive");
		}

		DebugHelper.Assert(filters.Count > 0, "empty filters");

		foreach (string filter in filters)
		{
			string filterName;

			if (filter.Contains("("))
			{
				filterName = filter.Split('(')[0];
			}
			else
			{
				filterName = filter;
			}

			var filterFunc = targetFilters[filterName];

			if (!filterFunc(attacker, target))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns an int from start up to but not including end. Unity's integer Random.Range excludes
	/// end, and the seeded path adds random % (end - start) to start. Seeded calls advance the
	/// shared index, so call order fixes every outcome.
	/// </summary>
	public static int Dice(int start, int end)
	{
		if (ContentsConfig.enableCombatRandomSeed && wrandom != null)
		{
			int random = wrandom.RandSeed(sRandomIndex++); 
			return start + random % (end - start);
		}
		else
		{
			return UnityEngine.Random.Range(start, end);
		}
	}

	/// <summary>
	/// Two-decimal float: DiceFloat(0.5, 1.5) draws from 50 to 149 and scales by 0.01.
	/// </summary>
	public static float DiceFloat(float start, float end)
	{
		int valueInt = Dice((int)(start*100), (int)(end*100));
		return valueInt * 0.01f;
	}

	public bool Roll(int dice, int N)
	{
		return Roll(dice, 1, N);
	}

	// "2D+N" style
	public bool Roll(int dice, int count, int N)
	{
		int sum = 0;
		for (int i = 0; i < count; i++)
		{
			sum += Dice(1, dice);	
		}

		return sum < N;
	}

	void Log(string format, params object[] args)
	{
		
	}
}
