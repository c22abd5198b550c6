// What a player level allows, and the cash price of resources at that level.
public class JsonLevelInfo
{
	public string id;					// the level
	public int max_expand;				// base camp expansions allowed
	public int gold_per_cash;
	public int supply_per_cash;
	public int fuel_per_cash;

	public JsonLevelInfo()
	{
	}

	public static string GetID(JsonLevelInfo m)
	{
		return m.id;
	}

	public static JsonLevelInfo Parse(DictReader r)
	{
		var result = new JsonLevelInfo();
		r.Read("id", out result.id);
		r.Read("max_expand", out result.max_expand, 0);
		r.Read("gold_per_cash", out result.gold_per_cash, 1);
		r.Read("supply_per_cash", out result.supply_per_cash, 1);
		r.Read("fuel_per_cash", out result.fuel_per_cash, 1);
		return result;
	}
}
