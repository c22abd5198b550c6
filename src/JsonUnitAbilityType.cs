// An ability a promoted or unique unit can have.
public class JsonUnitAbilityType
{
	public string id;
	public JsonAbility ability;

	public JsonUnitAbilityType()
	{
	}

	public static string GetID(JsonUnitAbilityType m)
	{
		return m.id;
	}

	public static JsonUnitAbilityType Parse(DictReader r)
	{
		var result = new JsonUnitAbilityType();
		r.Read("id", out result.id);
		result.ability = JsonAbility.Parse(r["ability"]);
		return result;
	}
}
