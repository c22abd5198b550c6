/*
 * Describes one unit kind read from a table row: its stats, normal and fury targeting, buffs,
 * abilities and three costs, with name and description localized on each call. The DictReader
 * constructor fills every field, while Parse and GetID give a table its builder and its key.
 * ParsePattern turns multi-line number text into [column, row] grids, and tactic types use it too.
 * AreaFactor and IsAreaAttack read the damage grid. GetAnyTargetWeight falls back from the normal
 * weight to the fury one, and JsonUnit relies on it when a unit has no weight of its own.
 */
using System.Collections.Generic;

// A kind of unit: its base stats, weapon, costs and looks.
public class JsonUnitType
{
	public string id;
	public string name_default;
	public string description_default;
	public string category;
	public string[] sub_category;
	public string nationality;
	public string sprite;
	public string size;						// "width x height" in cells, such as "1x1"
	public bool is_female;
	public string counter_unit;				// the enemy unit type that answers this one
	public string version;

	public int leadership;
	public int hp;
	public int attack;
	public int armor;
	public int accuracy;
	public int evade;
	public int counter;
	public int speed;
	public int critical;
	public int range;
	public int move;
	public int fury;

	public string damage_type;
	public int[,] damage_pattern;
	public int[,] hit_pattern;
	public string target_weight;
	public string[] target_filters;
	public string buff_category;
	public string buff_effect;
	public int buff_duration;

	public string fury_target_weight;
	public string[] fury_target_filters;
	public string fury_buff_category;
	public string fury_buff_effect;
	public int fury_buff_duration;

	public JsonAbility[] ability;

	public JsonBuildCost build_cost;
	public JsonBuildCost unlock_cost;
	public JsonBuildCost combat_cost;

	public JsonUnitType()
	{
	}

	/// <summary>
	/// Columns read with a default fall back to it: size gets "1x1", damage_type and target_weight
	/// get "none", other text gets empty and numbers get 0. sub_category and both filter lists get
	/// no default, which is why isSubCategory and GetTargetFilters check for null.
	/// </summary>
	public JsonUnitType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("description", out description_default, string.Empty);
		r.Read("category", out category);
		r.Read("sub_category", out sub_category);
		r.Read("nationality", out nationality);
		r.Read("sprite", out sprite);
		r.Read("size", out size, "1x1");
		r.Read("female", out is_female);
		r.Read("counter_unit", out counter_unit, string.Empty);
		r.Read("version", out version, string.Empty);

		r.Read("leadership", out leadership, 0);
		r.Read("hp", out hp, 0);
		r.Read("attack", out attack, 0);
		r.Read("armor", out armor, 0);
		r.Read("accuracy", out accuracy, 0);
		r.Read("evade", out evade, 0);
		r.Read("counter", out counter, 0);
		r.Read("speed", out speed, 0);
		r.Read("critical", out critical, 0);
		r.Read("range", out range, 0);
		r.Read("move", out move, 0);
		r.Read("fury", out fury, 0);

		r.Read("damage_type", out damage_type, "none");
		damage_pattern = ParsePattern(r["damage_pattern"]);
		hit_pattern = ParsePattern(r["hit_pattern"]);
		r.Read("target_weight", out target_weight, "none");
		r.Read("target_filters", out target_filters);
		r.Read("buff_category", out buff_category, string.Empty);
		r.Read("buff_effect", out buff_effect, string.Empty);
		r.Read("buff_duration", out buff_duration, 0);

		r.Read("fury_target_weight", out fury_target_weight, string.Empty);
		r.Read("fury_target_filters", out fury_target_filters);
		r.Read("fury_buff_category", out fury_buff_category, string.Empty);
		r.Read("fury_buff_effect", out fury_buff_effect, string.Empty);
		r.Read("fury_buff_duration", out fury_buff_duration, 0);

		string[] abilities;
		r.Read("ability", out abilities);
		ability = JsonAbility.ParseList(abilities);

		// The three costs are read from columns whose names start with "build ", "unlock " and
		// "combat ".
		build_cost = JsonBuildCost.Parse(r, "build ");
		unlock_cost = JsonBuildCost.Parse(r, "unlock ");
		combat_cost = JsonBuildCost.Parse(r, "combat ");
	}

	public string name
	{
		get {
			return LangConf.GetText("UnitType["+id+"].name", name_default);
		}
	}

	public string description
	{
		get {
			return LangConf.GetText("UnitType["+id+"].description", description_default);
		}
	}

	public static string GetID(JsonUnitType m)
	{
		return m.id;
	}

	public static JsonUnitType Parse(DictReader r)
	{
		return new JsonUnitType(r);
	}

	public bool IsVersionSupported()
	{
		return Metadata.isAvailableVersion(version);
	}

	/// <summary>
	/// Matches exactly and with case against the listed sub categories, and gives false when there
	/// is no list.
	/// </summary>
	public bool isSubCategory(string subCategory)
	{
		return sub_category != null && System.Array.IndexOf(sub_category, subCategory) >= 0;
	}

	// The target weight that describes how the unit attacks: its fury one when the normal is "none".
	public string GetAnyTargetWeight()
	{
		// When the normal weight is empty or "none", the fury weight is returned as it is, even if
		// it is empty too.
		if (!string.IsNullOrEmpty(target_weight) && target_weight != "none")
			return target_weight;
		return fury_target_weight;
	}

	public string GetBuffCategory(bool isFury)
	{
		return isFury ? fury_buff_category : buff_category;
	}

	// Never null, so callers can test Length.
	public string[] GetTargetFilters(bool isFury)
	{
		string[] filters = isFury ? fury_target_filters : target_filters;
		return filters ?? new string[0];
	}

	public bool IsAreaAttack
	{
		get {
			return Util.IsAreaDamagePattern(damage_pattern);
		}
	}

	// How many cells one attack is worth: the sum of the damage pattern, at least 1.
	public float AreaFactor
	{
		get {
			int total = 0;
			if (damage_pattern != null) {
				foreach (int v in damage_pattern)
					total += v;
			}
			// Five cells of 1 sum to 5. A single 1, an all-zero grid, a 0 by 0 grid or a negative
			// sum all give 1.
			return total > 1 ? total : 1f;
		}
	}

	/// <summary>
	/// Reads a pattern written as rows of numbers, one row per line. The result is indexed
	/// [column, row], the order Util.ForeachDamagePattern reads. Empty text gives an empty pattern.
	/// </summary>
	public static int[,] ParsePattern(string text)
	{
		if (string.IsNullOrEmpty(text))
			return new int[0, 0];

		var rows = new List<string[]>();
		int width = 0;
		foreach (string line in text.Split('\n')) {
			// Cells may be split by spaces, tabs or commas, and Trim also removes a trailing
			// carriage return. Blank lines are skipped, so "1 0,1" and "1\t0\t1" read alike.
			string[] cells = line.Trim().Split(new char[] { ' ', '\t', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (cells.Length == 0)
				continue;
			rows.Add(cells);
			// The width is the longest row, and shorter rows leave their missing columns at 0. For
			// example, rows "1 1 1" and "1" give a 3 by 2 grid in which pattern[1,1] and
			// pattern[2,1] stay 0.
			width = System.Math.Max(width, cells.Length);
		}

		var pattern = new int[width, rows.Count];
		for (int y = 0; y < rows.Count; y++) {
			for (int x = 0; x < rows[y].Length; x++)
				pattern[x, y] = int.Parse(rows[y][x]);
		}
		return pattern;
	}
}
