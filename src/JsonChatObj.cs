/// <summary>
/// A chat message with the sender's nickname and an id.
/// </summary>
public class JsonChatObj
{
	public string nickname;
	public string msg;
	public string id;
}
