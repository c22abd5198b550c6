/*
 * Builds the JSON text of a combat report. ToJson copies each field into a Hashtable under its own
 * name, turns the units into a list of small tables and the reward into a nested table, and takes
 * the statistics table from StatTable. Prime31's toJson then writes the whole tree as one string.
 * A null units array gives an empty list, and a null stat or reward gives an entry holding null,
 * so every key is always present.
 */
using System.Collections;
using Prime31;

/// <summary>
/// The outcome of a combat as the client reports it to the server: its status, statistics, turn,
/// seed, tactics, the player's units and the reward.
/// </summary>
public class CombatSnapshot
{
	public string version;
	public string status;
	public JsonCombatStat stat;
	public int turn;
	public int random_seed;
	public int max_turn;
	public string defender_tactic_id;
	public int defender_tactic_order;
	public string attacker_tactic_id;
	public int attacker_tactic_order;
	public CombatUnitSnapshot[] units;
	public CombatReward reward;

	/// <summary>
	/// The snapshot as a JSON object, with the names of the fields.
	/// </summary>
	public string ToJson()
	{
		Hashtable h = new Hashtable();
		h["version"] = version;
		h["status"] = status;
		h["stat"] = StatTable(stat);
		h["turn"] = turn;
		h["random_seed"] = random_seed;
		h["max_turn"] = max_turn;
		h["defender_tactic_id"] = defender_tactic_id;
		h["defender_tactic_order"] = defender_tactic_order;
		h["attacker_tactic_id"] = attacker_tactic_id;
		h["attacker_tactic_order"] = attacker_tactic_order;

		// The list is written even when units is null, so a report with no units carries "units":
		// [] rather than leaving the key out.
		ArrayList list = new ArrayList();
		if (units != null)
		{
			foreach (var unit in units)
			{
				// Only original, level, exp and hp go out for each unit, in the order of the units
				// array.
				Hashtable u = new Hashtable();
				u["original"] = unit.original;
				u["level"] = unit.level;
				u["exp"] = unit.exp;
				u["hp"] = unit.hp;
				list.Add(u);
			}
		}
		h["units"] = list;

		if (reward != null)
		{
			Hashtable r = new Hashtable();
			r["exp"] = reward.exp;
			r["fame"] = reward.fame;
			r["coin"] = reward.coin;
			r["supply"] = reward.supply;
			r["fuel"] = reward.fuel;
			r["energy"] = reward.energy;
			h["reward"] = r;
		}
		else
		{
			// A missing reward is written as an explicit null, which keeps the "reward" key in the
			// JSON.
			h["reward"] = null;
		}
		return h.toJson();
	}

	/// <summary>
	/// Maps each statistics field to a key of the same name; a null stat returns null, so "stat" is
	/// written as null.
	/// </summary>
	static Hashtable StatTable(JsonCombatStat s)
	{
		if (s == null)
		{
			return null;
		}
		Hashtable t = new Hashtable();
		t["damage"] = s.damage;
		t["damageTaken"] = s.damageTaken;
		t["critical"] = s.critical;
		t["tactic"] = s.tactic;
		t["score"] = s.score;
		t["rank"] = s.rank;
		t["auto"] = s.auto;
		t["manual"] = s.manual;
		t["nondeployCount"] = s.nondeployCount;
		t["score_combat"] = s.score_combat;
		t["score_survival"] = s.score_survival;
		t["score_turn"] = s.score_turn;
		t["score_extra"] = s.score_extra;
		t["score_non_deploy"] = s.score_non_deploy;
		t["score_multi_kill"] = s.score_multi_kill;
		return t;
	}
}
