/// <summary>
/// Event data: the buff put on the unit named by unit.
/// </summary>
public class JsonEventApplyBuff
{
	public string unit;
	public JsonBuff buff;

	public JsonEventApplyBuff()
	{
	}

	public JsonEventApplyBuff(string unit, JsonBuff buff)
	{
		this.unit = unit;
		this.buff = buff;
	}
}
