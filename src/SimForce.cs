using System.Collections.Generic;

/// <summary>
/// One side of a battle: its units in the order of the combat force record, and whether it won.
/// power is "allies" or "axis".
/// </summary>
public class SimForce
{
	public JsonCombatForce model;
	public string power;
	public List<SimUnit> units;
	public bool? is_victory;

	public SimForce(JsonCombatForce model, string power)
	{
		this.model = model;
		this.power = power;
		units = new List<SimUnit>();
		if (model.units != null)
		{
			foreach (var unit in model.units)
			{
				units.Add(new SimUnit(unit, this));
			}
		}
	}

	/// <summary>
	/// The highest unit id of the force, 0 with no units.
	/// </summary>
	public int MaxID
	{
		get
		{
			int max = 0;
			foreach (var unit in units)
			{
				if (unit.model.id > max)
				{
					max = unit.model.id;
				}
			}
			return max;
		}
	}

	public SimUnit AddUnit(JsonCombatUnit unit)
	{
		var simUnit = new SimUnit(unit, this);
		units.Add(simUnit);
		return simUnit;
	}

	/// <summary>
	/// Defeated when no unit on the field is alive. In ladder, replay and corps combat a unit that
	/// is still to come in on a later turn keeps the force in the fight.
	/// </summary>
	public bool IsDefeated(bool countIncomingUnits)
	{
		foreach (var unit in units)
		{
			if (unit.Hp <= 0)
			{
				continue;
			}
			bool onField = unit.model.turn == 0 || unit.model.wasSpawned;
			if (onField || countIncomingUnits)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Writes the units, with their buffs, back to the combat force record.
	/// </summary>
	public void Update(JsonCombatForce combatForce)
	{
		var list = new JsonCombatUnit[units.Count];
		for (int i = 0; i < units.Count; i++)
		{
			units[i].model.buffs = units[i].buffs.Count > 0 ? units[i].buffs.ToArray() : null;
			list[i] = units[i].model;
		}
		combatForce.units = list;
	}
}
