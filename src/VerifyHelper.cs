/*
 * Stores each player unit's stats when units or a combat are loaded, then checks later combat data
 * against them. VerifyUnit copies a unit's stats, adds the aide category bonus, and keeps every
 * stat XORed with a fixed constant. IsValidCombat rejects a combat when any player unit in the
 * first force exceeds its stored stats by more than a server-configured threshold. Stored units
 * live in one static dictionary that each SaveUnits or SaveCombat call replaces wholesale, and
 * both saving and checking are skipped when enable_validate_combat is off.
 */
using UnityEngine;
using System.Collections.Generic;

public class VerifyHelper {
	public class VerifyUnit {
		public int id = 0;
		public string unit_type = "";
		
		int level_;
		int hp_;
		int hp_max_;
		int attack_;
		int armor_;
		int accuracy_;
		int evade_;
		int critical_;
		int range_;
		int speed_;
		int counter_;
		int fury_;
		
		/// <summary>
		/// The assignments go through the properties, so each value is encoded on the way in.
		/// </summary>
		public VerifyUnit(JsonUnit ju) {
			this.id = ju.id;
			this.unit_type = ju.unit_type;
			this.level = ju.level;
			this.hp = ju.hp;
			this.hp_max = ju.hp_max;
			this.attack = ju.attack;
			this.armor = ju.armor;
			this.accuracy = ju.accuracy;
			this.evade = ju.evade;
			this.critical = ju.critical;
			this.range = ju.range;
			this.speed = ju.speed;
			this.counter = ju.counter;
			this.fury = ju.fury;
			
			this.ApplyAideBonus();
		}
		
		public VerifyUnit(JsonCombatUnit ju) {
			this.id = ju.id;
			this.unit_type = ju.unit_type;
			this.level = ju.level;
			this.hp = ju.hp;
			this.hp_max = ju.hp_max;
			this.attack = ju.attack;
			this.armor = ju.armor;
			this.accuracy = ju.accuracy;
			this.evade = ju.evade;
			this.critical = ju.critical;
			this.range = ju.range;
			this.speed = ju.speed;
			this.counter = ju.counter;
			this.fury = ju.fury;
			
			this.ApplyAideBonus();
		}
		
		/// <summary>
		/// Encrypt and Decrypt are the same XOR, so a value read back equals the value set, as long
		/// as enable_verify_encrypt does not change in between.
		/// </summary>
		public int level { get { return VerifyHelper.Decrypt(level_); } set { level_ = VerifyHelper.Encrypt(value); } }
		public int hp { get { return VerifyHelper.Decrypt(hp_); } set { hp_ = VerifyHelper.Encrypt(value); } }
		public int hp_max { get { return VerifyHelper.Decrypt(hp_max_); } set { hp_max_ = VerifyHelper.Encrypt(value); } }
		public int attack { get { return VerifyHelper.Decrypt(attack_); } set { attack_ = VerifyHelper.Encrypt(value); } }
		public int armor { get { return VerifyHelper.Decrypt(armor_); } set { armor_ = VerifyHelper.Encrypt(value); } }
		public int accuracy { get { return VerifyHelper.Decrypt(accuracy_); } set { accuracy_ = VerifyHelper.Encrypt(value); } }
		public int evade { get { return VerifyHelper.Decrypt(evade_); } set { evade_ = VerifyHelper.Encrypt(value); } }
		public int critical { get { return VerifyHelper.Decrypt(critical_); } set { critical_ = VerifyHelper.Encrypt(value); } }
		public int range { get { return VerifyHelper.Decrypt(range_); } set { range_ = VerifyHelper.Encrypt(value); } }
		public int speed { get { return VerifyHelper.Decrypt(speed_); } set { speed_ = VerifyHelper.Encrypt(value); } }
		public int counter { get { return VerifyHelper.Decrypt(counter_); } set { counter_ = VerifyHelper.Encrypt(value); } }
		public int fury { get { return VerifyHelper.Decrypt(fury_); } set { fury_ = VerifyHelper.Encrypt(value); } }
		
		//软体员工的影响
		void ApplyAideBonus() {
			JsonUnitType unitTypeValue;
			// Unit types missing from the metadata keep their raw stats with no bonus.
			if (Mode.meta.unitTypes.TryGetValue(this.unit_type, out unitTypeValue))
			{
				AideBonus bonus = Mode.GetMyAideCategoryBonus(unitTypeValue.category);
				// Each += decodes through the getter and re-encodes through the setter.
				attack += bonus.attack;
				accuracy += bonus.accuracy;
				armor += bonus.armor;
				critical += bonus.critical;
				evade += bonus.evade;
				speed += bonus.speed;
				counter += bonus.counter;
			}
		}
		
		public bool IsValid(JsonCombatUnit ju) {
			// The threshold comes from server config under valid_unit_stat_threshold, with 10
			// passed as the fallback.
			int threshold = Util_ServerValue.GetConfigInt("valid_unit_stat_threshold", 10);
			// A reported stat may exceed the stored one by up to the threshold; with a stored
			// attack of 50 and a threshold of 10, 60 passes and 61 fails. HP is measured against
			// the stored hp_max plus MAX_UNIT_PROMOTE_LEVEL plus the threshold, and level is
			// measured only against MAX_UNIT_PROMOTE_LEVEL.
			if(this.unit_type != ju.unit_type 
				|| ju.level > GameConfig.MAX_UNIT_PROMOTE_LEVEL
				|| ju.hp_max > hp_max + GameConfig.MAX_UNIT_PROMOTE_LEVEL + threshold
				|| ju.hp > hp_max + GameConfig.MAX_UNIT_PROMOTE_LEVEL + threshold
				|| ju.attack > attack + threshold
				|| ju.armor > armor + threshold
				|| ju.accuracy > accuracy + threshold
				|| ju.evade > evade + threshold
				|| ju.critical > critical + threshold
				|| ju.range > range + threshold
				|| ju.speed > speed + threshold
				|| ju.counter > counter + threshold
				) {
				Debug.LogError("verify error!");
				Debug.LogError("id " + ju.id + " jsonunit id " + this.id + ", " + ju.original);
				Debug.LogError("ju.level" + ju.level + " > " + GameConfig.MAX_UNIT_PROMOTE_LEVEL);
				Debug.LogError("ju.hp_max" + ju.hp_max + " > " + (hp_max + GameConfig.MAX_UNIT_PROMOTE_LEVEL + threshold));
				Debug.LogError("ju.hp" + ju.hp + " > " + (hp_max + GameConfig.MAX_UNIT_PROMOTE_LEVEL + threshold));
				Debug.LogError("ju.attack" + ju.attack + " > " + (attack + threshold));
				Debug.LogError("ju.armor" + ju.armor + " > " + (armor + threshold));
				Debug.LogError("ju.accuracy" + ju.accuracy + " > " + (accuracy + threshold));
				Debug.LogError("ju.evade" + ju.evade + " > " + (evade + threshold));
				Debug.LogError("ju.critical" + ju.critical + " > " + (critical + threshold));
				Debug.LogError("ju.range" + ju.range + " > " + (range + threshold));
				Debug.LogError("ju.speed" + ju.speed + " > " + (speed + threshold));
				return false;
			}
			return true;
		}
	}
		
	private static int DefaultCode = 936473577;
	
	public static string Encrypt(string v) {
		// Each character is XORed with 55, so applying the method twice returns the input; null
		// and empty strings come back unchanged.
		if(!ContentsConfig.enable_verify_encrypt || string.IsNullOrEmpty(v)) return v; 
		int length = v.Length;
		char[] c = new char[length];
		for (int i = 0; i < length; i++)
			c[i] = (char)(v[i] ^ 55);
		return new string(c);
	}
	
	public static string Decrypt(string v) {
		if(!ContentsConfig.enable_verify_encrypt || string.IsNullOrEmpty(v)) return v; 
		int length = v.Length;
		char[] c = new char[length];
		for (int i = 0; i < length; i++)
			c[i] = (char)(v[i] ^ 55);
		return new string(c);
	}
	
	public static int Encrypt(int v) {
		if(!ContentsConfig.enable_verify_encrypt) return v;
		return v ^ DefaultCode;
	}
	
	public static int Decrypt(int v) {
		if(!ContentsConfig.enable_verify_encrypt) return v;
		return v ^ DefaultCode;
	}
	
	static Dictionary<int, VerifyUnit> sUnits = new Dictionary<int, VerifyUnit>();
	
	static void ClearUnits() {
		sUnits.Clear();
	}
	public static void SaveUnits(JsonUnit[] units) {
		// The table is cleared even when validation is off, so stale units never survive a reload.
		ClearUnits();
		if(ContentsConfig.enable_validate_combat) {
			foreach(JsonUnit unit in units) {
				SaveUnit(unit);
			}
		}
	}
		
	public static void SaveUnit(JsonUnit ju) {
		// Id 0 is skipped, and the first unit saved under an id wins; later duplicates are
		// ignored.
		if(ju.id != 0 && !sUnits.ContainsKey(ju.id))
			sUnits.Add(ju.id, new VerifyUnit(ju));
	}
			
	public static void SaveCombat(JsonCombatStatus combat) {
		ClearUnits();
		if(ContentsConfig.enable_validate_combat && combat != null && combat.forces != null && combat.forces.Length > 0) {
			foreach(JsonCombatUnit unit in combat.forces[0].units) {
				SaveCombatUnit(unit);
			}
		}
	}
	
	public static void SaveCombatUnit(JsonCombatUnit jcu) {
		// Combat units are keyed by original rather than id, which matches the lookup in
		// IsValidUnit.
		if(jcu.original != 0 && !sUnits.ContainsKey(jcu.original))
			sUnits.Add(jcu.original, new VerifyUnit(jcu));
	}

	public static bool IsValidUnit(JsonCombatUnit jcu) {
		VerifyUnit verify;
		// Passes when validation is off, when the unit was never saved, or when it is not a player
		// unit; only otherwise is the stat comparison run.
		return (!ContentsConfig.enable_validate_combat || !sUnits.TryGetValue(jcu.original, out verify) || !jcu.IsPlayerUnit || verify.IsValid(jcu));
	}

	public static bool IsValidCombat(JsonCombatStatus combat) {
		bool ret = true;
		if(ContentsConfig.enable_validate_combat && combat != null && combat.forces != null && combat.forces.Length > 0) {
			// Only forces[0] is checked, and the loop stops at the first failing unit, so later
			// units are not logged.
			foreach(JsonCombatUnit unit in combat.forces[0].units) {
				if(!IsValidUnit(unit)){
					ret = false;
					break;
				}
			}
		}
		return ret;
	}
}
