/*
 * Records one combat action for the replay by deep-copying, through protobuf-net's DeepClone, the
 * acting unit and every unit or obstacle it targeted, along with the turn, the battle order and a
 * copy of the event list. A tactic or mine that acts is kept only by its key. AddEvent appends
 * events afterwards, and the implicit conversion to JsonCombatHistory turns the lists into arrays
 * while handing over the same snapshot objects.
 */
using System.Collections.Generic;

/// <summary>
/// One action of a battle as the replay shows it: copies of the attacker and of everyone it hit,
/// taken when the action ends, with the order of the next turns and the events it raised.
/// </summary>
public class SimHistory
{
	public int turn;
	public string tactic;
	public string mine;
	public bool attackerFury;
	public JsonCombatUnit attacker;
	public List<JsonCombatUnit> defenders;
	public List<JsonCombatObstacle> obstacles;
	public string[] battle_order;
	public List<JsonEvent> events;
	public JsonPosition targetPosition;
	public JsonPosition hitPosition;

	public SimHistory(int turn, SimTarget attacker, List<SimTarget> targets, string[] battle_order, List<JsonEvent> events)
	{
		this.turn = turn;
		this.battle_order = battle_order;
		// The list is copied, so events added to the caller's list later do not change this
		// record, and AddEvent here does not change the caller's list.
		this.events = new List<JsonEvent>(events);
		defenders = new List<JsonCombatUnit>();
		obstacles = new List<JsonCombatObstacle>();

		// At most one of attacker, tactic and mine is set; an attacker of another kind leaves all
		// three null and attackerFury false.
		if (attacker is SimUnit)
		{
			this.attacker = Snapshot((SimUnit)attacker);
			attackerFury = attacker.isFury;
		}
		else if (attacker is SimTactic)
		{
			tactic = attacker.Key;
		}
		else if (attacker is SimMine)
		{
			mine = attacker.Key;
		}

		// Targets that are neither units nor obstacles are not recorded.
		foreach (var target in targets)
		{
			if (target is SimUnit)
			{
				defenders.Add(Snapshot((SimUnit)target));
			}
			else if (target is SimObstacle)
			{
				obstacles.Add(Snapshot((SimObstacle)target));
			}
		}
	}

	public void AddEvent(string type, object data)
	{
		events.Add(new JsonEvent(type, data));
	}

	/// <summary>
	/// Buffs are cloned from the unit's live list rather than model.buffs, because SimForce.Update
	/// only writes that list back later; the result is always an array, empty rather than null when
	/// the unit has no buffs.
	/// </summary>
	static JsonCombatUnit Snapshot(SimUnit unit)
	{
		JsonCombatUnit copy = ProtoBuf.Serializer.DeepClone(unit.model);
		var buffs = new JsonBuff[unit.buffs.Count];
		for (int i = 0; i < buffs.Length; i++)
		{
			buffs[i] = ProtoBuf.Serializer.DeepClone(unit.buffs[i]);
		}
		copy.buffs = buffs;
		copy._action = unit.action;
		copy._hit = unit.hit;
		copy._exp_taken = unit.exp_taken;
		copy._damage_taken = unit.damage_taken;
		copy._delay = unit.delay;
		return copy;
	}

	static JsonCombatObstacle Snapshot(SimObstacle obstacle)
	{
		JsonCombatObstacle copy = ProtoBuf.Serializer.DeepClone(obstacle.model);
		copy._hit = obstacle.hit;
		copy._damage_taken = obstacle.damage_taken;
		copy._delay = obstacle.delay;
		return copy;
	}

	/// <summary>
	/// The arrays are new, but the snapshots, battle_order and positions are the same objects as in
	/// this record.
	/// </summary>
	public static implicit operator JsonCombatHistory(SimHistory h)
	{
		var result = new JsonCombatHistory();
		result.turn = h.turn;
		result.tactic = h.tactic;
		result.mine = h.mine;
		result.attackerFury = h.attackerFury;
		result.attacker = h.attacker;
		result.defenders = h.defenders.ToArray();
		result.obstacles = h.obstacles.ToArray();
		result.battle_order = h.battle_order;
		result.events = h.events.ToArray();
		result.target_pos = h.targetPosition;
		result.hit_pos = h.hitPosition;
		return result;
	}
}
