// A kind of aide: the officer who leads units of one category and adds to their stats.
public class JsonAideType
{
	public string id;
	public string nationality;
	public string sprite;
	public string name_default;
	public string description_default;
	public int deploy_leadership;
	public string exp_bonus;
	public int coin;
	public int cash;
	public string category;

	public JsonAideType()
	{
	}

	public string name
	{
		get {
			return LangConf.GetText("AideType["+id+"].name", name_default);
		}
	}

	public string description
	{
		get {
			return LangConf.GetText("AideType["+id+"].description", description_default);
		}
	}

	// An aide that costs nothing belongs to every player from the start.
	public bool isDefault { get { return coin == 0 && cash == 0; } }

	public static string GetID(JsonAideType m)
	{
		return m.id;
	}

	public static JsonAideType Parse(DictReader r)
	{
		var result = new JsonAideType();
		r.Read("id", out result.id);
		r.Read("nationality", out result.nationality);
		r.Read("sprite", out result.sprite);
		r.Read("name", out result.name_default);
		r.Read("description", out result.description_default, string.Empty);
		r.Read("deploy_leadership", out result.deploy_leadership, 0);
		r.Read("exp_bonus", out result.exp_bonus, string.Empty);
		r.Read("coin", out result.coin, 0);
		r.Read("cash", out result.cash, 0);
		r.Read("category", out result.category);
		return result;
	}
}
