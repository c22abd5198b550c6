// A tactic: a bombing, a heal, a buff or an airborne drop used in a combat.
public class JsonTacticType
{
	public string id;
	public string name_default;
	public string description_default;
	public string category;
	public string sprite;
	public string version;

	public int energy;
	public int supply;
	public int supply_max;				// the supply cost at level 100
	public int cooltime;				// turns between uses
	public int prepare_cooltime;		// turns before the first use

	public string damage_type;
	public int[,] damage_pattern;
	public string buff_category;
	public string effect;
	public string[] targets;			// "x(n)", "y(n)", "random_x" or "random_y"

	public JsonBuildCost unlock_cost;
	public JsonBuildCost required_cost;

	public JsonTacticType()
	{
	}

	/// <summary>
	/// Columns read with a default fall back to empty text or 0; id, name, category, sprite and
	/// targets are read with no default.
	/// </summary>
	public JsonTacticType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("description", out description_default, string.Empty);
		r.Read("category", out category);
		r.Read("sprite", out sprite);
		r.Read("version", out version, string.Empty);

		r.Read("energy", out energy, 0);
		r.Read("supply", out supply, 0);
		r.Read("supply_max", out supply_max, 0);
		r.Read("cooltime", out cooltime, 0);
		r.Read("prepare_cooltime", out prepare_cooltime, 0);

		r.Read("damage_type", out damage_type, string.Empty);
		// The pattern text becomes a [column, row] grid through the same parser that unit types
		// use.
		damage_pattern = JsonUnitType.ParsePattern(r["damage_pattern"]);
		r.Read("buff_category", out buff_category, string.Empty);
		r.Read("effect", out effect, string.Empty);
		r.Read("targets", out targets);
		// Set to an empty array so callers can loop over targets without a null check.
		if (targets == null)
			targets = new string[0];

		// Both costs are read from columns whose names start with these prefixes.
		unlock_cost = JsonBuildCost.Parse(r, "unlock ");
		required_cost = JsonBuildCost.Parse(r, "required ");
	}

	public string name
	{
		get {
			return LangConf.GetText("TacticType["+id+"].name", name_default);
		}
		// Setting name replaces only the fallback text, because the getter still asks LangConf
		// first.
		set {
			name_default = value;
		}
	}

	public string description
	{
		get {
			return LangConf.GetText("TacticType["+id+"].description", description_default);
		}
		set {
			description_default = value;
		}
	}

	/// <summary>
	/// Both heal and repair count as healing.
	/// </summary>
	public bool is_healing { get { return category == "heal" || category == "repair"; } }

	public static string GetID(JsonTacticType m)
	{
		return m.id;
	}

	public static JsonTacticType Parse(DictReader r)
	{
		return new JsonTacticType(r);
	}

	/// <summary>
	/// Metadata decides from the version column whether this client can use the tactic; a missing
	/// version column is read as empty text.
	/// </summary>
	public bool IsVersionSupported()
	{
		return Metadata.isAvailableVersion(version);
	}
}
