/// <summary>
/// Pairs a combat group record with its group type; an unknown type id gives a null type.
/// </summary>
public class WCombatGroup
{
	public JsonCombatGroup jvalue_ = null;
	public WCombatGroupType type_ = null;

	public WCombatGroup(JsonCombatGroup _jcg)
	{
		jvalue_ = _jcg;
		type_ = CombatGroupTypes.Instance.Get(_jcg.combat_group_type);
	}
}

public class CombatGroups : SingletonStringKeyDictionary<WCombatGroup>
{
}
