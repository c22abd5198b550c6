public class JsonGameEvent
{
	public string id;
	public string kind;
	public string title;
	public string description;
	public string category;
	public int current;
	public JsonGameEventCondition[] conditions;

	// Set on the client once the player has seen the event in the list.
	public bool isChecked;

	/// <summary>
	/// True when a condition is met and its reward is still to be received.
	/// </summary>
	public bool need_popup
	{
		get {
			if (conditions != null) {
				foreach (JsonGameEventCondition condition in conditions) {
					if (condition != null && !condition.received && current >= condition.count)
						return true;
				}
			}
			return false;
		}
	}

	// The purchase event, when a reward in it is ready.
	public bool need_cash_popup { get { return category == "purchase-reward" && need_popup; } }
}
