/// <summary>
/// A look of the base (its tiles or its fence) as the building tooltip shows it.
/// </summary>
public class BasecampStyleType
{
	public string name;
	public string description;
}
