// One bonus of a medal or a unit type: a stat (category), what it applies against (target, may be
// empty) and by how much. Written in tables as "category target bonus" or "category bonus".
public class JsonAbility
{
	public string category;
	public string target;
	public int bonus;

	public JsonAbility()
	{
	}

	public static JsonAbility Parse(string value)
	{
		string[] tokens = value.Trim().Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		var result = new JsonAbility();
		result.category = tokens[0];
		result.target = tokens.Length > 2 ? tokens[1] : string.Empty;
		result.bonus = int.Parse(tokens[tokens.Length - 1]);
		return result;
	}

	/// <summary>
	/// One ability for each entry; a null list gives an empty array.
	/// </summary>
	public static JsonAbility[] ParseList(string[] values)
	{
		if (values == null)
			return new JsonAbility[0];
		var result = new JsonAbility[values.Length];
		for (int i = 0; i < values.Length; i++)
			result[i] = Parse(values[i]);
		return result;
	}
}
