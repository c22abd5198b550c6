using System;

public class JsonCorps
{
	public string id;
	public string name;
	public string nationality;
	public string commander;
	public string description;
	public string[] defense_list;
	public JsonCorpsMember[] members;
	public bool is_npc;
	public string tactic_id;
	public int tactic_order;
	public int tactic_cooltime;

	// When the record was received; it is cached from here and tactic_cooltime counts from here.
	public DateTime create_time = DateTime.Now;

	/// <summary>
	/// Whole seconds left on the charged tactic, never below 0.
	/// </summary>
	public int GetTacticLeftTime()
	{
		int passed = (int)(DateTime.Now - create_time).TotalSeconds;
		return Math.Max(0, tactic_cooltime - passed);
	}

	/// <summary>
	/// True when a tactic is charged; with checkTime it must also have time left.
	/// </summary>
	public bool IsTacticAvailable(bool checkTime)
	{
		if (string.IsNullOrEmpty(tactic_id))
			return false;
		return !checkTime || GetTacticLeftTime() > 0;
	}

	public JsonCorpsMember GetMemberByID(string memberID)
	{
		if (members != null) {
			foreach (JsonCorpsMember member in members) {
				if (member != null && member.id == memberID)
					return member;
			}
		}
		return null;
	}
}
