using System.Collections.Generic;

// A kind of building: what it costs and gives at each level, what it can build and how it looks.
// Values that change with the level are read from columns numbered from 1, for example
// "build1 coin", "build2 coin" or "reward1 supply_max".
public class JsonBuildingType
{
	public string id;
	public string name_default;
	public string description_default;
	public string category;
	public string nationality;
	public string sprite;
	public string[] upgradeSprite;			// one per level
	public float spriteScale;
	public string size;						// "width x height" in cells, such as "2x2"
	public string click_sfx;
	public string drop_sfx;
	public string[] attach_effect;			// one per level
	public string version;
	public bool disabled;

	public JsonBuildCost construct_cost;
	public int construct_sale_cash;
	public JsonRewardType construct_reward;
	public string[] construct_limits;
	public int destroy_cash;

	public JsonBuildCost[] build_costs;		// the cost of reaching level index + 1
	public JsonRewardType[] rewards;		// what level index + 1 gives
	public JsonRegenType[] regen;			// what level index + 1 makes by itself
	public JsonGenericItem[] build_options;	// buildings a mix takes
	public JsonBuildCost up_cost;			// the cost of the mix into id_up
	public string id_up;					// the type a mix at the top level turns this into

	public JsonGenericItem[] items;			// what the building can make

	public JsonBuildingType()
	{
	}

	public JsonBuildingType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("description", out description_default, string.Empty);
		r.Read("category", out category);
		r.Read("nationality", out nationality);
		r.Read("sprite", out sprite);
		r.Read("upgrade_sprite", out upgradeSprite);
		r.Read("sprite_scale", out spriteScale);
		r.Read("size", out size, "1x1");
		r.Read("click_sfx", out click_sfx, string.Empty);
		r.Read("drop_sfx", out drop_sfx, string.Empty);
		r.Read("attach_effect", out attach_effect);
		r.Read("version", out version, string.Empty);
		r.Read("disabled", out disabled);

		construct_cost = JsonBuildCost.Parse(r, "construct ");
		// Without a sale price the construct price holds.
		r.Read("construct sale cash", out construct_sale_cash, construct_cost.cash);
		construct_reward = JsonRewardType.Parse(r, "construct reward ");
		r.Read("construct limits", out construct_limits);
		r.Read("destroy cash", out destroy_cash, 0);

		var costs = new List<JsonBuildCost>();
		var levelRewards = new List<JsonRewardType>();
		var regens = new List<JsonRegenType>();
		for (int level = 1; r.ContainsKey("build" + level + " time"); level++) {
			costs.Add(JsonBuildCost.Parse(r, "build" + level + " "));
			levelRewards.Add(JsonRewardType.Parse(r, "reward" + level + " "));
			if (r.ContainsKey("regen" + level + " amount"))
				regens.Add(JsonRegenType.Parse(r, "regen" + level + " "));
		}
		build_costs = costs.ToArray();
		rewards = levelRewards.ToArray();
		regen = regens.ToArray();

		r.Read("build_options", out build_options);
		up_cost = JsonBuildCost.Parse(r, "up ");
		r.Read("id_up", out id_up, string.Empty);

		r.Read("items", out items);
	}

	public string name
	{
		get {
			return LangConf.GetText("BuildingType["+id+"].name", name_default);
		}
	}

	public string description
	{
		get {
			return LangConf.GetText("BuildingType["+id+"].description", description_default);
		}
	}

	public static string GetID(JsonBuildingType m)
	{
		return m.id;
	}

	public static JsonBuildingType Parse(DictReader r)
	{
		return new JsonBuildingType(r);
	}

	public bool IsVersionSupported()
	{
		return Metadata.isAvailableVersion(version);
	}

	// The highest level an upgrade reaches.
	public int max_upgrade_level { get { return build_costs.Length; } }

	// A type that turns into another one at its top level.
	public bool isMixable { get { return !string.IsNullOrEmpty(id_up); } }

	// What reaching the level gives; level 1 is the first entry.
	public JsonRewardType get_reward(int level)
	{
		return rewards[level - 1];
	}

	/// <summary>
	/// Everything levels 1 to level give together, as a new reward.
	/// </summary>
	public JsonRewardType get_total_reward(int level)
	{
		var result = new JsonRewardType();
		for (int i = 1; i <= level && i <= rewards.Length; i++)
			result.AddReward(get_reward(i));
		return result;
	}

	// What standing at all gives; nothing before the building is built.
	public JsonRewardType get_construct_reward(int level)
	{
		return level > 0 ? construct_reward : null;
	}

	public JsonRegenType get_regen(int level)
	{
		return regen[level - 1];
	}

	// The effect shown at the level; past the last entry the last one stays.
	public string get_attach_effect(int level)
	{
		if (attach_effect == null || attach_effect.Length == 0)
			return null;
		int index = System.Math.Max(0, System.Math.Min(level - 1, attach_effect.Length - 1));
		return attach_effect[index];
	}
}
