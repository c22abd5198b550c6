using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// Building, moving and training in the base: each request as BuildingControl sends it, and what its reply leaves in client.me.
	[Collection("Game")]
	public class BasecampTests
	{
		readonly GameFixture game;

		public BasecampTests(GameFixture game)
		{
			this.game = game;
		}

		// A fresh player from the server stand-in: buildings 1 to 6 (5 a barrack training a rifleman, 6 under construction).
		internal static Me Login(GameFixture game)
		{
			game.LoadMetadata();
			string[] tokens = ExternalAPIModule.GetDeviceTokens();
			Login login = new Login("player-1", tokens[0], tokens[1], tokens[2], string.Empty, true);
			game.Send(login);
			Assert.Null(login.error);
			return game.Rpc.me;
		}

		void SendOK(RPCRequest req)
		{
			game.Send(req);
			Assert.Null(req.error);
		}

		// Finish the building under way at once, then start another and finish it: the limit of one construction at a time
		// (CheckPopupConstructionBuildingCount, asked before an upgrade) follows client.me.
		[Fact]
		public void InstantFinishThenConstructUpdatesMe()
		{
			Me me = Login(game);
			Assert.False(BuildingControl.CheckPopupConstructionBuildingCount());
			FinishConstructBuilding finish = new FinishConstructBuilding(6, true);
			finish.prevCash = me.force.cash;
			SendOK(finish);

			Assert.Equal(1, me.buildings[6].level);
			Assert.Null(me.buildings[6].construct_remain_time);
			Assert.Same(finish.response.force, me.force);
			Assert.True(BuildingControl.CheckPopupConstructionBuildingCount());

			StartConstructBuilding start = new StartConstructBuilding("us-goldmine", 12, 18, "right", 0);
			SendOK(start);

			JsonBuilding built = me.buildings[start.response.building.id];
			Assert.Equal("us-goldmine", built.building_type);
			Assert.Equal(new object[] { 12, 18, "R", 60 }, new object[] { built.x, built.y, built.direction, built.construct_remain_time });
			Assert.Same(start.response.force, me.force);
			Assert.False(BuildingControl.CheckPopupConstructionBuildingCount());

			SendOK(new FinishConstructBuilding(built.id, false));
			Assert.Equal(1, me.buildings[built.id].level);
			Assert.True(BuildingControl.CheckPopupConstructionBuildingCount());
		}

		[Fact]
		public void UpgradeStartCancelAndFinishUpdateMe()
		{
			Me me = Login(game);
			SendOK(new StartUpgradeBuilding(2, 0));
			Assert.Equal(600, me.buildings[2].construct_remain_time);

			CancelUpgradeBuilding cancel = new CancelUpgradeBuilding(2);
			SendOK(cancel);
			Assert.Null(me.buildings[2].construct_remain_time);
			Assert.Same(cancel.response.force, me.force);

			int level = me.buildings[2].level;
			SendOK(new StartUpgradeBuilding(2, 0));
			FinishUpgradeBuilding finish = new FinishUpgradeBuilding(2, false);
			SendOK(finish);
			Assert.Null(me.buildings[2].construct_remain_time);
			Assert.Equal(level + 1, me.buildings[2].level);
			Assert.Same(finish.response.force, me.force);
		}

		// Collecting some buildings at once gives what each of them gives, to the force and in the rewards.
		[Fact]
		public void BulkCollectGivesWhatTheSentBuildingsGive()
		{
			Me me = Login(game);
			int[] before = { me.force.coin, me.force.supply, me.force.fuel };
			BulkCollectBuilding bulk = new BulkCollectBuilding(new[] { 3, 4 });
			SendOK(bulk);

			JsonRewardType[] rewards = bulk.response.rewards;
			int[] gained = { rewards.Sum(r => r.coin), rewards.Sum(r => r.supply), rewards.Sum(r => r.fuel) };
			Assert.Equal(new[] { 0, 50, 30 }, gained);
			Assert.Equal(new[] { before[0] + gained[0], before[1] + gained[1], before[2] + gained[2] }, new[] { me.force.coin, me.force.supply, me.force.fuel });
		}

		[Fact]
		public void MoveBuildingTakesTheMovedTarget()
		{
			Me me = Login(game);
			SendOK(new MoveBuilding(2, 16, 22, "right"));

			JsonBuilding moved = me.buildings[2];
			Assert.Equal(new object[] { 16, 22, "R" }, new object[] { moved.x, moved.y, moved.direction });
		}

		// Two gold mines at the top level can mix into their id_up type (its build_options take two); sent as
		// BuildingControl.Request_MixBuilding sends it, the building asked (nearest, so first) keeps its id with the new type,
		// and the reply's remove event drops the other.
		[Fact]
		public void MixTurnsTopLevelMinesIntoTheUpType()
		{
			Me me = Login(game);
			Assert.False(BuildingControl.IsEnableMixUpgrade(me.buildings[2]));
			foreach (int id in new[] { 2, 6 })
			{
				me.buildings[id].level = 3;
				me.buildings[id].construct_remain_time = null;
			}
			Assert.True(BuildingControl.IsEnableMixUpgrade(me.buildings[2]));

			SendOK(new MixBuilding(Mode.meta.buildingTypes["us-goldmine"].id_up, new[] { 2, 6 }, 0));
			Assert.Equal(new object[] { "us-goldmine-up", 1 }, new object[] { me.buildings[2].building_type, me.buildings[2].level });
			Assert.False(me.buildings.ContainsKey(6));
		}

		// A road built from the table gets its tiler when the game adds the building's components.
		[Fact]
		public void BuiltRoadGetsItsTiler()
		{
			Me me = Login(game);
			JsonBuildingType road = Mode.meta.buildingTypes.Values.Single(t => Util.IsRoad(t));
			StartConstructBuilding start = new StartConstructBuilding(road.id, 12, 18, "right", 0);
			SendOK(start);

			UnityEngine.GameObject go = new UnityEngine.GameObject(road.id);
			Util.AddBuildingComponent(go, me.buildings[start.response.building.id]);
			Assert.NotNull(go.GetComponent<RoadTiler>());
			UnityEngine.Object.DestroyImmediate(go);
		}

		// Cancel the barrack's rifleman, start another item, then finish it placed on a cell: the new unit comes as an update event,
		// and each reply's items, which replace the inventory, keep the player's.
		[Fact]
		public void TrainingCancelStartAndFinishUpdateMe()
		{
			Me me = Login(game);
			int items = me.items.Count;
			SendOK(new CancelBuildItem(5));
			Assert.Null(me.buildings[5].current_item);
			Assert.Equal(items, me.items.Count);

			SendOK(new StartBuildItem(5, "UnitType", "us-tank", 0));
			JsonBuildingItem item = me.buildings[5].current_item;
			Assert.Equal(new object[] { "us-tank", "UnitType", 60 }, new object[] { item.id, item.kind, item.build_time });
			Assert.Equal(items, me.items.Count);

			SendOK(new FinishBuildItem(5, false, 18, 20, "left"));
			Assert.Null(me.buildings[5].current_item);
			Assert.Equal(items, me.items.Count);
			JsonUnit unit = me.units[104];
			Assert.Equal(new object[] { "us-rifleman", 18, 20, "L" }, new object[] { unit.unit_type, unit.x, unit.y, unit.direction });
		}

		// Finishing on a building that client.me holds idle fails Validate: the reply is not applied and the error handler runs.
		[Fact]
		public void FinishBuildItemOnAnIdleBuildingIsRefused()
		{
			Me me = Login(game);
			me.buildings[5].current_item = null;
			List<string> calls = new List<string>();
			FinishBuildItem finish = new FinishBuildItem(5, true);
			game.Send(finish, (r, c) => Note(calls, "ok"), (r, c) => Note(calls, "error"));

			Assert.Equal(new[] { "error" }, calls);
			Assert.Equal("ValidateError", finish.error.type);
			Assert.False(me.units.ContainsKey(104));
		}

		// The cash that covers a shortfall: each short resource rounded up on its own at the level's rate
		// (level 5: 130 gold, 33 fuel, 65 supply per cash); none when the force can pay.
		[Fact]
		public void ExchangeCashCoversEachShortResourceRoundedUp()
		{
			Me me = Login(game);
			Assert.Equal(new[] { 5, 1500, 200, 400 }, new[] { me.force.level, me.force.coin, me.force.fuel, me.force.supply });

			Assert.Equal(3, ExchangePurchase.CalCash(new JsonBuildCost { coin = 1650, fuel = 210, supply = 400 }));
			Assert.Equal(3, ExchangePurchase.CalCash(new JsonBuildCost { supply = 531 }));
			Assert.Equal(0, ExchangePurchase.CalCash(new JsonBuildCost { coin = 1500, fuel = 200, cash = 500 }));
		}

		// The price of finishing at once (the instant tooltip's check): free under free_seconds (60), then one cash per
		// started seconds_per_cash (600).
		[Fact]
		public void InstantFinishCostsOneCashPerStartedStep()
		{
			game.LoadMetadata();
			Assert.Equal(new[] { 0, 1, 1, 3 }, new[] { 59f, 60f, 600f, 1201f }.Select(Util_ServerValue.GetInstantCash));
		}

		// What the base works out from client.me: an invite's reply leaves its force; with room for one mine's gold (80) of
		// the two, the bulk collect picks one mine, the depot and the refinery; a building's distance to a tile is the larger
		// axis gap; the supports are grouped once however often the base is entered; a reload asks for the VIP field by name.
		[Fact]
		public void BaseWorksOutCollectsDistancesSupportsAndReloads()
		{
			Me me = Login(game);
			me.force = null;
			SendOK(new SendKakaoMsg("invite", "user-2001"));
			Assert.Equal("force-1001", me.force.id);

			me.force.coin = Util_ServerValue.GetCoinMax() - 100;
			me.buildings[6].level = 1;
			me.buildings[6].construct_remain_time = null;
			Dictionary<int, BuildingControl> controls = new Dictionary<int, BuildingControl>();
			try
			{
				foreach (int id in new[] { 1, 2, 3, 4, 6 })
				{
					JsonBuilding jb = me.buildings[id];
					UnityEngine.GameObject go = new UnityEngine.GameObject(jb.building_type);
					ObjectTag.Tagging(go, ObjectType.Building, TagName.BuildingName(jb.building_type, id.ToString()));
					BuildingControl bc = Util.AddComponent_BuildingControl(new Building(jb, BuildingTypes.Instance.LDict.Get(jb.building_type), go), go);
					typeof(BuildingControl).GetField("buildStat_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bc, new BuildStatus(bc));
					controls[id] = bc;
				}
				List<int> picked = (List<int>)typeof(BuildingControl).GetMethod("GetPureResourceBuildings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null });
				Assert.Equal(3, picked.Count);
				Assert.Single(picked, id => id == 2 || id == 6);
				Assert.Equal(new[] { 17, 2 }, new[] { controls[1].GetDist(20, 40), controls[1].GetDist(25, 24) });
			}
			finally
			{
				foreach (BuildingControl bc in controls.Values)
					UnityEngine.Object.DestroyImmediate(bc.gameObject);
			}

			me.supports.update(1, new JsonNeighborSupport { id = 1, sender = "user-2001", category = "air-supply" });
			me.supports.update(2, new JsonNeighborSupport { id = 2, sender = "user-2001", category = "quick-supply" });
			Helper.Support.AddSupports();
			Helper.Support.AddSupports();
			Assert.Equal(new[] { 1, 2 }, Helper.Support.GetSupports("user-2001").Select(s => s.id));

			LoadForce.FieldOption fields = new LoadForce.FieldOption();
			fields.Add(LoadForce.Field.Vip);
			fields.Add(LoadForce.Field.Apprequests);
			Assert.Equal(new[] { "vip", "apprequests" }, fields.ToArray());
		}

		internal static IEnumerator Note(List<string> calls, string call)
		{
			calls.Add(call);
			yield break;
		}
	}
}
