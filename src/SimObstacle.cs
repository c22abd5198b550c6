/*
 * Wraps one combat obstacle record. Id, key and hp are read from and written to that record, while
 * name, category, size, option and damage pattern come from the obstacle type the record names in
 * Mode.meta.
 */
using UnityEngine;

/// <summary>
/// An obstacle, bunker or mine on the battle grid, read from and written to its combat record.
/// </summary>
public class SimObstacle : SimTarget
{
	public JsonCombatObstacle model;
	public JsonCombatObstacleType obstacle_type;

	public SimObstacle(JsonCombatObstacle model)
	{
		this.model = model;
		obstacle_type = Mode.meta.combatObstacleTypes[model.obstacle_type];
		// Places the obstacle at the record's cell through the base Move.
		Move(model.x, model.y);
	}

	public int id
	{
		get { return model.id; }
	}

	public string Option
	{
		get { return obstacle_type.option; }
	}

	public override string Key
	{
		get { return model.key; }
		set { model.key = value; }
	}
	public override int ID
	{
		get { return model.id; }
		set { model.id = value; }
	}
	public override string Name
	{
		get { return obstacle_type.name; }
	}
	public override int Hp
	{
		get { return model.hp; }
		// Damage past zero is clamped: hp 5 set to 5 - 8 is stored as 0.
		set { model.hp = Mathf.Max(0, value); }
	}
	public override int HpMax
	{
		get { return model.hp_max; }
		set { model.hp_max = value; }
	}
	public override string Category
	{
		get { return obstacle_type.category; }
	}
	public override string Size
	{
		get { return obstacle_type.size; }
	}
	public override int[,] DamagePattern
	{
		get { return obstacle_type.damage_pattern; }
	}

	public override bool isWall
	{
		// A substring match, so any option text containing "wall" counts.
		get { return !string.IsNullOrEmpty(Option) && Option.IndexOf("wall") >= 0; }
	}

	/// <summary>
	/// An obstacle holding a resource gives its amount when destroyed.
	/// </summary>
	public override JsonRewardType KillReward
	{
		get
		{
			// With resource "fuel" and amount 30, only reward.fuel is set, to 30; a missing
			// resource, an amount of 0 or less, or an unlisted resource name gives null.
			if (string.IsNullOrEmpty(model.resource) || model.amount <= 0)
			{
				return null;
			}
			var reward = new JsonRewardType();
			switch (model.resource)
			{
				case "coin": reward.coin = model.amount; break;
				case "cash": reward.cash = model.amount; break;
				case "supply": reward.supply = model.amount; break;
				case "fuel": reward.fuel = model.amount; break;
				case "energy": reward.energy = model.amount; break;
				case "exp": reward.exp = model.amount; break;
				case "fame": reward.fame = model.amount; break;
				default: return null;
			}
			return reward;
		}
	}

	/// <summary>
	/// Returns the live record, not a copy, so later changes through this obstacle still show in
	/// it.
	/// </summary>
	public static explicit operator JsonCombatObstacle(SimObstacle o)
	{
		return o.model;
	}

	public override string ToString()
	{
		return string.Format("{0}({1}) hp={2}/{3}", Name, Key, Hp, HpMax);
	}
}
