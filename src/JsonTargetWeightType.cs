// A way a unit picks its target, and what choosing it costs.
public class JsonTargetWeightType
{
	public string id;
	public string name_default;
	public bool disable;
	public JsonGenericItem[] cost;

	public JsonTargetWeightType()
	{
	}

	public static string GetID(JsonTargetWeightType m)
	{
		return m.id;
	}

	/// <summary>
	/// Builds one target weight from a row. The disable, cost and name columns are read with no
	/// defaults given.
	/// </summary>
	public static JsonTargetWeightType Parse(DictReader r)
	{
		var result = new JsonTargetWeightType();
		r.Read("id", out result.id);
		r.Read("name", out result.name_default);
		r.Read("disable", out result.disable);
		r.Read("cost", out result.cost);
		return result;
	}

	public string name
	{
		get {
			// LangConf gets the name column's text as its fallback.
			return LangConf.GetText("TargetWeightType["+id+"].name", name_default);
		}
	}
}
