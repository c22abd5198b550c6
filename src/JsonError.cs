/// <summary>
/// An error reply; the two-value constructor leaves code 0 and redirect null.
/// </summary>
public class JsonError
{
	public string type;
	public string message;
	public int code;
	public string redirect;

	public JsonError()
	{
	}

	public JsonError(string type, string message)
	{
		this.type = type;
		this.message = message;
	}
}
