// A unique unit: a unit type that comes with its own name, ability and medals.
public class JsonUniqueUnitType
{
	public string id;
	public string name_default;
	public string unit_type;
	public string ability;
	public string[] medals;

	public JsonUniqueUnitType()
	{
	}

	public static string GetID(JsonUniqueUnitType m)
	{
		return m.id;
	}

	public static JsonUniqueUnitType Parse(DictReader r)
	{
		var result = new JsonUniqueUnitType();
		r.Read("id", out result.id);
		r.Read("name", out result.name_default);
		r.Read("unit_type", out result.unit_type);
		r.Read("ability", out result.ability, string.Empty);
		r.Read("medals", out result.medals);
		return result;
	}

	public string name
	{
		get {
			return LangConf.GetText("UniqueUnitType["+id+"].name", name_default);
		}
	}
}
