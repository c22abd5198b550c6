// Stands in for Kochava's analytics: an event is accepted and recorded nowhere.
public class Kochava
{
	public static void FireEvent(string eventName, string eventData)
	{
	}
}
