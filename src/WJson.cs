/*
 * Rebuilds the runtime type tables from loaded metadata. LoadAllJson reloads unit and building
 * types, then builds operation types, combat types and combat groups in that order. That order
 * matters because UpdateCombatGroupType looks up the stored combat types and adds each group to
 * its operation type's LDict. Combats in a group are sorted by the number in their id, and groups
 * are sorted by their order value before being added.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public class WJson
{
	public WJson()
	{

	}

	/// <summary>
	/// Matches a run of lowercase letters, '!' or '-' followed by digits, and captures the digits
	/// as order.
	/// </summary>
	private static Regex _PATTERN = new Regex("[a-z!\\-]+(?<order>\\d+)");

	public static void LoadAllJson()
	{
		UpdateUnitType();
		UpdateBuildingType();
		
		UpdateOperationType();
		UpdateCombatType();
		UpdateCombatGroupType();
	}
	
	public static void ResetAll() 
	{
		UnitTypes.Reset();
		TacticTypes.Reset();
	}

	static private void UpdateUnitType() 	{

		Util.PrintTime("UpdateUnitType");

			UnitTypes.Instance.LDict.Clear();
			UnitTypes.Instance.LoadJson();
	}

	static private void UpdateBuildingType() {

		Util.PrintTime("UpdateBuildingType");

			BuildingTypes.Instance.LDict.Clear();
			BuildingTypes.Instance.LoadJson();

	}

	static private void UpdateOperationType() {

		Util.PrintTime("UpdateOperationType");
		
		SingletonListedDictionary<WOperationType>.Instance.Clear();
		foreach (JsonOperationType item in Mode.meta.operationTypes.Values) {

			WOperationType t = new WOperationType();

			t.jvalue_        = item;
			t.id_            = item.id;
			t.name_          = item.name;
			// Each operation starts with an empty group table, which UpdateCombatGroupType fills.
			t.LDict          = new ListedDictionary<string, WCombatGroupType>();
			
			SingletonListedDictionary<WOperationType>.Instance.Add(item.id, t);
		}
	}
	
	static private void UpdateCombatType() {
		
		Util.PrintTime("UpdateCombatType");

		SingletonStringKeyDictionary<WCombatType>.Instance.Clear();

		foreach(JsonCombatType item in Mode.meta.combatTypes.Values) {

			WCombatType t = new WCombatType(item);
			
			t.id_            = item.id;
			t.name_          = item.name;
			t.terrain_       = item.terrain;
			t.maxunit_       = item.max_unit;
			t.minlevel_      = item.min_level;
			t.difficulty_    = item.difficulty;
			t.enemyUnits_    = item.enemy_units;
			t.npcUnits_      = item.npc_units;
			t.clearGroup_    = item.clear_group;
			
			SingletonStringKeyDictionary<WCombatType>.Instance.Add(item.id, t);
		}
	}

	/// <summary>
	/// For "stage-12" the pattern captures 12. An id with no match, such as "7", is parsed whole,
	/// and one that is not a number makes int.Parse throw.
	/// </summary>
	static int GetCombatIDOrder(string combatID)
	{
		int order = 0;

		System.Text.RegularExpressions.Match match = 
			WJson._PATTERN.Match(combatID);

		if(match.Success) {
			order = 
				int.Parse(match.Groups["order"].Value);
		}
		else {
			order = 
				int.Parse(combatID);
		}
			
		return order;
	}

	static private void UpdateCombatGroupType() {

		Util.PrintTime("UpdateCombatGroupType");

		SingletonListedDictionary<WCombatGroupType>.Instance.Clear();

		List<WCombatGroupType> tempList = new List<WCombatGroupType>();

		foreach(JsonCombatGroupType item in Mode.meta.combatGroupTypes.Values) {

			WCombatGroupType t = new WCombatGroupType();

			t.jvalue_        = item;
			t.id_            = item.id;
			t.name_          = item.name;
			t.clearOperation_= item.clear_operation;
			t.previous_      = item.previous;

			foreach(JsonCombatType ctitem in Mode.meta.combatTypes.Values) {
				if( ctitem.combat_group_type == item.id ) {
					// Scans every combat type for each group, so the cost grows with groups times
					// combat types.
					t.Combats.Add(SingletonStringKeyDictionary<WCombatType>.Instance.Get(ctitem.id));
				}
			}

			t.Combats.Sort(delegate(WCombatType ct1, WCombatType ct2)
			{
				int order1 = GetCombatIDOrder(ct1.jvalue_.id);
				int order2 = GetCombatIDOrder(ct2.jvalue_.id);
				return order1.CompareTo(order2);
			});
			
			SingletonListedDictionary<WCombatGroupType>.Instance.Add(item.id, t);
			tempList.Add(t);
		}

		// Sorting before the loop below means each operation receives its groups in ascending
		// order.
		tempList.Sort(delegate(WCombatGroupType cgt1, WCombatGroupType cgt2)
		{
			return cgt1.jvalue_.order.CompareTo(cgt2.jvalue_.order);
		});
		
		foreach (WCombatGroupType item in tempList) {

			WOperationType type =
				SingletonListedDictionary<WOperationType>.Instance.Get(item.jvalue_.operation_type);
			
			if( null != type ) {
				type.LDict.Add(item.id_, item);
			}
			else {
				// A group whose operation_type has no entry is left out of every operation and is
				// only logged.
				if( DebugHelper.enableLog)
					Debug.LogError("missing operation type: " + item.jvalue_.operation_type);
			}
		}
	}

}
