/*
 * Plain data for one combat group type, listing its combat types; CombatGroupTypes stores these by
 * string key in insertion order.
 */
using UnityEngine;
using System.Collections.Generic;


public class WCombatGroupType
{
	public JsonCombatGroupType		jvalue_			= null;
	public string					id_;
	public string					kind_;
	public string					name_;
	public List<WCombatType>		Combats 	= new List<WCombatType>();
	public string					previous_;
	public Vector2					position_;

	public bool						clearOperation_ = false;
}

public class CombatGroupTypes : SingletonListedDictionary<WCombatGroupType>
{
}
