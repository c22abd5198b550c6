/// <summary>
/// One text of a language table, with its wording in each language.
/// </summary>
public class JLanguageItem
{
	public string id;
	public string en;
	public string kr;
	public string cn;
	public string jp;
	public string fr;
	public string de;
}
