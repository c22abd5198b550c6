/// <summary>
/// Pairs an operation record with its operation type; an unknown type id gives a null type.
/// </summary>
public class WOperation
{
	public JsonOperation				operation_;
	public WOperationType				operationType_;

	public WOperation(JsonOperation _jop)
	{
		operation_				= _jop;
		operationType_			= OperationTypes.Instance.Get(_jop.operation_type);
	}
}

public class Operations : SingletonStringKeyDictionary<WOperation>
{
}
