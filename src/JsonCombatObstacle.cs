/*
 * A battle field obstacle in protobuf form: its place, hp, carried resource and amount, and
 * underscore-named hit and damage fields. isBunker and isDeployable look obstacle_type up in
 * Mode.meta.combatObstacleTypes, and an unknown type counts as neither bunker nor block.
 * CreateCombatObstacleInstance copies id, type, position, hp and resource into a new instance and
 * leaves the underscore fields behind.
 */
using ProtoBuf;

[ProtoContract]
public class JsonCombatObstacle
{
	[ProtoMember(1)]
	public int id;

	[ProtoMember(2)]
	public string kind;

	[ProtoMember(3)]
	public string key;

	[ProtoMember(4)]
	public string obstacle_type;

	[ProtoMember(5)]
	public int x;

	[ProtoMember(6)]
	public int y;

	[ProtoMember(7)]
	public int hp;

	[ProtoMember(8)]
	public int hp_max;

	[ProtoMember(9)]
	public string _hit;

	[ProtoMember(10)]
	public int? _hit_weapon;

	[ProtoMember(11)]
	public int _damage_taken;

	[ProtoMember(12)]
	public float _delay;

	[ProtoMember(13)]
	public string resource;

	[ProtoMember(14)]
	public int amount;

	public bool isBunker
	{
		get {
			JsonCombatObstacleType jcot;
			if (Mode.meta.combatObstacleTypes.TryGetValue(obstacle_type, out jcot))
				return jcot.category == "bunker";
			return false;
		}
	}

	// An obstacle still stands while it has hp; a block stands even without.
	public bool isDeployable
	{
		get {
			// Any hp above 0 stands at once; 0 or below falls through to the type check.
			if (hp > 0)
				return true;
			JsonCombatObstacleType jcot;
			return Mode.meta.combatObstacleTypes.TryGetValue(obstacle_type, out jcot) && jcot.category == "block";
		}
	}

	public JsonCombatObstacleInstance CreateCombatObstacleInstance()
	{
		JsonCombatObstacleInstance result = new JsonCombatObstacleInstance();
		result.id = id;
		result.obstacle_type = obstacle_type;
		result.x = x;
		result.y = y;
		result.hp = hp;
		result.resource = resource;
		result.amount = amount;
		return result;
	}
}
