using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Seasons and leaderboards as the game's helpers and screens fetch them, and how long the client keeps them.
	[Collection("Game")]
	public class RankingTests
	{
		readonly GameFixture game;

		public RankingTests(GameFixture game)
		{
			this.game = game;
		}

		// The season list is fetched on first ask and kept for 15 minutes; a stale one is dropped and fetched again.
		[Fact]
		public void LadderSeasonsAreKeptAQuarterOfAnHour()
		{
			BasecampTests.Login(game);
			game.RunUntil(() => LadderHelper.GetCachedSeasons() != null, 10);
			GetLadderSeasons.Response seasons = LadderHelper.GetCachedSeasons();
			Assert.Equal("season-2", LadderHelper.GetCurrentSeason().id);

			seasons.create_time = DateTime.Now.AddMinutes(-16);
			Assert.Null(LadderHelper.GetCachedSeasons());
			Assert.Null(LadderHelper.GetCurrentSeason());
			game.RunUntil(() => LadderHelper.GetCachedSeasons() != null, 10);
			Assert.NotSame(seasons, LadderHelper.GetCachedSeasons());
		}

		// The current corps season's leaderboard is answered from the cache once fetched, at once and null while another
		// fetch is under way, and fetched again after the season's entry is cleared.
		[Fact]
		public void CorpsLeaderboardIsCachedPerSeason()
		{
			BasecampTests.Login(game);
			CorpsHelper.ClearCache();
			game.RunUntil(() => CorpsHelper.GetCachedSeasonList() != null, 10);
			string season = CorpsHelper.GetCurrentSeason().id;
			Assert.Equal("season-2", season);

			GetCorpsLeaderboard.Response got = null;
			CorpsHelper.GetSeason(season, (id, r) => got = r);
			game.RunUntil(() => got != null, 10);
			Assert.Equal(new[] { "corps-1" }, got.corps_around.Select(c => c.id));

			GetCorpsLeaderboard.Response cached = null;
			CorpsHelper.GetSeason(season, (id, r) => cached = r);
			Assert.Same(got, cached);

			CorpsHelper.ClearCurrentSeasonLeaderboard();
			cached = null;
			CorpsHelper.GetSeason(season, (id, r) => cached = r);
			string busy = null;
			CorpsHelper.GetSeason(season, (id, r) => busy = id + (r == null ? " none" : " some"));
			Assert.Equal("season-2 none", busy);
			game.RunUntil(() => cached != null, 10);
			Assert.NotSame(got, cached);
		}

		// The fame tab keeps a season's ladder ranking in me.ladder_rankings and asks again only after the config's cache time.
		[Fact]
		public void FameTabKeepsTheSeasonsLadderRanking()
		{
			Me me = BasecampTests.Login(game);
			GameObject go = new GameObject("fame");
			go.SetActive(false);
			ladder_tab_fame tab = go.AddComponent<ladder_tab_fame>();
			((string[])typeof(ladder_tab_fame).GetField("categoryIndexToString", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab))[0] = "season-2";
			Assert.True(Call(tab, "isNeededToRequestData"));

			Call(tab, "RequestRankingData");
			game.RunUntil(() => me.ladder_rankings.ContainsKey("fameseason-2"), 10);
			GetLadderLeaderboard.Response ranking = me.ladder_rankings["fameseason-2"];
			Assert.Equal(new[] { "user-3001", "user-1001" }, ranking.rankings.Select(r => r.user_id));
			Assert.False(Call(tab, "isNeededToRequestData"));

			ranking.create_time = DateTime.Now.AddMinutes(-1 - Util_ServerValue.GetConfigInt("ladder_ranking_cache_time_in_minute", 5));
			Assert.True(Call(tab, "isNeededToRequestData"));
			UnityEngine.Object.Destroy(go);
		}

		static bool Call(ladder_tab_fame tab, string method)
		{
			object done = typeof(ladder_tab_fame).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, new object[] { 0 });
			return done is bool && (bool)done;
		}
	}
}
