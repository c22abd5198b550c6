using System.Collections.Generic;
using System.Text;

/// <summary>
/// The order in which the living units act next. Each unit's combat speed is the time of its
/// next action and grows by its speed's interval each time it acts, so a fast unit can come up
/// more than once. Equal times go to the player's side, then the higher level, then the key.
/// </summary>
public class BattleOrder
{
	List<SimUnit> order = new List<SimUnit>();

	public BattleOrder(Dictionary<string, SimUnit> units, int count, bool givePlayerCombatAdvantage)
	{
		Rebuild(units, count, givePlayerCombatAdvantage);
	}

	public void Rebuild(Dictionary<string, SimUnit> units, int count, bool givePlayerCombatAdvantage)
	{
		order.Clear();

		var alive = new List<SimUnit>();
		var times = new Dictionary<SimUnit, float>();
		foreach (var unit in units.Values)
		{
			if (unit.Hp > 0)
			{
				alive.Add(unit);
				times[unit] = unit.CombatSpeed;
			}
		}
		if (alive.Count == 0)
		{
			return;
		}

		while (order.Count < count)
		{
			SimUnit next = null;
			foreach (var unit in alive)
			{
				if (next == null || Compare(unit, times[unit], next, times[next]) < 0)
				{
					next = unit;
				}
			}
			order.Add(next);

			float interval = GameConfig.CombatSpeed(next.model.speed, !next.model.IsEnemyUnit && givePlayerCombatAdvantage);
			// A unit too fast to need time between actions still waits a little, so others get
			// their turn.
			times[next] += UnityEngine.Mathf.Max(interval, 0.0001f);
		}
	}

	static int Compare(SimUnit l, float lt, SimUnit r, float rt)
	{
		int v = lt.CompareTo(rt);
		if (v != 0)
		{
			return v;
		}
		v = (l.model.IsEnemyUnit ? 1 : 0).CompareTo(r.model.IsEnemyUnit ? 1 : 0);
		if (v != 0)
		{
			return v;
		}
		v = r.Level.CompareTo(l.Level);
		if (v != 0)
		{
			return v;
		}
		return string.CompareOrdinal(l.Key, r.Key);
	}

	/// <summary>
	/// The unit at place index, or null past the end.
	/// </summary>
	public SimUnit this[int index]
	{
		get { return index < order.Count ? order[index] : null; }
	}

	public static explicit operator string[](BattleOrder battleOrder)
	{
		var keys = new string[battleOrder.order.Count];
		for (int i = 0; i < keys.Length; i++)
		{
			keys[i] = battleOrder.order[i].Key;
		}
		return keys;
	}

	public override string ToString()
	{
		var sb = new StringBuilder("battle_order:");
		foreach (var unit in order)
		{
			sb.Append(' ').Append(unit.Key);
		}
		return sb.ToString();
	}
}
