/// <summary>
/// Holds a DirectionModule, created fresh for each new instance.
/// </summary>
public class DirectionInfo
{
	public DirectionModule mDirection;

	public DirectionInfo()
	{
		mDirection = new DirectionModule();
	}
}
