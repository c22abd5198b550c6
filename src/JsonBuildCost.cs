using ProtoBuf;

// What it takes to build, upgrade, unlock or enter something: required levels, items and
// resources, and the time it takes.
[ProtoContract]
public class JsonBuildCost
{
	[ProtoMember(1)]
	public int level;					// headquarters level needed

	[ProtoMember(2)]
	public int fame_level;

	[ProtoMember(3)]
	public JsonGenericItem[] items;

	[ProtoMember(4)]
	public int coin;

	[ProtoMember(5)]
	public int cash;

	[ProtoMember(6)]
	public int supply;

	[ProtoMember(7)]
	public int fuel;

	[ProtoMember(8)]
	public int energy;

	[ProtoMember(9)]
	public int time;					// seconds

	public JsonBuildCost()
	{
	}

	/// <summary>
	/// Reads a cost from table columns named prefix plus field, for example "build coin". Missing
	/// columns give 0.
	/// </summary>
	public static JsonBuildCost Parse(DictReader r, string prefix)
	{
		var result = new JsonBuildCost();
		r.Read(prefix + "level", out result.level, 0);
		r.Read(prefix + "fame_level", out result.fame_level, 0);
		r.Read(prefix + "items", out result.items);
		r.Read(prefix + "coin", out result.coin, 0);
		r.Read(prefix + "cash", out result.cash, 0);
		r.Read(prefix + "supply", out result.supply, 0);
		r.Read(prefix + "fuel", out result.fuel, 0);
		r.Read(prefix + "energy", out result.energy, 0);
		r.Read(prefix + "time", out result.time, 0);
		return result;
	}

	// A copy that can be changed without touching this cost; the item list is copied too.
	public JsonBuildCost Clone()
	{
		var result = (JsonBuildCost)MemberwiseClone();
		if (items != null)
			result.items = (JsonGenericItem[])items.Clone();
		return result;
	}
}
