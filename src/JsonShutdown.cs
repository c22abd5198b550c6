// A server shutdown notice: what to tell the player, its kind and when it happens.
public class JsonShutdown
{
	public string desc;
	public string category;
	public int time;

	public JsonShutdown()
	{
	}
}
