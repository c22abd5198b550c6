/// <summary>
/// Event data: a rank is about to change in this category.
/// </summary>
public class JsonEventRankChanging
{
	public string category;
}
