/*
 * Its type is looked up in Mode.meta by the record's unit_type, and supplies category, damage
 * type, filters, patterns, size, leadership and the buffs the unit gives. Fury is clamped to
 * GameConfig.FURY_MAX, SpeedUp moves the combat_speed action time forward, and ability bonuses add
 * up the type's abilities and the unit's own ability ids looked up through Util_ServerValue.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit on the battle grid. Its stats are read from and written to the combat unit record, so
/// the combat status holds the result of each run; buffs are kept in a list and written back by
/// SimForce.Update.
/// </summary>
public class SimUnit : SimTarget
{
	public JsonCombatUnit model;
	public SimForce force;
	public List<JsonBuff> buffs;

	JsonUnitType type_;

	public SimUnit(JsonCombatUnit model, SimForce force)
	{
		this.model = model;
		this.force = force;
		type_ = Mode.meta.unitTypes[model.unit_type];
		// The array is copied, so AddBuff and RemoveBuff leave model.buffs alone until
		// SimForce.Update writes the list back; a null array gives an empty list.
		buffs = model.buffs != null ? new List<JsonBuff>(model.buffs) : new List<JsonBuff>();
		Move(model.x, model.y);
	}

	public bool IsPlayerUnit
	{
		get { return model.IsPlayerUnit; }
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
	public override string Stance
	{
		get { return model.stance; }
		set { model.stance = value; }
	}
	public override string Name
	{
		get { return model.nickname; }
		set { model.nickname = value; }
	}
	public override int Level
	{
		get { return model.level; }
		set { model.level = value; }
	}
	public int Exp
	{
		get { return model.exp; }
		set { model.exp = value; }
	}
	public int ExpMax
	{
		get { return model.exp_max; }
		set { model.exp_max = value; }
	}
	public override int Hp
	{
		get { return model.hp; }
		// Hp never drops below 0, so IsActive and SimForce.IsDefeated can test Hp <= 0.
		set { model.hp = Mathf.Max(0, value); }
	}
	public override int HpMax
	{
		get { return model.hp_max; }
		set { model.hp_max = value; }
	}
	public override int Attack
	{
		get { return model.attack; }
		set { model.attack = value; }
	}
	public override int AttackMax
	{
		get { return model.attack_max; }
		set { model.attack_max = value; }
	}
	public override int Armor
	{
		get { return model.armor; }
		set { model.armor = value; }
	}
	public override int ArmorMax
	{
		get { return model.armor_max; }
		set { model.armor_max = value; }
	}
	public override int Accuracy
	{
		get { return model.accuracy; }
		set { model.accuracy = value; }
	}
	public override int AccuracyMax
	{
		get { return model.accuracy_max; }
		set { model.accuracy_max = value; }
	}
	public override int Evade
	{
		get { return model.evade; }
		set { model.evade = value; }
	}
	public override int EvadeMax
	{
		get { return model.evade_max; }
		set { model.evade_max = value; }
	}
	public override int Range
	{
		get { return model.range; }
		set { model.range = value; }
	}
	public override int RangeMax
	{
		get { return model.range_max; }
		set { model.range_max = value; }
	}
	public override int Critical
	{
		get { return model.critical; }
		set { model.critical = value; }
	}
	public override int CriticalMax
	{
		get { return model.critical_max; }
		set { model.critical_max = value; }
	}
	public override int Counter
	{
		get { return model.counter; }
		set { model.counter = value; }
	}
	public override int CounterMax
	{
		get { return model.counter_max; }
		set { model.counter_max = value; }
	}
	public override bool HasFury
	{
		get { return model.has_fury; }
	}
	public override int Fury
	{
		get { return model.fury; }
		// A value of -3 is stored as 0, and anything above GameConfig.FURY_MAX is stored as that
		// maximum.
		set { model.fury = Mathf.Clamp(value, 0, GameConfig.FURY_MAX); }
	}
	public override int FuryMax
	{
		get { return model.fury_max; }
		set { model.fury_max = value; }
	}
	public override int Leadership
	{
		get { return type_.leadership; }
	}

	public override string Power
	{
		get { return force.power; }
	}
	public override string Category
	{
		get { return type_.category; }
	}
	public override string[] SubCategory
	{
		// An empty array in place of null lets callers loop without a null check; the two filter
		// properties below do the same.
		get { return type_.sub_category ?? new string[0]; }
	}
	public override string DamageType
	{
		get { return type_.damage_type; }
	}
	public override string[] TargetFilters
	{
		get { return type_.target_filters ?? new string[0]; }
	}
	public override string[] FuryTargetFilters
	{
		get { return type_.fury_target_filters ?? new string[0]; }
	}

	/// <summary>
	/// A weapon with no damage type, or a fury aimed at the unit itself or its allies.
	/// </summary>
	public override bool HasNonDamageWeapon
	{
		get
		{
			// The fury filters count only while isFury is set, so a unit can have a damaging
			// normal weapon and still a support fury.
			if (DamageType == "none")
			{
				return true;
			}
			if (isFury)
			{
				foreach (var filter in FuryTargetFilters)
				{
					if (filter == "self" || filter == "ally")
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public override string BuffCategory
	{
		get { return type_.buff_category; }
	}
	public override int BuffDuration
	{
		get { return type_.buff_duration; }
	}
	public override string BuffEffect
	{
		get { return type_.buff_effect; }
	}
	public override string FuryBuffCategory
	{
		get { return type_.fury_buff_category; }
	}
	public override string FuryBuffEffect
	{
		get { return type_.fury_buff_effect; }
	}
	public override int FuryBuffDuration
	{
		get { return type_.fury_buff_duration; }
	}
	public override string Size
	{
		get { return type_.size; }
	}
	public override string TargetWeight
	{
		// A non-empty target weight on the record overrides the type's.
		get { return !string.IsNullOrEmpty(model.target_weight) ? model.target_weight : type_.target_weight; }
	}
	public override string FuryTargetWeight
	{
		get { return type_.fury_target_weight; }
	}
	public override string[] Abilities
	{
		get { return model.abilities; }
	}
	public override int[,] HitPattern
	{
		get { return type_.hit_pattern; }
	}
	public override int[,] DamagePattern
	{
		get { return type_.damage_pattern; }
	}

	public override bool IsActive
	{
		get { return Hp > 0; }
	}

	public override bool isWall
	{
		// For units a wall is a sub-category, whereas SimObstacle reads it from its option text.
		get { return IsSubCategory("wall"); }
	}

	public float CombatSpeed
	{
		get { return model.combat_speed; }
		set { model.combat_speed = value; }
	}

	/// <summary>
	/// Moves the unit's next action time on by one interval of its speed, after it has acted.
	/// </summary>
	public void SpeedUp(bool givePlayerCombatAdvantage)
	{
		// The interval comes from GameConfig.CombatSpeed and the unit's speed; the advantage flag
		// is passed on only for units not marked as enemy units, so it never changes an enemy's
		// timing.
		model.combat_speed += GameConfig.CombatSpeed(model.speed, !model.IsEnemyUnit && givePlayerCombatAdvantage);
	}

	/// <summary>
	/// No check for duplicates: a second buff of the same category is added too, and GetBuff then
	/// returns the first one.
	/// </summary>
	public override void AddBuff(JsonBuff new_buff)
	{
		buffs.Add(new_buff);
	}
	public override void RemoveBuff(string category)
	{
		// Removes every buff of the category, duplicates included.
		buffs.RemoveAll((b) => b.category == category);
	}
	public override JsonBuff GetBuff(string category)
	{
		return buffs.Find((b) => b.category == category);
	}
	public override bool HasBuff(string category)
	{
		return GetBuff(category) != null;
	}

	/// <summary>
	/// Sum of the unit type's abilities and the unit's own that raise category against any of
	/// targets; an ability with no target applies against everything.
	/// </summary>
	public override int GetAbilityBonus(string category, string[] targets)
	{
		// Example: a type ability {attack, no target, 5} and an own ability {attack, target
		// "tank", 10} give 15 against ["tank"] and 5 against ["infantry"].
		int bonus = 0;
		if (type_.ability != null)
		{
			foreach (var ability in type_.ability)
			{
				bonus += AbilityBonus(ability, category, targets);
			}
		}
		if (model.abilities != null)
		{
			foreach (var id in model.abilities)
			{
				var abilityType = Util_ServerValue.GetAbilityType(id);
				// Ability ids that GetAbilityType does not know add nothing.
				if (abilityType != null)
				{
					bonus += AbilityBonus(abilityType.ability, category, targets);
				}
			}
		}
		return bonus;
	}

	static int AbilityBonus(JsonAbility ability, string category, string[] targets)
	{
		// Categories must match exactly; with a null targets array only abilities without a target
		// count.
		if (ability == null || ability.category != category)
		{
			return 0;
		}
		if (string.IsNullOrEmpty(ability.target))
		{
			return ability.bonus;
		}
		if (targets != null && System.Array.IndexOf(targets, ability.target) >= 0)
		{
			return ability.bonus;
		}
		return 0;
	}

	public override void AddFury(int point)
	{
		// Units without fury ignore the points; the Fury setter clamps the sum.
		if (HasFury)
		{
			Fury += point;
		}
	}

	public override string ToString()
	{
		return string.Format("{0}({1}) hp={2}/{3}", Name, Key, Hp, HpMax);
	}
}
