using ProtoBuf;

// What a combat has given so far: experience, fame and resources from kills.
[ProtoContract]
public class CombatReward
{
	[ProtoMember(1)]
	public int exp;

	[ProtoMember(2)]
	public int fame;

	[ProtoMember(3)]
	public int coin;

	[ProtoMember(4)]
	public int supply;

	[ProtoMember(5)]
	public int fuel;

	[ProtoMember(6)]
	public int energy;
}
