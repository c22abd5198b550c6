using UnityEngine;

// A unit the player owns.
public class JsonUnit
{
	public int id;
	public string key;
	public string kind;
	public string status;
	public int? x;
	public int? y;
	public string direction;
	public string combat;
	public int? defense;
	public int? hp_next;
	public int hp_cooltime;
	public int range;
	public string target_weight;
	public string[] medals;
	public string[] next_medals;
	public string[] abilities;
	public string[] next_abilities;
	public string nickname;
	public string unit_type;
	public int level;
	public int exp;
	public int exp_max;
	public int hp;
	public int hp_max;
	public int attack;
	public int armor;
	public int accuracy;
	public int evade;
	public int counter;
	public int speed;
	public int critical;
	public int fury;

	// When the record was read, the base for hp_next.
	float mReadTime = Time.realtimeSinceStartup;

	/// <summary>
	/// The realtimeSinceStartup at which the next hp point comes back, or null when the server
	/// gave no hp_next.
	/// </summary>
	public float? HpRegenTime
	{
		get {
			if (hp_next == null)
				return null;
			return mReadTime + hp_next.Value;
		}
	}

	// Each level past the first earns one medal, so a unit that has fewer is waiting for one.
	public bool needMedal
	{
		get {
			int count = medals != null ? medals.Length : 0;
			return count < level - 1;
		}
	}

	public bool wasPromote { get { return level > GameConfig.MAX_UNIT_LEVEL; } }

	// A unit at the top level with all its medals can be promoted once.
	public bool canPromote
	{
		get {
			return !wasPromote && level >= GameConfig.MAX_UNIT_LEVEL && !needMedal;
		}
	}

	public bool canDemote { get { return wasPromote; } }

	public bool isUnique { get { return HasUniqueAbility(abilities); } }

	public string nameColorStr
	{
		get {
			return isUnique ? "[" + Util.ColorGameUniqueStr + "]" : string.Empty;
		}
	}

	/// <summary>
	/// True when one of the abilities names a unique unit type.
	/// </summary>
	public static bool HasUniqueAbility(string[] abilities)
	{
		if (abilities != null) {
			foreach (string ability in abilities) {
				if (!string.IsNullOrEmpty(ability) && Mode.meta.uniqueUnitTypes.ContainsKey(ability))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the unit holds a medal that came with its unique unit type.
	/// </summary>
	public bool hasUniqueMedal
	{
		get {
			if (abilities == null || medals == null)
				return false;
			foreach (string ability in abilities) {
				JsonUniqueUnitType uniqueType;
				if (string.IsNullOrEmpty(ability) || !Mode.meta.uniqueUnitTypes.TryGetValue(ability, out uniqueType) || uniqueType.medals == null)
					continue;
				foreach (string medal in uniqueType.medals) {
					if (System.Array.IndexOf(medals, medal) >= 0)
						return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// True when the unit stands in the defence field that PvP uses.
	/// </summary>
	public bool isDeployPVPDefense
	{
		get {
			JsonDefenseField defenseField = Mode.GetDefenseField();
			if (defenseField == null || !defenseField.isActive)
				return false;
			foreach (JsonDefenseUnit unit in defenseField.units) {
				if (unit.id == id)
					return true;
			}
			return false;
		}
	}

	// The unit's own choice, or its type's when it has none.
	public string GetTargetWeight()
	{
		if (!string.IsNullOrEmpty(target_weight))
			return target_weight;
		return Mode.meta.unitTypes[unit_type].target_weight;
	}

	// Like GetTargetWeight, but never "none": the type then gives one of its own.
	public string GetAnyTargetWeight()
	{
		if (!string.IsNullOrEmpty(target_weight) && target_weight != "none")
			return target_weight;
		return Mode.meta.unitTypes[unit_type].GetAnyTargetWeight();
	}

	/// <summary>
	/// Applies "stat(value)" entries such as "attack(+5)" to the stats. Stats never drop below 0.
	/// </summary>
	public void ApplyExtraAbility(string[] extraAbility)
	{
		if (extraAbility == null)
			return;
		foreach (string exAbility in extraAbility) {
			int adjustValue = JsonCombatUnit.parseAbility(exAbility);
			if (adjustValue == 0)
				continue;
			if (exAbility.StartsWith("hp")) {
				hp_max = Mathf.Max(0, hp_max + adjustValue);
				hp = Mathf.Max(0, hp + adjustValue);
			}
			else if (exAbility.StartsWith("attack"))
				attack = Mathf.Max(0, attack + adjustValue);
			else if (exAbility.StartsWith("armor"))
				armor = Mathf.Max(0, armor + adjustValue);
			else if (exAbility.StartsWith("accuracy"))
				accuracy = Mathf.Max(0, accuracy + adjustValue);
			else if (exAbility.StartsWith("evade"))
				evade = Mathf.Max(0, evade + adjustValue);
			else if (exAbility.StartsWith("counter"))
				counter = Mathf.Max(0, counter + adjustValue);
			else if (exAbility.StartsWith("speed"))
				speed = Mathf.Max(0, speed + adjustValue);
			else if (exAbility.StartsWith("critical"))
				critical = Mathf.Max(0, critical + adjustValue);
		}
	}
}
