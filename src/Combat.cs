/// <summary>
/// Wraps one combat record with its combat type and status, built from a full JsonCombat or from a
/// status record. CombatTypes.Instance.Get uses the dictionary indexer, so an unknown combat_type
/// throws KeyNotFoundException. Combats stores these by string key.
/// </summary>
public class WCombat
{
	public JsonCombat jvalue_ = null;
	WCombatType type_ = null;
	string status_ = null;

	public WCombat(JsonCombat _jc)
	{
		jvalue_ = _jc;
		type_ = CombatTypes.Instance.Get(_jc.combat_type);
		status_ = _jc.status;
	}

	public WCombat(JsonCombatStatus _jcs)
	{
		jvalue_ = new JsonCombat();
		jvalue_.id = _jcs.id;
		jvalue_.status = _jcs.status;
		jvalue_.win_count = 0;
		jvalue_.lose_count = 0;
		jvalue_.retreat_count = 0;

		type_ = CombatTypes.Instance.Get(_jcs.combat_type);
		status_ = _jcs.status;
	}

	public void Update(JsonCombat _jc)
	{
		// Only the record and status change; type_ keeps the value set at construction.
		jvalue_ = _jc;
		status_ = _jc.status;
	}
	
	public bool IsCompleted()
	{
		if("completed" == status_)
			return true;
		
		return false;
	}
	public bool IsProgress()
	{
		if("progress" == status_)
			return true;
		
		return false;
	}
	public WCombatType Type { get{return type_;} }
}

public class Combats : SingletonStringKeyDictionary<WCombat>
{
}
