// An event the server sends with a reply; the shape of data depends on type.
public class JsonEvent
{
	public string type;
	public object data;

	public JsonEvent()
	{
	}

	public JsonEvent(string type, object data)
	{
		this.type = type;
		this.data = data;
	}
}
