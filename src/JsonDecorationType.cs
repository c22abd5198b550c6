// A base decoration: a fence style, whose options name the building type of each fence part, or a
// tile style, whose first option names the tile texture.
public class JsonDecorationType
{
	public string id;
	public string name_default;
	public string category;				// "fence" or "tile"
	public string[] options;

	public JsonDecorationType()
	{
	}

	public string name
	{
		get {
			return LangConf.GetText("DecorationType["+id+"].name", name_default);
		}
	}

	public bool isFence { get { return category == "fence"; } }

	public bool isTile { get { return category == "tile"; } }

	// The building type of fence part index, or null when there is none.
	public JsonBuildingType building_type(int index)
	{
		if (options == null || index < 0 || index >= options.Length)
			return null;
		JsonBuildingType jbt;
		Mode.meta.buildingTypes.TryGetValue(options[index], out jbt);
		return jbt;
	}

	// The first fence part, which stands for the whole style.
	public JsonBuildingType base_building_type { get { return building_type(0); } }

	public static string GetID(JsonDecorationType m)
	{
		return m.id;
	}

	public static JsonDecorationType Parse(DictReader r)
	{
		var result = new JsonDecorationType();
		r.Read("id", out result.id);
		r.Read("name", out result.name_default);
		r.Read("category", out result.category);
		r.Read("options", out result.options);
		return result;
	}
}
