// A medal a unit (or an aide) can wear, the bonuses it gives and how it is drawn and upgraded.
public class JsonUnitMedalType
{
	public string id;
	public string name_default;
	public string abbr;
	public string category;
	public string sprite;
	public string spriteBG;
	public JsonAbility[] ability;

	public int ratio;					// weight in the normal draw; 0 keeps it out
	public int promote_ratio;			// weight in the draw for promoted units
	public int feverStep;				// drawn only below this fever level
	public float priceRatio;			// scales the instant buy price

	public string upgrade;				// the medal an upgrade turns this into
	public int upgrade_count;			// items the upgrade takes

	public JsonUnitMedalType()
	{
	}

	public JsonUnitMedalType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("abbr", out abbr, string.Empty);
		r.Read("category", out category, string.Empty);
		r.Read("sprite", out sprite);
		r.Read("sprite_bg", out spriteBG, string.Empty);
		string[] abilities;
		r.Read("ability", out abilities);
		ability = JsonAbility.ParseList(abilities);

		r.Read("ratio", out ratio, 0);
		r.Read("promote_ratio", out promote_ratio, 0);
		r.Read("fever_step", out feverStep, 0);
		r.Read("price_ratio", out priceRatio);
		if (priceRatio <= 0f)
			priceRatio = 1f;

		r.Read("upgrade", out upgrade, string.Empty);
		r.Read("upgrade_count", out upgrade_count, 0);
	}

	public string name
	{
		get {
			return LangConf.GetText("UnitMedalType["+id+"].name", name_default);
		}
	}

	public static string GetID(JsonUnitMedalType m)
	{
		return m.id;
	}

	public static JsonUnitMedalType Parse(DictReader r)
	{
		return new JsonUnitMedalType(r);
	}
}
