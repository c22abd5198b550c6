/*
 * A force's battle statistics in protobuf form: damage dealt and taken, criticals, tactic uses,
 * auto and manual counts, units never deployed, rank, and a score with its separate parts from
 * combat, survival, turns, extras, non-deployment and multi-kills.
 */
using ProtoBuf;

[ProtoContract]
public class JsonCombatStat
{
	[ProtoMember(1)]
	public int damage;

	[ProtoMember(2)]
	public int damageTaken;

	[ProtoMember(3)]
	public int critical;

	[ProtoMember(4)]
	public int tactic;

	[ProtoMember(5)]
	public int score;

	[ProtoMember(6)]
	public string rank;

	[ProtoMember(7)]
	public int auto;

	[ProtoMember(8)]
	public int manual;

	[ProtoMember(9)]
	public int nondeployCount;

	[ProtoMember(10)]
	public int score_combat;

	[ProtoMember(11)]
	public int score_survival;

	[ProtoMember(12)]
	public int score_turn;

	[ProtoMember(13)]
	public int score_extra;

	[ProtoMember(14)]
	public int score_non_deploy;

	[ProtoMember(15)]
	public int score_multi_kill;
}
