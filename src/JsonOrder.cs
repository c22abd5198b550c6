/// <summary>
/// An order record that holds its id and its status as strings.
/// </summary>
public class JsonOrder
{
	public string id;
	public string status;
}
