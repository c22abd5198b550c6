using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The social jobs (neighbours, corps, attendance, achievements) as the game sends them, and what the client keeps of their replies.
	[Collection("Game")]
	public class SocialTests
	{
		readonly GameFixture game;

		public SocialTests(GameFixture game)
		{
			this.game = game;
		}

		Me LogIn()
		{
			game.LoadMetadata();
			string[] tokens = ExternalAPIModule.GetDeviceTokens();
			Login login = new Login("player-1", tokens[0], tokens[1], tokens[2], string.Empty, true);
			game.Send(login);
			Assert.Null(login.error);
			return game.Rpc.me;
		}

		T SendOK<T>(T req) where T : RPCRequest
		{
			game.Send(req);
			Assert.Null(req.error);
			return req;
		}

		// The neighbour list is merged by id, and the friend list is rebuilt from it after a refresh or an add; a removal drops the entry.
		[Fact]
		public void NeighbourListIsMergedAndRemovedFrom()
		{
			Me me = LogIn();
			ExternalAPIModule.OrganizeRegisteredFriends();
			me.neighbors.update("user-5", new JsonNeighbor { id = "user-5", nickname = "Left out" });
			me.neighbors["user-2001"].level = 1;

			SendOK(new GetNeighbors(new[] { "user-2001", "npc-1" }));

			Assert.Equal(4, me.neighbors["user-2001"].level);
			Assert.Equal(new[] { "npc-1", "user-2001", "user-5" }, me.neighbors.Keys.OrderBy(k => k));
			ExternalAPIModule.OrganizeRegisteredFriends();
			Assert.True(ExternalAPIModule.IsRegisteredFriend("user-5"));

			SendOK(new RemoveNeighbor("user-5"));
			Assert.False(me.neighbors.ContainsKey("user-5"));

			SendOK(new AddNeighbor("WS2001"));
			ExternalAPIModule.OrganizeRegisteredFriends();
			Assert.False(ExternalAPIModule.IsRegisteredFriend("user-5"));
		}

		// A visit builds the neighbour's camp apart from the player's, whose force and link to that neighbour are refreshed;
		// help is then allowed while the neighbour's energy covers it and the requests still pending.
		[Fact]
		public void VisitBuildsTheNeighboursCampAndHelpSpendsTheirEnergy()
		{
			Me me = LogIn();
			int[] mine = me.buildings.Keys.OrderBy(id => id).ToArray();
			me.neighbors["user-2001"].energy = 0;
			me.force = null;

			GetNeighbor visit = SendOK(new GetNeighbor("user-2001"));

			Me camp = game.Rpc.neighbor;
			Assert.NotSame(me, camp);
			Assert.Equal(visit.response.buildings.Select(b => b.id).OrderBy(id => id), camp.buildings.Keys.OrderBy(id => id));
			Assert.Equal(visit.response.force.id, camp.force.id);
			Assert.Equal(mine, me.buildings.Keys.OrderBy(id => id));
			Assert.Equal("force-1001", me.force.id);
			Assert.Equal(5, me.neighbors["user-2001"].energy);

			Mode.SetNeighborBasecamp();
			try
			{
				Mode.SetJsonNeighbor(visit.response.my_neighbor);
				Assert.Same(camp, Mode.me);
				Assert.Same(me, Mode.abs_me);
				Assert.True(Mode.IsEnableSupport(5));
				Mode.StartNeighborRequest();
				Assert.False(Mode.IsEnableSupport(5));
				Assert.True(Mode.IsEnableSupport(4));

				me.force = null;
				SendSupport help = SendOK(new SendSupport("user-2001", "quick-supply", string.Empty));
				Assert.Equal("force-1001", me.force.id);
				Assert.Same(help.response.neighbor, me.neighbors["user-2001"]);
				Mode.EndNeighborRequest();
			}
			finally
			{
				Mode.SetMyBasecamp();
				Mode.SetJsonNeighbor(null);
			}
			Assert.False(Mode.IsEnableSupport(1));
		}

		// A cancelled request (one the player sent) is dropped by the request itself; an accepted one is left to the screen that sent it.
		[Fact]
		public void CancelledRequestIsDroppedAndAcceptedOneKept()
		{
			Me me = LogIn();
			me.apprequests.update(7, new JsonAppRequest { id = 7, user_id = "user-2001", category = "free-gift" });
			me.apprequests.update(8, new JsonAppRequest { id = 8, user_id = "user-2001", category = "add-neighbor" });

			SendOK(new AcceptRequest(7, false));
			SendOK(new AcceptRequest(8, true));

			Assert.Equal(new[] { 7 }, me.apprequests.Keys);
		}

		// A corps as the player founds, renames, edits, chats in, expels from and leaves it: the force carries the corps while the
		// player is in one.
		[Fact]
		public void CorpsIsFoundedChattedInAndLeft()
		{
			Me me = LogIn();

			SendOK(new CreateCorps("Dog Company"));
			Assert.Equal("corps-1", me.force.corps);
			Assert.Equal("corps-1", CorpsHelper.GetMyCorpsId());

			GetCorps corps = SendOK(new GetCorps("corps-1"));
			Assert.Equal("Commander", CorpsHelper.GetCommanderNickname(corps.response.corps));

			foreach (RPCRequest req in new RPCRequest[] { new RenameCorps("Able Company"), new UpdateCorpsField(new[] { "101", "1", "2" }, new string[0]), new GetCorpsHistory("corps-1") })
			{
				SendOK(req);
				Assert.Equal("corps-1", CorpsHelper.GetMyCorpsId());
			}

			CorpsHelper.ClearChatCache();
			GetCorpsChat chat = SendOK(new GetCorpsChat());
			CorpsHelper.ReceivedChat(chat.response.chats);
			SendCorpsChat said = SendOK(new SendCorpsChat("Move out."));
			CorpsHelper.ReceivedChat(said.response.chats);
			Assert.Equal("Move out.", CorpsHelper.GetCachedChat().Last().msg);

			SendOK(new ExpelCorps("user-2001"));
			Assert.Equal("corps-1", me.force.corps);

			SendOK(new LeaveCorps());
			Assert.Equal(string.Empty, CorpsHelper.GetMyCorpsId());
		}

		// Attending takes the force of the reply, where the server has counted the day.
		[Fact]
		public void AttendTakesTheForceOfTheReply()
		{
			Me me = LogIn();
			me.force = null;

			Attend attend = SendOK(new Attend());

			Assert.Equal(2, me.force.serial_attendance);
			Assert.Equal(5, attend.response.reward.cash);
		}

		// The attendance dialog offers the day after the last one counted while the cooltime is under a day, day 1 again after
		// the table's last day or with no cooltime, and no day once today is counted.
		[Fact]
		public void AttendanceDialogOffersTheNextDay()
		{
			Me me = LogIn();
			int last = Mode.meta.attendRewardTypes.Keys.Max();
			Assert.Equal(3, OfferedDay(me, 2, 43200));
			Assert.Equal(1, OfferedDay(me, last, 43200));
			Assert.Equal(1, OfferedDay(me, 2, 0));
			Assert.Equal(0, OfferedDay(me, 2, 86400));
		}

		// The day that the dialog marks as today, 0 for none; the attend button is on only with one.
		int OfferedDay(Me me, int serial, int cooltime)
		{
			me.force.serial_attendance = serial;
			me.force.attendance_cooltime = cooltime;
			GameObject prefab = new GameObject("day");
			attendance_check_item day = prefab.AddComponent<attendance_check_item>();
			day.Label_Day = day.Label_Reward = prefab.AddComponent<UILabel>();
			day.Sprite_Reward = prefab.AddComponent<UISprite>();
			day.Checked = new GameObject("checked");
			day.Today = new GameObject("today");
			day.Checked.transform.parent = day.Today.transform.parent = prefab.transform;

			modal_attendance_check_dialog dialog = new GameObject("attendance").AddComponent<modal_attendance_check_dialog>();
			dialog.grid = new GameObject("grid").AddComponent<UIGrid>();
			dialog.gridPrefab = prefab;
			dialog.gameObject.AddComponent<BoxCollider>();
			dialog.attendBtn = dialog.gameObject.AddComponent<UIButtonEx>();
			dialog.labelAlreadyCheckedToday = new GameObject("checked today").AddComponent<UILabel>();
			game.RunUntil(() => dialog.grid.transform.childCount > 0, 2);

			int today = Array.FindIndex(dialog.grid.GetComponentsInChildren<attendance_check_item>(), i => i.Today.activeSelf) + 1;
			Assert.Equal(today > 0, dialog.attendBtn.isEnabled);
			UnityEngine.Object.Destroy(dialog.gameObject);
			UnityEngine.Object.Destroy(prefab);
			return today;
		}

		// A checked achievement is stored as the server sends it; a rewarded one leaves the list, and claiming it again,
		// or claiming one already rewarded, is refused before its reply is taken.
		[Fact]
		public void AchievementIsCheckedRewardedOnce()
		{
			Me me = LogIn();
			Assert.False(me.missions["collect-coin"].is_checked);

			SendOK(new CheckAchievement("collect-coin"));
			Assert.True(me.missions["collect-coin"].is_checked);

			me.force = null;
			SendOK(new RewardAchievement("build-goldmine"));
			Assert.Equal("force-1001", me.force.id);
			Assert.False(me.missions.ContainsKey("build-goldmine"));

			me.missions["collect-coin"].is_rewarded = true;
			foreach (string id in new[] { "build-goldmine", "collect-coin" })
			{
				me.force = null;
				RewardAchievement again = new RewardAchievement(id);
				game.Send(again);
				Assert.Equal("ValidateError", again.error.type);
				Assert.Null(me.force);
			}
		}

		// The minutes counted go out while a play-time mission is open, and the count starts again; the reply gives the
		// mission the minutes sent.
		[Fact]
		public void PlayTimeGoesToTheOpenPlayTimeMission()
		{
			Me me = LogIn();
			typeof(_Main).GetField("_game_play_check_count", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 7);
			JsonAchievement mission = me.missions["us-pt1-daily"];

			Util.SendPlayTimeCount();
			Assert.Equal(0, _Main.GetGamePlayCount());
			game.RunUntil(() => me.missions["us-pt1-daily"] != mission, 5);
			Assert.Equal(7, me.missions["us-pt1-daily"].conditions[0].current);
		}

		// The events that these replies carry reach the game's own handler, set as Util sets it: a completed mission is marked and
		// a new one kept, a level-up is queued for display, and a corps leave's join cooltime lands on the account.
		[Fact]
		public void ReplyEventsUpdateMeThroughTheGamesHandler()
		{
			Me me = LogIn();
			game.Rpc.onEvent = Helper.Net.event_handler;
			WarcloudApp.BC = new _BasecampObjects();
			Helper.Net.ClearStaticQueue();
			try
			{
				SendOK(new CheckAchievement("collect-coin"));
				Assert.True(me.missions["collect-coin"].is_completed);

				SendOK(new RewardAchievement("build-goldmine"));
				Assert.False(me.missions["train-rifleman"].is_completed);
				Assert.Equal(new[] { 6 }, Helper.Net.LevelUpQueue_.Select(e => e.level));

				SendOK(new LeaveCorps());
				Assert.Equal(86400, me.account.kakao.corps_join_cooltime);
			}
			finally
			{
				game.Rpc.onEvent = null;
				WarcloudApp.BC = null;
			}
		}
	}
}
