// What a building makes by itself at one level: amount of category every cooltime seconds.
public class JsonRegenType
{
	public string category;
	public int amount;
	public int cooltime;

	public JsonRegenType()
	{
	}

	/// <summary>
	/// Reads columns named prefix plus field, for example "regen1 amount".
	/// </summary>
	public static JsonRegenType Parse(DictReader r, string prefix)
	{
		var result = new JsonRegenType();
		r.Read(prefix + "category", out result.category, string.Empty);
		r.Read(prefix + "amount", out result.amount, 0);
		r.Read(prefix + "cooltime", out result.cooltime, 0);
		return result;
	}
}
