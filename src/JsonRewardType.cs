using System.Collections.Generic;
using ProtoBuf;

// What a combat, a building or an event gives.
[ProtoContract]
public class JsonRewardType
{
	[ProtoMember(1)]
	public JsonGenericItem[] items;

	[ProtoMember(2)]
	public JsonGenericType[] unlocks;

	[ProtoMember(3)]
	public int exp;

	[ProtoMember(4)]
	public int fame;

	[ProtoMember(5)]
	public int coin;

	[ProtoMember(6)]
	public int cash;

	[ProtoMember(7)]
	public int energy;

	[ProtoMember(8)]
	public int energy_max;

	[ProtoMember(9)]
	public int supply;

	[ProtoMember(10)]
	public int supply_max;

	[ProtoMember(11)]
	public int fuel;

	[ProtoMember(12)]
	public int fuel_max;

	[ProtoMember(13)]
	public int leadership_max;

	public JsonRewardType()
	{
	}

	/// <summary>
	/// Reads a reward from table columns named prefix plus field, for example "reward coin".
	/// </summary>
	public static JsonRewardType Parse(DictReader r, string prefix)
	{
		var result = new JsonRewardType();
		r.Read(prefix + "items", out result.items);
		r.Read(prefix + "exp", out result.exp, 0);
		r.Read(prefix + "fame", out result.fame, 0);
		r.Read(prefix + "coin", out result.coin, 0);
		r.Read(prefix + "cash", out result.cash, 0);
		r.Read(prefix + "energy", out result.energy, 0);
		r.Read(prefix + "energy_max", out result.energy_max, 0);
		r.Read(prefix + "supply", out result.supply, 0);
		r.Read(prefix + "supply_max", out result.supply_max, 0);
		r.Read(prefix + "fuel", out result.fuel, 0);
		r.Read(prefix + "fuel_max", out result.fuel_max, 0);
		r.Read(prefix + "leadership_max", out result.leadership_max, 0);
		return result;
	}

	/// <summary>
	/// Adds every amount of other, and its items and unlocks, to this reward. A null other adds
	/// nothing.
	/// </summary>
	public void AddReward(JsonRewardType other)
	{
		if (other == null)
			return;
		exp += other.exp;
		fame += other.fame;
		coin += other.coin;
		cash += other.cash;
		energy += other.energy;
		energy_max += other.energy_max;
		supply += other.supply;
		supply_max += other.supply_max;
		fuel += other.fuel;
		fuel_max += other.fuel_max;
		leadership_max += other.leadership_max;
		items = Join(items, other.items);
		unlocks = Join(unlocks, other.unlocks);
	}

	/// <summary>
	/// Takes the amounts of other off this reward; items and unlocks stay.
	/// </summary>
	public void RemoveReward(JsonRewardType other)
	{
		if (other == null)
			return;
		exp -= other.exp;
		fame -= other.fame;
		coin -= other.coin;
		cash -= other.cash;
		energy -= other.energy;
		energy_max -= other.energy_max;
		supply -= other.supply;
		supply_max -= other.supply_max;
		fuel -= other.fuel;
		fuel_max -= other.fuel_max;
		leadership_max -= other.leadership_max;
	}

	/// <summary>
	/// Scales every amount, dropping fractions: coin 25 times 0.1 gives 2. Items and unlocks stay.
	/// </summary>
	public void Multiply(float ratio)
	{
		exp = (int)(exp * ratio);
		fame = (int)(fame * ratio);
		coin = (int)(coin * ratio);
		cash = (int)(cash * ratio);
		energy = (int)(energy * ratio);
		energy_max = (int)(energy_max * ratio);
		supply = (int)(supply * ratio);
		supply_max = (int)(supply_max * ratio);
		fuel = (int)(fuel * ratio);
		fuel_max = (int)(fuel_max * ratio);
		leadership_max = (int)(leadership_max * ratio);
	}

	/// <summary>
	/// A new reward holding reward plus what the combat itself gave. Neither argument changes.
	/// </summary>
	public static JsonRewardType AddCombatReward(JsonRewardType reward, CombatReward combatReward)
	{
		var result = new JsonRewardType();
		result.AddReward(reward);
		if (combatReward != null) {
			result.exp += combatReward.exp;
			result.fame += combatReward.fame;
			result.coin += combatReward.coin;
			result.supply += combatReward.supply;
			result.fuel += combatReward.fuel;
			result.energy += combatReward.energy;
		}
		return result;
	}

	static T[] Join<T>(T[] a, T[] b)
	{
		if (b == null || b.Length == 0)
			return a;
		if (a == null || a.Length == 0)
			return (T[])b.Clone();
		var list = new List<T>(a);
		list.AddRange(b);
		return list.ToArray();
	}
}
