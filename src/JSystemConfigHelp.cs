/// <summary>
/// One help entry of the system config: a message and its picture.
/// </summary>
public class JSystemConfigHelp
{
	public string msg;
	public string image;
}
