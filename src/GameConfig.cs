/*
 * Central combat tuning: values read from server config with built-in defaults, fixed constants,
 * per-difficulty enemy multipliers and rank thresholds, and weighted random tables for kill
 * rewards. GetCombatScore ties these together. It sums leadership from the combat status forces
 * and builds combat, survival, turn and extra scores, reshaping them for total-war fights and
 * returning early for secret-weapon fights. It then ranks the result through the current
 * difficulty's CombatDifficulty and writes each part back into the combat stat before returning
 * them in a CombatScore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameConfig
{

	/// <summary>
	/// Each config-backed property calls Util_ServerValue on every access rather than caching,
	/// passing a config key and the default to use.
	/// </summary>
	public static int MAX_EXTRA_ENEMY_UNIT_LEVEL
	{
		get{
			return Util_ServerValue.GetConfigInt("combat_max_extra_enemy_unit_level", 2);
		}
	}

	public static int MAX_EXTRA_NPC_UNIT_LEVEL
	{
		get{
			return Util_ServerValue.GetConfigInt("combat_max_extra_npc_unit_level", 3);
		}
	}
	
	public class FuryPoint {
		public static int Rest {
			get { return Util_ServerValue.GetConfigInt("fury_point_rest", 25); }
		}
		public static int AttackMiss {
			get { return Util_ServerValue.GetConfigInt("fury_point_attack_miss", 5); }
		}
		public static int CounterAttacked {
			get { return Util_ServerValue.GetConfigInt("fury_point_counter_attacked", 10); }
		}
		public static int UnitDead {
			get { return Util_ServerValue.GetConfigInt("fury_point_unit_dead", 5); }
		}
		public static int Damaged {
			get { return Util_ServerValue.GetConfigInt("fury_point_damaged", 5); }
		}
		public static int CriticalDamaged {
			get { return Util_ServerValue.GetConfigInt("fury_point_critical_damaged", 10); }
		}
		public static int MultiKill {
			get { return Util_ServerValue.GetConfigInt("fury_point_multi_kill", 5); }
		}
		public static int Healing {
			get { return Util_ServerValue.GetConfigInt("fury_point_healing", 10); }
		}
	}

	/// <summary>
	/// Read as an int and widened to float; CanUseFury compares a fury total against it, so with
	/// the default 30 passes and 29 does not.
	/// </summary>
	public static float FuryEnableUsePoint {
		get { return Util_ServerValue.GetConfigInt("fury_enable_use_point", 30); }
	}
	public static int FuryPointForInvicibleTurn {
		get { return Util_ServerValue.GetConfigInt("fury_point_for_invincible_turn", 15); }
	}
	public static float FuryPointToRepairRatio {
		get { return Util_ServerValue.GetConfigFloat("fury_point_to_repair_ratio", 1); }
	}

	public static int BATTLE_ORDER_COUNT	= 10;
	public static int DEFAULT_HIT			= 95;
	public static int COMBAT_MIN_EXP		= 1;

	public static int MAX_UNIT_LEVEL = 11;
	public static int MAX_UNIT_PROMOTE_LEVEL = 16;

	public static int FURY_MAX = 100;
	public static bool CanUseFury(int fury) {
		return fury >= FuryEnableUsePoint;
	}

	/// <summary>
	/// Higher speed gives a smaller result, and player units get 0.01 less: speed 50 gives (310 -
	/// 80 - 0.01) / 200 = 1.14995 for a player and 1.15 otherwise.
	/// </summary>
	public static float CombatSpeed(int speed, bool isPlayerUnit) {
		var d = isPlayerUnit ? 0.01f : 0.0f;
		return (310 - speed * 1.6f - d) / 200;
	}

	private static float[] HIT_TABLE_KOREAN = new float[] { 0.75f, 0.8f, 0.9f, 1.0f };
	private static float[] HIT_TABLE_VNID = new float[] { 0.82f, 0.88f, 0.94f, 1.0f };
	/// <summary>
	/// The table is chosen by the version checks on each read; both tables end at 1.0.
	/// </summary>
	public static float[] HIT_TABLE {
		get {
			if( Version.isKorean() || Version.isOneWorld() ) {
				return HIT_TABLE_KOREAN;
			}
			else {
				return HIT_TABLE_VNID;
			}
		}
	}
	public static float[] DAMAGE_TABLE	= new float[] { 0.0f, 0.5f, 1.0f };
	
	
	
	/// <summary>
	/// Each rankTable holds four descending leadership-rate thresholds matched in order to S, A, B
	/// and C, so with the final 0.0 any non-negative rate on a win earns at least C.
	/// </summary>
	public static Dictionary<string, CombatDifficulty> Difficulties = new Dictionary<string, CombatDifficulty>() {
		{ Defines.Difficulty.COWARD, new CombatDifficulty() {
				enemyHP = 0.5f,
				enemyAttack = 0.6f,
				enemyCritical = 0.0f,
				enemyEvade = 0.5f,
				rankTable = new float[] { 0.6f, 0.4f, 0.2f, 0.0f }
			}
		},
		{ Defines.Difficulty.EASY, new CombatDifficulty() {
				enemyHP = 0.8f,
				enemyAttack = 0.9f,
				enemyCritical = 0.0f,
				enemyEvade = 0.8f,
				rankTable = new float[] { 0.7f, 0.5f, 0.3f, 0.0f }
			}
		},
		{ Defines.Difficulty.NORMAL, new CombatDifficulty() {
				enemyHP = 1.0f,
				enemyAttack = 1.0f,
				enemyCritical = 1.0f,
				enemyEvade = 1.0f,
				rankTable = new float[] { 0.8f, 0.6f, 0.4f, 0.0f }
			}
		},
		{ Defines.Difficulty.HARD, new CombatDifficulty() {
				enemyHP = 1.2f,
				enemyAttack = 1.1f,
				enemyCritical = 1.0f,
				enemyEvade = 1.0f,
				rankTable = new float[] { 0.9f, 0.7f, 0.5f, 0.0f }
			}
		},
		{ Defines.Difficulty.INSANE, new CombatDifficulty() {
				enemyHP = 1.5f,
				enemyAttack = 1.25f,
				enemyCritical = 1.0f,
				enemyEvade = 1.0f,
				rankTable = new float[] { 0.9f, 0.7f, 0.5f, 0.0f }
			}
		},
		{ Defines.Difficulty.SUICIDE, new CombatDifficulty() {
				enemyHP = 2.0f,
				enemyAttack = 1.5f,
				enemyCritical = 1.0f,
				enemyEvade = 1.0f,
				rankTable = new float[] { 0.9f, 0.7f, 0.5f, 0.0f }
			}
		},
		{ Defines.Difficulty.ELITE, new CombatDifficulty() {
				enemyHP = 3.0f,
				enemyAttack = 2.5f,
				enemyCritical = 1.0f,
				enemyEvade = 1.0f,
				rankTable = new float[] { 0.9f, 0.7f, 0.5f, 0.0f }
			}
		}
	};
	
	public static string firstDifficulty
	{
		get{
			// Returns the first key the dictionary enumerates, or an empty string when it holds
			// none.
			foreach(var key in Difficulties.Keys) {
				return key;
			}
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Returns the key enumerated right after curDifficulty; when curDifficulty is the last key or
	/// not a key at all it is returned unchanged, so the result never runs off the end.
	/// </summary>
	public static string NextDifficulty(string curDifficulty)
	{
		string result = string.Empty;
		string firstKey = string.Empty;
		bool flageNext = false;
		
		foreach(var key in Difficulties.Keys) {
			if( string.IsNullOrEmpty(firstKey) ) {
				firstKey = key;
			}
			if( flageNext ) {
				result = key;
				break;
			}
			if( key == curDifficulty ) {
				flageNext = true;
			}
		}
		if( string.IsNullOrEmpty(result) ) {
			result = curDifficulty;
		}
		return result;
	}	

	public class Ratio {
		public Ratio(float value, float ratio) {
			this.value = value;
			this.ratio = ratio;
		}
		public float value { get; set; }
		public float ratio { get; set; }
	}
	
	public class RatioTable {
		private List<Ratio> normalized;
		private float total;
		/// <summary>
		/// Turns weights into cumulative bounds divided by the total: weights 0.3, 0.4, 0.2, 0.1
		/// become 0.3, 0.7, 0.9, 1.0, with the last bound always 1.
		/// </summary>
		public RatioTable(List<Ratio> tbl) {
			List<float> values = new List<float>();
			foreach (var r in tbl) {
				total += r.ratio;
				values.Add(total);
			}
			normalized = new List<Ratio>();
			for (int i = 0; i < values.Count; i++) {
				normalized.Add(new Ratio(tbl[i].value, values[i] / total));
			}
		}

		public float Random() {
			return Random(0.0f);
		}

		/// <summary>
		/// Rolls between 0 and total and returns the value of the first entry whose cumulative
		/// bound exceeds the roll; if no bound does, default_value comes back.
		/// </summary>
		public float Random(float default_value) {
			float rand = BattleSimulator.DiceFloat(0f, total);
			foreach (var r in normalized) {
				if (rand < r.ratio) {
					return r.value;
				}
			}
			return default_value;
		}
	}

	/// <summary>
	/// The weights of every table below add up to 1, so a roll maps straight onto the bounds; for
	/// coin a roll of 0.5 falls under 0.7 and yields 1.
	/// </summary>
	public static RatioTable kill_reward_exp = new RatioTable( new List<Ratio>() {
		new Ratio(0f, 0.6f),
		new Ratio(1f, 0.4f),
	});
	public static RatioTable kill_reward_coin = new RatioTable( new List<Ratio>() {
		new Ratio(0f, 0.3f),
		new Ratio(1f, 0.4f),
		new Ratio(2f, 0.2f),
		new Ratio(3f, 0.1f),
	});
	public static RatioTable kill_reward_supply = new RatioTable( new List<Ratio>() {
		new Ratio(0f, 0.5f),
		new Ratio(1f, 0.4f),
		new Ratio(2f, 0.1f),
	});
	public static RatioTable kill_reward_fuel = new RatioTable( new List<Ratio>() {
		new Ratio(0f, 0.8f),
		new Ratio(1f, 0.15f),
		new Ratio(2f, 0.05f),
	});
	public static RatioTable kill_reward_ratio_korean = new RatioTable( new List<Ratio>() {
		new Ratio(0f, 0.6f),
		new Ratio(0.1f, 0.2f),
		new Ratio(0.2f, 0.15f),
		new Ratio(0.3f, 0.05f),
	});
	public static RatioTable kill_reward_ratio_vietnam = new RatioTable( new List<Ratio>() {
		new Ratio(0f, 0.3f),
		new Ratio(0.2f, 0.3f),
		new Ratio(0.5f, 0.3f),
		new Ratio(1f, 0.1f),
	});
	
	/// <summary>
	/// Fuel is worth 15 and supply 10 per unit, so 3 fuel and 2 supply give 65.
	/// </summary>
	public static int GetTotalWarScoreBonusByRemainResources(JsonTotalWar jtw)
	{
		return jtw.remain_fuel * 15 + jtw.remain_supply * 10;
	}
	
	public static CombatScore GetCombatScore(JsonCombatStatus jcs, JsonTotalWar jtw)
	{
		// A checksum above 1 later pads the final score up to a multiple of it.
		int checkSum = jcs.checksum;
		
		JsonCombatStat  stat = jcs.Stat;
		JsonCombatType  type = Mode.CurrentCombat.Type;
		
		string diffString = Util_ServerValue.Combat.GetCombatDifficulty(type);
		
		int originalScoreTotal		= 0;
		int originalScoreTotalEnemy	= 0;
		int revisedScoreTotal		= 0;
		int aliveCount				= 0;
		
		// NPC units are skipped; for the rest, a unit with a known type adds its leadership to the
		// original total, and to the revised total only while its hp is above zero.
		foreach( var j in jcs.forces[0].units ) {
			if( j != null && j.IsNpcUnit ) {continue;}
			
			if( ( j != null ) && ( Mode.meta.unitTypes[j.unit_type] != null ) ) {
				if( j.hp > 0 ) {
					revisedScoreTotal += Mode.meta.unitTypes[j.unit_type].leadership;
				}
				originalScoreTotal += Mode.meta.unitTypes[j.unit_type].leadership;
			}
			// Counts every non-NPC entry reached, whether dead, null or of unknown type.
			aliveCount += 1;
		}
		
		// With no leadership on the player side this is 0/0, which is NaN, fails every threshold
		// and leaves GetRank at its C default.
		float leadershipRate = revisedScoreTotal / ( float )originalScoreTotal;
		// Damage counts double against damage taken and never drops below zero: 300 dealt and 100
		// taken give 500.
		int combatScore    = Math.Max( 0, ( int )( stat.damage * 2.0 ) - stat.damageTaken );
		int survivalScore  = revisedScoreTotal * 20;
		int turnScore      = Math.Max( 0, 100 - jcs.turn );
		int extraScore     = stat.tactic * 20 + stat.critical * 10 + stat.score_multi_kill;
		
		// Secret-weapon fights score on raw damage alone and return before the retreat, loss,
		// non-deploy and checksum steps.
		if( type.isSecretWeapon ) {
			CombatScore csecr = new CombatScore();
			
			stat.rank					= Difficulties[diffString].GetRank(leadershipRate, jcs.status);
			csecr.rank					= stat.rank;
			csecr.scores[0]		= stat.damage;					// ダメージ
			csecr.scores[1]		= 0;							// 残存指揮力
			csecr.scores[2]		= 0;							// 戦闘所要ターン数
			csecr.scores[3]		= 0;							// ボーナス
			csecr.scores[4]		= 0;							// 戦術連携
			csecr.scores[5]		= 0;							// 未出撃
			csecr.scores[6]		= 0;							// 残存資源
			csecr.scores[7]		= stat.damage;				// 戦闘スコア
			csecr.scores[8]		= 0;							// 総合スコア
			
			return csecr;
		}
		else if( type != null && type.isTotalWar ) {
			int mode = 2;
			if( mode == 1 ) {
				turnScore = turnScore * 25;
			}
			else if( mode == 2 ) {
				// Enemy units are counted and their leadership summed only when a second force
				// exists.
				int aliveCountEnemy = 0;
				if( jcs != null && jcs.forces != null && jcs.forces.Length > 1 && jcs.forces[1] != null ) {
					foreach( var j in jcs.forces[1].units ) {
						if( j == null ) {continue;}
						
						if( ( j != null ) && ( Mode.meta.unitTypes[j.unit_type] != null ) ) {
							originalScoreTotalEnemy += Mode.meta.unitTypes[j.unit_type].leadership;
						}
						aliveCountEnemy += 1;
					}
				}
				
				float allCount = aliveCount + aliveCountEnemy;
				float turns = jcs.turn;
				if( turns > 0 ) {
					float remainPerTurn = allCount / turns;
					// Units on both sides divided by turns, scaled and capped: 10 units over 20
					// turns with the defaults gives min(0.5 * 3000, 2000) = 1500.
					turnScore = Math.Min( ( int )( remainPerTurn * Util_ServerValue.GetConfigFloat("totalwar_turn_score_magnification", 3000) ), Util_ServerValue.GetConfigInt("totalwar_max_turnscore_per_wave", 2000) );
				}
				else {
					turnScore = 0;
				}
				combatScore = ( int )( combatScore * Util_ServerValue.GetConfigFloat("totalwar_combat_score_magnification", 1.2f) );
				
				// Tactic points are capped per wave, multi-kills count tenfold, and an enemy side
				// with more leadership adds 30 per point of difference.
				extraScore = Math.Min( Util_ServerValue.GetConfigInt("totalwar_max_tacticscore_per_wave", 600), stat.tactic * 20 );
				extraScore = extraScore + stat.critical * 10;
				extraScore = extraScore + stat.score_multi_kill * 10;
				int tacticsScore = originalScoreTotalEnemy - originalScoreTotal;
				if( tacticsScore > 0 ) {
					extraScore = extraScore + tacticsScore * 30;
				}
			}
		}

		// A retreat zeroes all four parts, and a loss forfeits only the turn score.
		if( jcs.status == Defines.Status.RETREAT ) {
			int zero = 0;
			extraScore = zero;
			turnScore = zero;
			survivalScore = zero;
			combatScore = zero;
		}
		else if( jcs.status == Defines.Status.LOSE) {
			turnScore = 0;
		}
		
		stat.score_combat	= combatScore;
		stat.score_survival	= survivalScore;
		stat.score_turn		= turnScore;
		stat.score_extra	= extraScore;
		// This interim total, without non-deploy points, is the base the non-deploy bonus below
		// multiplies.
		stat.score			= combatScore + survivalScore + turnScore + extraScore;

		stat.rank		= Difficulties[diffString].GetRank(leadershipRate, jcs.status);

		int nonDeployScore = 0;
		if( type.isTotalWar && jcs.status == Defines.Status.WIN ) {
			// Each undeployed unit compounds the bonus ratio: ratio 0.1 and two units give 1.21,
			// so a 1000 score adds floor(1000 * 0.21) = 210.
			float nonDeployBonus = (jcs.Stat.nondeployCount > 0) ? (float)Math.Pow( 1 + Util_ServerValue.GetTotalWarNonDeployBonusRatio(), jcs.Stat.nondeployCount ) : 1.0f;
			nonDeployScore = (int)Math.Floor( stat.score * ( nonDeployBonus - 1.0f ) );
		}
		stat.score_non_deploy = nonDeployScore;
		
		// Remaining resources feed only the grand total in scores[8], never stat.score.
		int remainResourceScore = 0;
		if( jtw != null ) {
			remainResourceScore = GameConfig.GetTotalWarScoreBonusByRemainResources( jtw );
		}
		
		stat.score = combatScore + survivalScore + turnScore + extraScore + nonDeployScore;
		// Pads extraScore so the total becomes a multiple of the checksum: score 1234 and checksum
		// 100 leave 34, so 66 is added for 1300.
		if( checkSum > 1 ) {
			int totalScore = stat.score;
			int checkResult = ( totalScore % checkSum );
			if( checkResult > 0 ) {
				Debug.Log("score checksum " + checkResult + " " + checkSum);
				extraScore =  extraScore + ( checkSum - checkResult );
				stat.score_extra = extraScore;
				stat.score = combatScore + survivalScore + turnScore + extraScore + nonDeployScore;
			}
		}
		else {
			Debug.Log("score checksum isn't used. checksum=" + checkSum);
		}

		CombatScore cscore = new CombatScore();
		cscore.rank							= stat.rank;
		cscore.scores[0]		= combatScore;		// ダメージ
		cscore.scores[1]		= survivalScore;	// 残存指揮力
		cscore.scores[2]		= turnScore;		// 戦闘所要ターン数
		cscore.scores[3]		= extraScore;		// ボーナス
		cscore.scores[4]		= extraScore;		// 戦術連携
		cscore.scores[5]		= nonDeployScore;	// 未出撃
		cscore.scores[6]		= remainResourceScore;	// 残存資源
		cscore.scores[7]		= stat.score;		// 戦闘スコア
		// The grand total is the padded combat score plus the remaining-resource bonus.
		cscore.scores[8]		= stat.score + remainResourceScore;		// 総合スコア
		
		return cscore;
	}
}
