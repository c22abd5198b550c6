/// <summary>
/// A sale entry with its kind, id, start and end times as strings, options and a disabled flag.
/// </summary>
public class JsonSales
{
	public string kind;
	public string id;
	public string start_time;
	public string end_time;
	public string options;
	public bool disabled;
}
