/// <summary>
/// Plain fields of one app request, with no logic of its own.
/// </summary>
public class JsonAppRequest
{
	public int id;
	public string kind;
	public string user_id;
	public string name;
	public string category;
	public string data;
}
