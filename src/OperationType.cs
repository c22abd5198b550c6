/// <summary>
/// Plain data for one operation type, holding its combat group types in an ordered, string-keyed
/// LDict.
/// </summary>
public class WOperationType
{
	public JsonOperationType		jvalue_;
	public string					id_;
    public string					name_;
	public ListedDictionary<string,WCombatGroupType>	LDict;

	public WOperationType()
	{
		LDict = new ListedDictionary<string,WCombatGroupType>();
	}
}

public class OperationTypes : SingletonListedDictionary<WOperationType>
{
}
