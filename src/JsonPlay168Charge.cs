/// <summary>
/// Holds a list of charge amounts, each kept as a string.
/// </summary>
public class JsonPlay168Charge
{
	public string[] amounts;
}
