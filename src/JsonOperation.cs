/// <summary>
/// An operation record with a cleared flag, whose id also serves as its operation type.
/// </summary>
public class JsonOperation
{
	public string id;
	public bool clear;

	public string operation_type { get { return id; } }
}
