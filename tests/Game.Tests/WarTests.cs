using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The secret weapon war and the total war as their start dialogs begin them: the season or the group's first wave,
	// the start request, and what the simulator and the client's own rules make of them.
	[Collection("Game")]
	public class WarTests
	{
		readonly GameFixture game;

		public WarTests(GameFixture game)
		{
			this.game = game;
		}

		// The tier's season is fetched as RequestSeason does, then StartSecretWeapon's issue and NewCombat's secret weapon
		// start; the boss enters with the season's health less the damage done so far, and the fight is scored on damage.
		[Fact]
		public void SecretWeaponWarFightsTheSeasonsBoss()
		{
			Me me = BasecampTests.Login(game);
			JsonCombatGroupType group = Mode.meta.combatGroupTypes["us-secret"];
			Assert.True(TypeUtil.isSecretWeaponCombatGroup(group.category));
			GetSecretWeaponSeason get = new GetSecretWeaponSeason(group.leaderboard);
			game.Send(get);
			Assert.Null(get.error);
			JsonSWSeason season = get.response.sw_season;
			Assert.Equal(group.leaderboard, season.id);
			Assert.False(season.is_season_closed);
			me.secretWeaponSeasons.update(get.category, season);

			JsonCombatType type = DefenseHelper.getTotalWarCombatType(group.id, 1);
			Assert.True(type.isSecretWeapon);
			type.obstacles = null;
			UT.CombatIssue issue = new UT.CombatIssue();
			issue.Reset(type);
			issue.secretWeaponSeason = me.secretWeaponSeasons[group.leaderboard];
			List<string> units = new List<string> { "101", "1", "2", "102", "1", "4" };
			StartCombat start = new StartCombat(type.id, units.ToArray(), type.difficulty, new string[0]);
			game.Send(start);
			Assert.Null(start.error);
			Assert.True(start.response.combat.isSecretWeapon);
			Assert.Same(start.response.force, me.force);

			CombatSimulator.Instance.enable_file_save = false;
			JsonCombatStatus combat = CombatSimulator.Instance.LocalStart(type, units, null, null, type.difficulty, issue, 0, start.response.combat.aides, start.response.combat);
			Mode.FixCombat(issue, Mode.STATE.COMBAT_NEW, combat);
			Mode.CurrentCombat.Update(combat);
			JsonCombatUnit boss = combat.forces[1].units.Single();
			Assert.Equal(season.hp, boss.hp_max);
			Assert.Equal(season.hp - season.damage, boss.hp);
			Assert.Equal(season.unit_hp, combat.secretweapon_hp);
			Assert.Equal(season.id, combat.secretweapon_season);
			// The server's obstacles are the player's own on this field.
			Assert.Equal(start.response.combat.obstacles.Length, type.obstacles.Length);

			Fight(combat);
			Assert.True(boss.hp < season.hp - season.damage);
			CombatScore score = GameConfig.GetCombatScore(combat, null);
			Assert.Equal(combat.Stat.damage, score.scores[7]);
			Assert.Equal(0, score.scores[8]);
		}

		// A fetched season is used without a new request until the server's cache time has passed.
		[Fact]
		public void SecretWeaponSeasonIsKeptForTheServersCacheTime()
		{
			game.LoadMetadata();
			int seconds = Util_ServerValue.SecretWeapon.GetSeasonCacheTime();
			Assert.False(ReadAgo(seconds - 5).IsExpired());
			Assert.True(ReadAgo(seconds + 5).IsExpired());
		}

		// DefenseHelper.StartDefense refuses a total war the player cannot pay for, and otherwise makes the group's first
		// wave the current combat, with the group's whole supply and fuel left until the server keeps a record.
		[Fact]
		public void TotalWarStartsItsFirstWaveWithTheGroupsResources()
		{
			Me me = BasecampTests.Login(game);
			JsonCombatGroupType group = Mode.meta.combatGroupTypes["us-siege"];
			Assert.True(DefenseHelper.IsTotalWarCombatGroup(group));
			Assert.Null(DefenseHelper.getTotalWarInProgress());
			JsonCombatType wave = DefenseHelper.getTotalWarCombatType(group.id, 1);
			Assert.Equal("!us-siege-1", wave.id);
			Assert.Equal(2, DefenseHelper.getNumCombatTypesInCombatGroup(group.id));

			Warcloud.Instance.CurrentCombat = null;
			int fuel = me.force.fuel;
			me.force.fuel = group.totalwarfuel - 1;
			DefenseHelper.StartDefense(wave.id, false);
			Assert.Null(Warcloud.Instance.CurrentCombat);
			me.force.fuel = fuel;
			DefenseHelper.StartDefense(wave.id, false);
			Assert.Same(wave, Mode.CurrentCombat.Type);
			Assert.Equal(group.totalwarsupply, DefenseHelper.getRemainSupply());
			Assert.Equal(group.totalwarfuel, DefenseHelper.getRemainFuel());

			// NewCombat's total war start.
			List<string> units = new List<string> { "101", "1", "2" };
			StartCombat start = new StartCombat(wave.id, units.ToArray(), wave.difficulty);
			game.Send(start);
			Assert.Null(start.error);
			Assert.True(start.response.combat.isTotalWar);
			Assert.Same(start.response.force, me.force);

			// The wave's score: before any blow, the bonus is 30 for each point of leadership the enemy has over the player.
			UT.CombatIssue issue = new UT.CombatIssue();
			issue.Reset(wave);
			CombatSimulator.Instance.enable_file_save = false;
			JsonCombatStatus combat = CombatSimulator.Instance.LocalStart(wave, units, null, null, wave.difficulty, issue, 0, start.response.combat.aides, start.response.combat);
			Func<int, int> leadership = side => combat.forces[side].units.Sum(u => Mode.meta.unitTypes[u.unit_type].leadership);
			Assert.True(leadership(1) > leadership(0));
			Assert.Equal((leadership(1) - leadership(0)) * 30, GameConfig.GetCombatScore(combat, null).scores[3]);
		}

		static JsonSWSeason ReadAgo(int seconds)
		{
			JsonSWSeason season = new JsonSWSeason();
			typeof(JsonSWSeason).GetField("mReadTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(season, DateTime.Now.AddSeconds(-seconds));
			return season;
		}

		// Turns on auto, as BattleTests plays them.
		void Fight(JsonCombatStatus combat)
		{
			CombatSimulator sim = CombatSimulator.Instance;
			CombatSimulator.enable_fast_result_only = true;
			for (int i = 0; i < 200 && combat.status == "progress"; i++)
			{
				int actions = sim.logs.Count;
				sim.Auto();
				game.RunUntil(() => sim.logs.Count > actions || sim.errorOccurred);
				Assert.False(sim.errorOccurred);
			}
			Assert.NotEqual("progress", combat.status);
		}
	}
}
