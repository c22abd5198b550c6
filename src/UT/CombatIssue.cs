/*
 * Holds the setup for one pending combat: its type, any in-progress combat record, and opponent
 * data for invasions, ladder matches, replays or corps combat. Each Reset method fills the fields
 * for one kind of combat, clears those of the others and puts battleState into New or Continue.
 * ResetAttackInvasion also builds a combat type for an enemy force by running CombatDeploy and
 * keeps the deployed units in JDefenseEnemyUnits.
 */
namespace UT {
	public class CombatIssue
	{
		public JsonCombatType JCombatType;
		public JsonCombat JCombat;
		public JsonInvasion JInvasion;
		/// <summary>
		/// JDF, JDefenseEnemyUnits and adjustDifficulty are not cleared by any Reset method, so
		/// they keep their values across combats.
		/// </summary>
		public JsonDefenseField JDF;
		public JsonCorpsField JCorpsMyField;
		public JsonLadderForce JLadderEnemy;
		public JsonLadderField JLadderMyField;
		public int LadderRandomSeed;
		public GetLadderHistory.LadderHistory LadderHistory;
		public JsonSWSeason secretWeaponSeason;
		public JsonForce JDefenseEnemy;
		public JsonCombatUnit[] JDefenseEnemyUnits;
		public CorpsCombat corpsCombat;

		public string adjustDifficulty = null;

		public BattleState battleState = new BattleState ();

		/// <summary>
		/// Each read wraps the current data in a new wrapper, or returns null when there is none.
		/// </summary>
		public WCombat Combat { get { return JCombat == null ? null : new WCombat (JCombat); } }
		public WCombatType CombatType { get { return JCombatType == null ? null : new WCombatType (JCombatType); } }

		public CombatIssue ()
		{
		}

		public void Reset (JsonCombatType _combattype)
		{
			battleState.SetState (BattleState.State.New);
			JCombatType = _combattype;
			JCombat = null;
			JInvasion = null;
			JDefenseEnemy = null;
			JLadderEnemy = null;
			JLadderMyField = null;
			LadderHistory = null;
			JCorpsMyField = null;
			corpsCombat = null;
			secretWeaponSeason = null;
		}

		/// <summary>
		/// Continues an existing combat; its combat_type must be a key in Mode.meta.combatTypes,
		/// since the indexer throws otherwise.
		/// </summary>
		public void Reset (JsonCombat _combat)
		{
			battleState.SetState (BattleState.State.Continue);
			JCombatType = Mode.meta.combatTypes [_combat.combat_type];
			JCombat = _combat;
			JInvasion = null;
			JDefenseEnemy = null;
			JLadderEnemy = null;
			JLadderMyField = null;
			LadderHistory = null;
			JCorpsMyField = null;
			corpsCombat = null;
			secretWeaponSeason = null;
		}

		public void ResetInvasion (JsonInvasion _ji, bool continueCombat)
		{
			JCombat = null;
			JCombatType = _ji;				// 行军需要 积分

			JInvasion = _ji;
			JDefenseEnemy = null;
			JLadderEnemy = null;
			JLadderMyField = null;
			LadderHistory = null;
			JCorpsMyField = null;
			corpsCombat = null;
			secretWeaponSeason = null;
			// Must run after JCombatType is set, because a continued combat takes its id from it.
			SetBattleState (continueCombat);
		}

		/// <summary>
		/// Ladder, replay and corps resets store a random seed; the other resets leave
		/// LadderRandomSeed as it was.
		/// </summary>
		public void ResetLadder (JsonCombatType jct, JsonLadderField myField, JsonLadderForce enemy, int random_seed)
		{
			battleState.SetState (BattleState.State.New);

			JCombatType = jct;
			JCombat = null;
			JInvasion = null;
			JDefenseEnemy = null;
			JLadderEnemy = enemy;
			JLadderMyField = myField;
			LadderRandomSeed = random_seed;
			LadderHistory = null;
			JCorpsMyField = null;
			corpsCombat = null;
			secretWeaponSeason = null;
		}

		/// <summary>
		/// Builds a minimal combat record carrying the type's id, marked Continue, and takes the
		/// defender and seed from the history.
		/// </summary>
		public void ResetReplay (JsonCombatType jct, GetLadderHistory.LadderHistory history)
		{
			JsonCombat jc = new JsonCombat ();
			jc.id = jct.id;
			battleState.SetState (BattleState.State.Continue);
			JCombatType = jct;
			JCombat = jc;
			JInvasion = null;
			JDefenseEnemy = null;
			JLadderEnemy = history.defender;
			JLadderMyField = null;
			LadderRandomSeed = history.random_seed;
			LadderHistory = history;
			JCorpsMyField = null;
			corpsCombat = null;
			secretWeaponSeason = null;
		}

		public void ResetCorpsCombat (JsonCombatType jct, CorpsCombat _cc, int random_seed)
		{
			battleState.SetState (BattleState.State.New);
			JCombatType = jct;
			JCombat = null;
			JInvasion = null;
			JDefenseEnemy = null;
			JLadderEnemy = null;
			JLadderMyField = null;
			LadderRandomSeed = random_seed;
			LadderHistory = null;
			JCorpsMyField = null;
			corpsCombat = _cc;
			secretWeaponSeason = null;
		}

		/// <summary>
		/// Continuing creates a fresh combat record with status progress rather than reusing an
		/// earlier one.
		/// </summary>
		private void SetBattleState (bool continueCombat)
		{
			if (continueCombat) {
				battleState.SetState (BattleState.State.Continue);
				JCombat = new JsonCombat ();
				JCombat.id = JCombatType.id;
				JCombat.status = "progress";
			} else {
				battleState.SetState (BattleState.State.New);
			}
		}

		public void ResetAttackInvasion (JsonForce enemy, bool continueCombat)
		{
			JCombat = null;
			// 行军奖励：积分...
			JCombatType = CreateJsonCombatType(enemy);
			JInvasion = null;
			JDefenseEnemy = enemy;
			JLadderEnemy = null;
			JLadderMyField = null;
			LadderHistory = null;
			JCorpsMyField = null;
			corpsCombat = null;
			secretWeaponSeason = null;
			SetBattleState (continueCombat);
		}

		public void SetDefenseField ()
		{
			JDF = Mode.GetDefenseField ();
		}


		public void SetCorpsField ()
		{
			JCorpsMyField = Mode.GetCorpsField ();
		}

		/// <summary>
		/// Sums each unit's leadership from Mode.meta.unitTypes, where every unit_type must exist;
		/// an empty array gives 0.
		/// </summary>
		public static int GetTotalLeadership (JsonCombatUnit[] units)
		{
			int totalLeadership = 0;

			foreach (var unit in units) {
				var type = Mode.meta.unitTypes [unit.unit_type];
				totalLeadership += type.leadership;
			}
			return totalLeadership;
		}

		/// <summary>
		/// 10 turns plus 5 per leadership point: 12 total leadership gives 70 turns.
		/// </summary>
		public static int GetTurnLimit (int totalLeadership)
		{
			return 10 + totalLeadership * 5;
		}

		// ~~~ (攻防通用) ~~~防守方策略~~~ （专门用于设置服务器的敌人军队，因此不能使用在自己身上）
		private JsonCombatType CreateJsonCombatType (JsonForce e)
		{
			// Obstacles go down before units on this one instance, because unit start positions
			// read obstacle cells from its grid.
			CombatDeploy deploy = new CombatDeploy();
			
			int lvl = e.level;
			int maxLeadership = Util_ServerValue.PVP.GetDefenseLeadeship(lvl);			// 对方领导力限制

			JsonCombatObstacleInstance[] obstacles = deploy.PlaceObstacles(e);
			JsonCombatUnit[] units = deploy.PickDefenseUnits(e, maxLeadership);		// 攻击需要配置防守

			int turn_limit = GetTurnLimit(GetTotalLeadership(units));
 
			var cty = new JsonCombatType();
			cty.id = "@" + e.id;
			cty.terrain = "city";
			cty.name = string.Format(LangConf.GetText("text_invasion_attack_combat_title"), e.nickname); // "{0}'s Defense Forces";
			cty.category = "defense";
			cty.mode = "assault";
			// The turn limit is stored as the mode argument text and as max_turn, and fills the
			// objective text.
			cty.mode_arg = turn_limit.ToString ();
			cty.max_turn = turn_limit;
			cty.objective = string.Format(LangConf.GetText("text_invasion_attack_combat_objective"), turn_limit);
			cty.difficulty = "normal";
			cty.max_unit = maxLeadership;

			// Each deployed unit becomes an enemy entry with its type, level, cell and nickname
			// and the low AI type; no NPC units are added.
			cty.enemy_units = new JsonCombatUnitType[units.Length];
			cty.reward = new JsonRewardType();
			int eui = 0;
			foreach (var unit in units)
			{
				var e_unit = new JsonCombatUnitType();
				e_unit.unit_type = unit.unit_type;
				e_unit.level = unit.level;
				e_unit.x = unit.x;
				e_unit.y = unit.y;
				e_unit.ai_type = "low";
				e_unit.nickname = unit.nickname;
				cty.enemy_units[eui++] = e_unit;
			}

			cty.npc_units = new JsonCombatUnitType[0];
			cty.obstacles = obstacles;

			// Keeps the deployed combat units, with full hp and instance ids, alongside the
			// generated type.
			JDefenseEnemyUnits = units;
			return cty;
		}
	}
}
