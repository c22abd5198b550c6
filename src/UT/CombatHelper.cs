/*
 * Answers combat questions from the static Mode and WarcloudApp state, which must already be
 * loaded. Lookups scan the player's combats or the meta tables and return null when nothing
 * matches. Status checks classify a combat by its status string. Cost sums run over the player's
 * field units. HasAirborne searches owned units for airborne or panzergrenadier units that are not
 * yet on the field.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UT
{
	public static class CombatHelper
	{
		public static JsonCombat GetCombatByType(string combatType)
		{
			// The first match met in enumeration wins, so if two combats share a type only one of
			// them is ever returned.
			foreach (var combat in Mode.abs_me.combats.Values) {
				if (combat.combat_type == combatType) {
					return combat;
				}
			}
			return null;
		}
		public static JsonCombatType GetCombatTypeById(string combatTypeid) {
			foreach (var jct in Mode.meta.combatTypes.Values) {
				if (jct.id == combatTypeid) {
					return jct;
				}
			}
			return null;
		}
		
		public static JsonCombatGroupType GetCombatGroupTypeById(string id) {
			foreach (var jgt in Mode.meta.combatGroupTypes.Values) {
				if (jgt.id == id) {
					return jgt;
				}
			}
			return null;
		}

		public static JsonCombatGroupType GetCombatGroupTypeByCombatType(JsonCombatType jct)
		{
			// Dereferences jct, so a null argument throws rather than returning null.
			return GetCombatGroupTypeById(jct.combat_group_type);
		}
		
		public static bool IsCombatCompleted(JsonCombat combat) {
			if (combat != null && "completed" == combat.status) {
				return true;
			}
			return false;
		}

		public static bool IsCombatProgress(JsonCombat combat) {
			if (combat != null && "progress" == combat.status) {
				return true;
			}
			return false;
		}
		
		public static bool IsWinLose(JsonCombat combat) {
			if (combat != null) {
				if( "win" == combat.status ||  "lose" == combat.status ||
				   "retreated" == combat.status || "retreat" == combat.status){
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Only "progress" gives true; an unknown or null status falls through to false.
		/// </summary>
		public static bool CanContinue(JsonCombat combat) {
			if (combat != null) {
				if( "win" == combat.status ||  "lose" == combat.status ||
				   "retreated" == combat.status || "retreat" == combat.status){
					return false;
				} else if ("progress" == combat.status) {
					return true;
				} else if ("completed" == combat.status) {
					return false;
				}
			}
			return false;
		}
		
		public static int CalculateTotalFuel()
		{
			int total = 0;
			foreach (var fieldUnit in WarcloudApp.BF.CoreScript.MyFieldUnits.Values)
			{
				// Units without a bunit or a combat_cost add nothing; for example, units costing 3
				// and 5 fuel plus one without a cost give 8.
				if (fieldUnit.bunit != null && fieldUnit.bunit.Type.jvalue_.combat_cost != null)
					total += fieldUnit.bunit.Type.jvalue_.combat_cost.fuel;
			}
			return total;
		}

		public static int CalculateTotalSupply()
		{
			int total = 0;
			foreach (var fieldUnit in WarcloudApp.BF.CoreScript.MyFieldUnits.Values)
			{
				if (fieldUnit.bunit != null && fieldUnit.bunit.Type.jvalue_.combat_cost != null)
					total += fieldUnit.bunit.Type.jvalue_.combat_cost.supply;
			}
			return total;
		}
		
		/// <summary>
		/// Returns true when the unit type is barred: unusable_units may list either a unit type id
		/// or a category. Throws if unit_type is not in meta.
		/// </summary>
		public static bool IsUnusableUnitType(string unit_type, JsonCombatType jct)
		{
			bool isUnusable = false;
			JsonUnitType jut = Mode.meta.unitTypes[unit_type];
			
			if (jct.unusable_units != null) {
				foreach (var category_or_id in jct.unusable_units) {
					if( unit_type == category_or_id ){
						isUnusable = true;
						break;
					}
					// A match on either the id or the category bars the type, so listing a
					// category bars every type in it.
					if ( jut.category == category_or_id) {
						isUnusable = true;
						break;
					}
				}
			}
			return isUnusable;
		}

		public static bool HasAirborne(bool checkEmptyCombat, bool checkAlive, List<JsonUnit> units)
		{
			JsonCombatType ct = null;
			JsonCombatStatus status = null;
			if (Mode.CurrentCombat != null)
			{
				ct = Mode.CurrentCombat.Type;
				status = Mode.CurrentCombat.jvalue_;
			}

			WarcloudBattlefield core = WarcloudApp.BF.CoreScript;

			foreach (var juMe in Mode.abs_me.units.Values) {
				if (Util.IsInventoryUnit(juMe))
					continue;
				if (!Mode.meta.unitTypes.ContainsKey(juMe.unit_type))
					continue;
				JsonUnitType jut = Mode.meta.unitTypes[juMe.unit_type];
				if (jut.id != "airborne" && jut.id != "panzergrenadiers")
					continue;
				// Units with no combat, or with the current combat, pass; units in any other
				// combat are skipped, and if there is no current combat every assigned unit is
				// skipped.
				if (checkEmptyCombat && !string.IsNullOrEmpty(juMe.combat) && (ct == null || juMe.combat != ct.id))
					continue;
				if (checkAlive && juMe.hp <= 0)
					continue;
				// Units already alive in the field area are not candidates.
				if (core.BFArea1_.IsExistAliveUnit(juMe.id))
					continue;
				if (status != null)
				{
					bool spawned = false;
					bool alive = true;
					// If the unit is listed more than once, the last entry decides; a unit that is
					// not listed counts as unspawned and alive.
					foreach (var cu in status.forces[0].units)
					{
						if (cu.original == juMe.id)
						{
							spawned = cu.wasSpawned;
							alive = (cu.hp > 0);
						}
					}
					if (spawned || !alive)
						continue;
				}
				// With a null list the search stops at the first candidate; otherwise every
				// candidate is collected.
				if (units != null)
					units.Add(juMe);
				else
					return true;
			}
			if (units == null)
				return false;
			// The count includes any entries the caller put in the list before the call.
			return (units.Count > 0);
		}
	}
}
