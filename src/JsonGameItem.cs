/// <summary>
/// An owned item stack; id doubles as item_type, count is how many.
/// </summary>
public class JsonGameItem
{
	public string id;
	public string kind;
	public int count;

	public string item_type { get { return id; } }
}
