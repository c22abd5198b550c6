/*
 * Extends a ladder list row with icons for up to three unit types of the shown force. SetForce
 * lets the base row fill in first and clears the grid. It then groups the force's units by
 * unit_type, ranks the groups and hands each of the top three to a corps_list_detail_item_unit.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class corps_list_detail_item : corps_list_item {
	public GameObject unit_prefab;
	public UIGrid unitGrid;
	
	void Start () {
	}
	
	void Update () {
	}
	
	override public void SetForce(JsonLadderForce force)
	{
		base.SetForce(force);
		
		
		for (int i = 0; i < unitGrid.gameObject.transform.childCount; i++)
		{
			GameObject.Destroy(unitGrid.gameObject.transform.GetChild(i).gameObject);
		}
		// Destroy is deferred to the end of the frame, so the children are also detached at once,
		// leaving the grid empty before new items are added.
		unitGrid.gameObject.transform.DetachChildren();
		if (force == null)
			return;
		
		// unittypeUnique keeps the first unit seen for each unit_type; tempUnittypes keeps every
		// unit for counting.
		List<JsonCombatUnit> unittypeUnique = new List<JsonCombatUnit>();
		List<JsonCombatUnit> tempUnittypes = new List<JsonCombatUnit>();
		
		for (int i = 0; i < force.units.Length; i++)
			{
			bool is_contain_another_type = false;
			for (int j = 0; j < unittypeUnique.Count; j++)
				{
				if (unittypeUnique[j].unit_type == force.units[i].unit_type)
					{
					is_contain_another_type = true;
					break;
					}
				}
			if (is_contain_another_type == false)
				{
				unittypeUnique.Add(force.units[i]);
				}
			
			tempUnittypes.Add(force.units[i]);
			}
		
		var unittypesarr = tempUnittypes.ToArray();
		
		// Orders types by unit count, highest first, then by the kept unit's level, highest first,
		// then by build cost with cash weighted as 2000 coin. Because lhsCost is read from rhs,
		// costlier types come first: a 2500 type sorts before a 1000 type.
		unittypeUnique.Sort( delegate(JsonCombatUnit lhs, JsonCombatUnit rhs)
			{
			var lhsCount = unittypesarr.Where( s => ( s.unit_type == lhs.unit_type )).Count();
			var rhsCount = unittypesarr.Where( s => ( s.unit_type == rhs.unit_type )).Count();
				if(lhsCount == rhsCount)
				{
					if( rhs.level != lhs.level ) return rhs.level.CompareTo(lhs.level);
					var tmp1 = Mode.meta.unitTypes[rhs.unit_type];
					var tmp2 = Mode.meta.unitTypes[lhs.unit_type];
					int lhsCost = tmp1.build_cost.coin + (tmp1.build_cost.cash * 2000);
					int rhsCost = tmp2.build_cost.coin + (tmp2.build_cost.cash * 2000);
					return lhsCost.CompareTo(rhsCost);
				}
			return rhsCount.CompareTo(lhsCount);
			});
		for (int i = 0; i < 3; i++)
			{
			if (unittypeUnique.Count > i)
				{
				GameObject go = Instantiate(unit_prefab) as GameObject;
				go.transform.parent = unitGrid.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				corps_list_detail_item_unit itemObj = go.GetComponent<corps_list_detail_item_unit>();
				
				var countInfo = unittypesarr.Where(s=>(s.unit_type == unittypeUnique[i].unit_type));
				// The type is marked dead if any of its units has hp at or below zero.
				bool deadMark = false;
				foreach(var one in countInfo)
					{
					if(one.hp <= 0)
						{
						deadMark = true;
						break;
						}
					}
				
				itemObj.UpdateUnitInfo(unittypeUnique[i], (unittypesarr.Where(s => (s.unit_type == unittypeUnique[i].unit_type))).Count(),deadMark);
				}
			}
	}
}
