using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The battle jobs as the game joins them once the battlefield is up: the start request, the simulator playing each turn (in its
	// fast-result mode, which keeps the battlefield scene out), the completion; and the rules the simulator applies.
	[Collection("Game")]
	public class BattleTests
	{
		readonly GameFixture game;

		public BattleTests(GameFixture game)
		{
			this.game = game;
		}

		[Fact]
		public void OperationStartsFightsToItsEndAndCompletes()
		{
			Me me = Login();
			JsonCombatType type = Mode.meta.combatTypes["us-1-2"];
			UT.CombatIssue issue = new UT.CombatIssue();
			issue.Reset(type);
			List<string> units = new List<string> { "101", "1", "2", "102", "1", "4" };
			StartCombat start = new StartCombat(type.id, units.ToArray(), type.difficulty);
			game.Send(start);

			Assert.Null(start.error);
			Assert.Same(start.response.force, me.force);
			CombatSimulator.Instance.enable_file_save = true;
			JsonCombatStatus combat = Join(issue, units, start);
			Assert.Equal("combat-token-1", combat.token);
			Assert.Equal(new[] { 101, 102 }, combat.forces[0].units.Select(u => u.original));
			Assert.Equal(me.units[102].hp, combat.forces[0].units[1].hp);
			Assert.Equal(new[] { "ger-rifleman", "ger-tank" }, combat.forces[1].units.Select(u => u.unit_type));

			Fight(combat);
			bool enemyDown = combat.forces[1].units.All(u => u.hp == 0);
			bool playerDown = combat.forces[0].units.All(u => u.hp == 0);
			Assert.Equal(enemyDown ? "win" : "lose", combat.status);
			Assert.True(enemyDown || playerDown || combat.turn >= type.max_turn);
			Assert.Equal(combat.turn, combat.stat.auto);
			Assert.True(File.Exists(CombatSimulator.GetSaveFile(type.id)));

			// The result dialog scores the battle, then sends it.
			GameConfig.GetCombatScore(combat, null);
			UT.CombatNetworkHelper.SendCompleteCombat(combat, null, combat.is_neighbor, false, string.Empty);
			game.RunUntil(() => !UT.CombatNetworkHelper.isWaitingsCompleteCombat);

			Assert.Equal(UT.CombatNetworkHelper.RequestCompleteCombatStatus.RecvOK, UT.CombatNetworkHelper.sRequestCompleteCombatStatus);
			Assert.NotSame(start.response.force, me.force);
			Assert.Equal(1, me.combats[type.id].win_count);
			Assert.False(File.Exists(CombatSimulator.GetSaveFile(type.id)));
		}

		// The ladder battle is run whole from the server's seed before it starts (NewCombat's ladder branch), and a replay plays it again the same.
		[Fact]
		public void LadderBattleIsDecidedFromItsSeedAndReplaysTheSame()
		{
			Me me = Login();
			FindLadderEnemy find = new FindLadderEnemy();
			game.Send(find);
			Assert.Null(find.error);
			JsonLadderForce enemy = find.response.enemy_force;

			bool ladderMode = ContentsConfig.ladderCombatMode;
			ContentsConfig.ladderCombatMode = true;
			try
			{
				JsonCombatType type = LadderHelper.CreateCombat(me.force.nickname, enemy, CombatSimulator.CURRENT_VERSION, -1);
				// The enemy's sandbag at 5,3 is already on its own half and keeps its column.
				Assert.Equal(new[] { "sandbag@5,3" }, type.obstacles.Select(o => o.obstacle_type + "@" + o.x + "," + o.y));
				UT.CombatIssue issue = new UT.CombatIssue();
				issue.ResetLadder(type, find.response.field, enemy, find.response.random_seed);
				List<string> units = new List<string> { "101", "1", "2", "102", "1", "4" };
				CombatSimulator.Instance.enable_file_save = false;
				JsonCombatStatus start = CombatSimulator.Instance.LocalStart(type, units, null, null, type.difficulty, issue, 0, enemy.aides);
				Assert.Equal(4242, start.random_seed);
				Assert.Equal(enemy.units.Select(u => u.unit_type), start.forces[1].units.Select(u => u.unit_type));

				JsonCombatStatus result = ReplayHelper.CloneCombatStatus(start);
				Mode.FixCombat(issue, Mode.STATE.COMBAT_NEW, result);
				Mode.CurrentCombat.Update(result);
				ReplayHelper.GetCombatResult(result, null, CombatSimulator.CURRENT_VERSION, 1);
				Assert.NotEqual("progress", result.status);

				JsonCombatStatus replay = ReplayHelper.GetCombatResult(ReplayHelper.CloneCombatStatus(start), null, CombatSimulator.CURRENT_VERSION, 1);
				Assert.Equal(Summary(result), Summary(replay));
				JsonCombatStatus otherSeed = ReplayHelper.CloneCombatStatus(start);
				otherSeed.random_seed++;
				Assert.NotEqual(Summary(result), Summary(ReplayHelper.GetCombatResult(otherSeed, null, CombatSimulator.CURRENT_VERSION, 1)));

				result.token = type.id.Substring(1);
				StartCombat send = new StartCombat(units.ToArray(), new string[0], result.Snapshot);
				game.Send(send);
				Assert.Null(send.error);
				Assert.Same(send.response.rating, me.rating);

				// An enemy that placed no obstacles (the reply without the key leaves them null) is fought on its units alone.
				enemy.obstacles = null;
				JsonCombatType bare = LadderHelper.CreateCombat(me.force.nickname, enemy, CombatSimulator.CURRENT_VERSION, -1);
				Assert.Empty(bare.obstacles);
				Assert.Equal(enemy.units.Select(u => u.unit_type), bare.enemy_units.Select(u => u.unit_type));
			}
			finally
			{
				ContentsConfig.ladderCombatMode = ladderMode;
			}
		}

		// A found enemy's base is loaded, its own units defend it (CombatDeploy), and the attack is fought to its end; the result dialog
		// shows the win's rewards and the social ranking.
		[Fact]
		public void PvPAttackFightsTheFoundEnemysUnits()
		{
			Me me = Login();
			FindEnemy find = new FindEnemy(0);
			game.Send(find);
			JsonForce enemy = find.response.enemy_force;
			Assert.Same(find.response.force, me.force);
			LoadEnemy load = new LoadEnemy(enemy.id, "find");
			game.Send(load);
			Assert.Null(load.error);
			// Its tank is down (hp 0), so only its rifleman defends.
			game.Rpc.neighbor.units[302].hp = 0;

			// The load's success handler, the enemy base's load and PVPHelper.StartInvasion.
			UT.CombatIssue issue = new UT.CombatIssue();
			Mode.SetInvasionBasecamp(false);
			try
			{
				foreach (JsonUnit unit in Mode.me.units.Values)
					Mode.Player.Units.Refresh(unit);
				issue.ResetAttackInvasion(Mode.me.force, false);
			}
			finally
			{
				Mode.SetMyBasecamp();
			}
			JsonCombatType type = issue.JCombatType;
			Assert.Equal("@" + enemy.id, type.id);
			Assert.NotEmpty(issue.JDefenseEnemyUnits);
			Assert.All(issue.JDefenseEnemyUnits, u => Assert.Contains(u.original, game.Rpc.neighbor.units.Keys));

			List<string> units = new List<string> { "103", "1", "2", "101", "1", "4" };
			StartCombat start = new StartCombat(type.id, false, units.ToArray(), UT.CombatNetworkHelper.GetUnitEnemyDeployString(issue.JDefenseEnemyUnits), UT.CombatNetworkHelper.GetObstacleDeployString(type.obstacles, null, null));
			game.Send(start);
			Assert.Null(start.error);
			CombatSimulator.Instance.enable_file_save = false;
			JsonCombatStatus combat = Join(issue, units, start);
			Assert.Equal(issue.JDefenseEnemyUnits.Select(u => game.Rpc.neighbor.units[u.original].hp_max), combat.forces[1].units.Select(u => u.hp_max));
			Assert.All(combat.forces[1].units, u => Assert.Equal(u.hp_max, u.hp));

			Fight(combat);
			Assert.Equal(combat.forces[1].units.All(u => u.hp == 0) ? "win" : "lose", combat.status);
			Assert.Equal("win", combat.status);

			// The dialog (inactive, so that its Start stays out) adds the raid's and the fame bonus to a copy: shown again, the rewards
			// are the same and the type's reward is untouched. A reward with no items still lets the ranking show.
			Mode.abs_me.invasions.update(type.id, new JsonInvasion { id = type.id, coin_taken = 50 });
			GameObject go = new GameObject("combat_result");
			go.SetActive(false);
			_B_CombatResult_dialog_Anchor dialog = go.AddComponent<_B_CombatResult_dialog_Anchor>();
			dialog.VictoryPanel = dialog.DefeatPanel = new GameObject("panel").AddComponent<UIPanel>();
			dialog.TotalRevive_Button = go;
			dialog.BackgroundSprite = go.AddComponent<UISlicedSprite>();
			dialog.VictoryIcon = dialog.Sprite_Rank = go.AddComponent<UISprite>();
			dialog.RewardLabel = go.AddComponent<UILabel>();
			dialog.Rewards = Enumerable.Range(0, 6).Select(i => new UI.SpriteLabel { mSprite = go.AddComponent<UISprite>(), mLabel = go.AddComponent<UILabel>(), mDeco = go.AddComponent<UISprite>() }).ToArray();
			dialog.ResetCombat(combat, null, false, string.Empty, null);
			string[] shown = dialog.Rewards.Select(r => r.mLabel.text).ToArray();
			dialog.UpdateRewards(combat);
			Assert.Equal(shown, dialog.Rewards.Select(r => r.mLabel.text));
			Assert.Equal(new[] { 0, 0 }, new[] { type.reward.coin, type.reward.fame });

			dialog.Label_RankDesc = go.AddComponent<UILabel>();
			dialog.rankingColumns = new combat_result_ranking_column[0];
			dialog.SetCombatResult(new JsonSocialRanking { rankings = new[] { new JsonSocialRankingItem { user_id = me.account.user_id, rank = 4 } } }, new JsonRewardType());
			Assert.Equal(string.Format(LangConf.GetText("text_combat_result_ranking_up"), -5), dialog.Label_RankDesc.text);
		}

		// The PvP defence as the editor saves it (units and obstacles as id, x, y in turn): the field of the reply holds them.
		[Fact]
		public void DefenseFieldTakesTheUnitsAndObstaclesSent()
		{
			Me me = Login();
			UpdateDefenseField update = new UpdateDefenseField(1, new[] { "102", "2", "1", "103", "4", "3" }, new[] { "sandbag", "1", "1" }, new string[0], "Hold.");
			game.Send(update);
			Assert.Null(update.error);

			JsonDefenseField field = me.defense_fields[1];
			Assert.Equal(new[] { "102@2,1", "103@4,3" }, field.units.Select(u => u.id + "@" + u.x + "," + u.y));
			Assert.Equal(new[] { "sandbag@1,1" }, field.obstacles.Select(o => o.id + "@" + o.x + "," + o.y));
		}

		// Turns go by combat speed, the player's side first at equal speed; a sure hit takes attack * 100 / (100 + armour),
		// halved by the rifle's damage pattern.
		[Fact]
		public void TheFasterUnitActsFirstAndArmourCutsItsBlow()
		{
			Login();
			JsonCombatStatus combat = Field("kill-them-all", 0, Unit("p0", 10, 100, 40, 20), Unit("e0", 20, 100, 60, 60));
			Assert.Equal("e0", combat.battle_order[0]);

			Act();
			Assert.Equal(75, combat.forces[0].units[0].hp);
			Assert.Equal("p0", combat.battle_order[0]);
			Act();
			Assert.Equal(88, combat.forces[1].units[0].hp);
			Assert.Equal("e0", combat.battle_order[0]);
			Assert.Equal(3, combat.turn);

			Assert.Equal("p0", Field("kill-them-all", 0, Unit("p0", 10, 100, 40, 20), Unit("e0", 10, 100, 60, 60)).battle_order[0]);
		}

		[Fact]
		public void TheBattleEndsWhenASideFallsOrTheTurnsRunOut()
		{
			Login();
			Assert.Equal("win", Outcome(Field("kill-them-all", 0, Unit("p0", 20, 100, 100, 0), Unit("e0", 10, 10, 10, 0))));
			Assert.Equal("lose", Outcome(Field("kill-them-all", 0, Unit("p0", 10, 10, 10, 0), Unit("e0", 20, 100, 100, 0))));
			Assert.Equal("lose", Outcome(Field("kill-them-all", 3, Unit("p0", 10, 1000, 10, 0), Unit("e0", 10, 1000, 10, 0))));
			Assert.Equal("win", Outcome(Field("defense", 3, Unit("p0", 10, 1000, 10, 0), Unit("e0", 10, 1000, 10, 0))));
		}

		// The player's tactics: a bombing strikes what stands in its area, a heal restores the wounded in its area.
		[Fact]
		public void ABombingStrikesTheUnitsInItsAreaAndIsRecorded()
		{
			Login();
			JsonCombatStatus combat = Battle();
			int[] before = combat.forces.SelectMany(f => f.units).Select(u => u.hp).ToArray();

			Tactic("us-bomb", 7, 3);
			Assert.Equal(before.Take(2), combat.forces[0].units.Select(u => u.hp));
			Assert.All(combat.forces[1].units.Zip(before.Skip(2), (u, hp) => hp - u.hp), damage => Assert.True(damage > 1));
			Assert.Contains(combat.tactics, t => t.id == "us-bomb");
		}

		[Fact]
		public void AHealRaisesTheWoundedInItsArea()
		{
			Me me = Login();
			me.units[103].hp = 50;
			me.units[101].hp = 60;
			JsonCombatStatus combat = Battle();
			Assert.Equal(new[] { 50, 60 }, combat.forces[0].units.Select(u => u.hp));

			Tactic("us-heal", 1, 2);
			Assert.All(combat.forces[0].units, u => Assert.Equal(u.hp_max, u.hp));
		}

		// An enemy's extra ability "hp(+N)" (the events of its entry in the combat type) raises its hp and hp_max by N.
		[Fact]
		public void AnEnemysExtraHpIsAddedToItsHp()
		{
			Login();
			JsonCombatType type = new JsonCombatType();
			type.id = "rules";
			type.category = "local";
			type.mode = "kill-them-all";
			type.mode_arg = string.Empty;
			type.difficulty = "normal";
			type.enemy_units = new[] { JsonCombatUnitType.Parse("ger-rifleman 1 6 2 low 'Sniper' 0 hp(+10)"), JsonCombatUnitType.Parse("ger-rifleman 1 7 4") };
			UT.CombatIssue issue = new UT.CombatIssue();
			issue.Reset(type);
			CombatSimulator.Instance.enable_file_save = false;
			JsonCombatStatus combat = CombatSimulator.Instance.LocalStart(type, new List<string> { "101", "1", "2" }, null, null, type.difficulty, issue, 0, null);

			JsonCombatUnit sniper = combat.forces[1].units[0], plain = combat.forces[1].units[1];
			Assert.Equal(plain.hp_max + 10, sniper.hp_max);
			Assert.Equal(plain.hp + 10, sniper.hp);
		}

		// A unit whose weapon only lays a buff (a two-turn evade cut, its type read as the game reads its table): the fury it holds
		// stays, as only a fury attack spends it, and the enemy's evade comes back when the buff runs out.
		[Fact]
		public void AnEvadeCutKeepsTheFuryAndEndsWithItsBuff()
		{
			Login();
			Mode.meta.unitTypes.FromString("id,name,category,nationality,size,hp,accuracy,evade,speed,range,fury,damage_type,damage_pattern,hit_pattern,target_weight,buff_category,buff_effect,buff_duration\n"
				+ "us-spotter,Spotter,infantry,us,1x1,100,80,10,10,3,100,none,1,1,close,evade,-10,2\n",
				JsonUnitType.Parse, JsonUnitType.GetID, false);
			try
			{
				JsonCombatUnit spotter = Unit("p0", 20, 100, 0, 0);
				spotter.unit_type = "us-spotter";
				spotter.fury = 20;
				spotter.fury_max = 100;
				JsonCombatUnit enemy = Unit("e0", 10, 100, 10, 0);
				enemy.evade = enemy.evade_max = 10;
				JsonCombatStatus combat = Field("kill-them-all", 0, spotter, enemy);

				Act();
				Assert.Equal(0, combat.forces[1].units[0].evade);
				Assert.Equal(20, combat.forces[0].units[0].fury);
				Assert.Equal("e0", combat.battle_order[0]);
				Act();
				Assert.Null(combat.forces[1].units[0].buffs);
				Assert.Equal(10, combat.forces[1].units[0].evade);
			}
			finally
			{
				Mode.meta.unitTypes.Remove("us-spotter");
			}
		}

		// A unit that weighs targets by area finishes off a wounded enemy that its blow would kill (the blow sized by its damage
		// pattern, the hit chance by its hit pattern) before an unhurt one it is likelier to hit.
		[Fact]
		public void TheAIFinishesTheWoundedEnemyItsBlowWouldKill()
		{
			Login();
			Mode.meta.unitTypes.FromString("id,name,category,nationality,size,hp,accuracy,evade,speed,range,fury,damage_type,damage_pattern,hit_pattern,target_weight\n"
				+ "us-gunner,Gunner,infantry,us,1x1,100,80,10,20,5,100,rifle,2,3,area\n",
				JsonUnitType.Parse, JsonUnitType.GetID, false);
			try
			{
				JsonCombatUnit gunner = Unit("p0", 20, 100, 100, 0);
				gunner.unit_type = "us-gunner";
				gunner.x = 4;
				JsonCombatUnit unhurt = Unit("e0", 10, 100, 10, 0);
				unhurt.x = 5;
				JsonCombatUnit wounded = Unit("e1", 10, 100, 10, 0);
				wounded.x = 9;
				wounded.y = 0;
				wounded.hp = 90;
				JsonCombatStatus combat = Field("kill-them-all", 0, gunner, unhurt, wounded);

				Act();
				Assert.Equal(new[] { 100, 0 }, combat.forces[1].units.Select(u => u.hp));
			}
			finally
			{
				Mode.meta.unitTypes.Remove("us-gunner");
			}
		}

		// What stands between a target and the middle column: for a 2x2 bunker left of it, the columns from the middle down to
		// the bunker's front, not its back.
		[Fact]
		public void TheWayToAWideTargetEndsAtItsFront()
		{
			Login();
			SimObstacle bunker = new SimObstacle(new JsonCombatObstacle { obstacle_type = "bunker", x = 1, y = 2 });
			List<JsonPosition> way = bunker.GetBlockObstaclePositions(bunker.positions, 5);
			Assert.Equal(new[] { "4,2", "3,2", "2,2", "4,3", "3,3", "2,3" }, way.Select(p => p.x + "," + p.y));
		}

		Me Login()
		{
			game.LoadMetadata();
			string[] tokens = ExternalAPIModule.GetDeviceTokens();
			Login login = new Login("player-1", tokens[0], tokens[1], tokens[2], string.Empty, true);
			game.Send(login);
			Assert.Null(login.error);
			return game.Rpc.me;
		}

		// What the start's success handler in UT.CombatNetworkHelper.NewCombat does with the server's combat.
		static JsonCombatStatus Join(UT.CombatIssue issue, List<string> units, StartCombat start)
		{
			JsonCombatStatus combat = CombatSimulator.Instance.LocalStart(issue.JCombatType, units, null, null, issue.JCombatType.difficulty, issue, 0, start.response.combat.aides, start.response.combat);
			Mode.FixCombat(issue, Mode.STATE.COMBAT_NEW, combat);
			Mode.CurrentCombat.Update(combat);
			return combat;
		}

		// The player's units 103 at 2,1 and 101 at 0,3 against the operation's rifleman at 6,2 and tank at 7,3, its rolls from a fixed seed (on which a bombing at 7,3 hits both).
		static JsonCombatStatus Battle()
		{
			JsonCombatType type = Mode.meta.combatTypes["us-2-1"];
			UT.CombatIssue issue = new UT.CombatIssue();
			issue.Reset(type);
			CombatSimulator.Instance.enable_file_save = false;
			JsonCombatStatus combat = CombatSimulator.Instance.LocalStart(type, new List<string> { "103", "2", "1", "101", "0", "3" }, null, null, type.difficulty, issue, 0, null);
			combat.random_seed = 1;
			Mode.FixCombat(issue, Mode.STATE.COMBAT_NEW, combat);
			Mode.CurrentCombat.Update(combat);
			return combat;
		}

		// The player's tactic at the cell, run for the player's force as TacticExecuter sends it, until its turn is done.
		void Tactic(string id, int x, int y)
		{
			CombatSimulator sim = CombatSimulator.Instance;
			CombatSimulator.enable_fast_result_only = true;
			game.Run(sim.TacticWait(id, new JsonPosition(x, y), string.Empty));
			Assert.False(sim.errorOccurred);
		}

		// One turn on auto, as the battlefield asks for it.
		void Act()
		{
			CombatSimulator sim = CombatSimulator.Instance;
			CombatSimulator.enable_fast_result_only = true;
			int actions = sim.logs.Count;
			sim.Auto();
			game.RunUntil(() => sim.logs.Count > actions || sim.errorOccurred);
			Assert.False(sim.errorOccurred);
		}

		void Fight(JsonCombatStatus combat)
		{
			for (int i = 0; i < 200 && combat.status == "progress"; i++)
				Act();
			Assert.NotEqual("progress", combat.status);
		}

		string Outcome(JsonCombatStatus combat)
		{
			Fight(combat);
			return combat.status;
		}

		static string Summary(JsonCombatStatus combat)
		{
			return combat.status + " " + combat.turn + " " + string.Join(",", combat.forces.SelectMany(f => f.units).Select(u => u.key + ":" + u.hp + ":" + u.exp)) + " " + string.Join(",", combat.battle_order);
		}

		// A rifleman that always hits, never lands a critical and never counters or rages, so that each blow is the armour rule's alone.
		static JsonCombatUnit Unit(string key, int speed, int hp, int attack, int armor)
		{
			JsonCombatUnit u = new JsonCombatUnit();
			u.key = key;
			u.nickname = key;
			u.unit_type = key.StartsWith("p") ? "us-rifleman" : "ger-rifleman";
			u.stance = "normal";
			u.x = key.StartsWith("p") ? 1 : 6;
			u.y = 2;
			u.level = 1;
			u.exp_max = 1000;
			u.hp = u.hp_max = hp;
			u.attack = u.attack_max = attack;
			u.armor = u.armor_max = armor;
			u.speed = u.speed_max = speed;
			u.accuracy = u.accuracy_max = 200;
			return u;
		}

		// A battle of the player's unit against the enemy's on an empty field, started in the simulator as a loaded one is.
		static JsonCombatStatus Field(string mode, int maxTurn, JsonCombatUnit mine, params JsonCombatUnit[] enemy)
		{
			JsonCombatType type = new JsonCombatType();
			type.id = "rules";
			type.category = "local";
			type.mode = mode;
			type.mode_arg = string.Empty;
			type.max_turn = maxTurn;
			type.difficulty = "normal";

			JsonCombatStatus combat = new JsonCombatStatus();
			combat.id = type.id;
			combat.status = "progress";
			combat.turn = 1;
			combat.version = CombatSimulator.CURRENT_VERSION;
			combat.reward = new CombatReward();
			JsonCombatForce player = new JsonCombatForce();
			player.category = "player";
			player.units = new[] { mine };
			JsonCombatForce enemies = new JsonCombatForce();
			enemies.category = "enemy";
			enemies.units = enemy;
			combat.forces = new[] { player, enemies };
			combat.ResetBattleOrder();

			CombatSimulator.Instance.enable_file_save = false;
			CombatSimulator.Instance.OnStart(combat);
			UT.CombatIssue issue = new UT.CombatIssue();
			issue.Reset(type);
			Mode.FixCombat(issue, Mode.STATE.COMBAT_NEW, combat);
			return combat;
		}
	}
}
