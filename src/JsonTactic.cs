using ProtoBuf;

// A tactic used in a combat, and the turn it was used on.
[ProtoContract]
public class JsonTactic
{
	[ProtoMember(1)]
	public string id;

	[ProtoMember(2)]
	public int turn;

	public JsonTactic()
	{
	}

	public JsonTactic(string id, int turn)
	{
		this.id = id;
		this.turn = turn;
	}
}
