using ProtoBuf;

// A cell on the battle field.
[ProtoContract]
public class JsonPosition
{
	[ProtoMember(1)]
	public int x;

	[ProtoMember(2)]
	public int y;

	public JsonPosition()
	{
	}

	public JsonPosition(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Written as "x,y", the form the server reads for a tactic target.
	/// </summary>
	public override string ToString()
	{
		return x + "," + y;
	}
}
