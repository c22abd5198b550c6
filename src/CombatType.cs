/*
 * Plain data for one combat type: terrain, difficulty, limits, and enemy and NPC unit lists.
 * CombatTypes stores these by string key.
 */
using UnityEngine;

public class WCombatType
{
	public JsonCombatType		jvalue_ 		= null;
	public string				id_ 			= null;
	public string				name_ 			= null;
	public string				terrain_ 		= null;
	public string				difficulty_		= null;
	public int					minlevel_ 		= 0;
	public int					maxunit_ 		= 0;
	public JsonCombatUnitType[]	enemyUnits_		= null;
	public JsonCombatUnitType[]	npcUnits_		= null;
	public JsonRewardType		Reward 			= null;
	public bool					clearGroup_;

	public WCombatType(JsonCombatType _jct)
	{
		// Only jvalue_ and Reward are filled here; every other field keeps its default until a
		// caller assigns it.
		jvalue_ = _jct;
        Reward = _jct.reward;
	}
}

public class CombatTypes : SingletonStringKeyDictionary<WCombatType>
{
}
