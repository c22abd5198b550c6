using Xunit;

namespace Game.Tests
{
	// The unit jobs as the unit screens send them, what their replies leave in client.me, and the heal and revive prices.
	[Collection("Game")]
	public class UnitTests
	{
		readonly GameFixture game;

		public UnitTests(GameFixture game)
		{
			this.game = game;
		}

		T SendOK<T>(T req) where T : RPCRequest
		{
			game.Send(req);
			Assert.Null(req.error);
			return req;
		}

		[Fact]
		public void RenameTakesTheUnitAndForceOfTheReply()
		{
			Me me = BasecampTests.Login(game);
			RenameUnit rename = SendOK(new RenameUnit(101, "Sgt. Rock", 0));

			Assert.Equal("Sgt. Rock", me.units[101].nickname);
			Assert.Same(rename.response.force, me.force);
		}

		[Fact]
		public void PromoteThenDemoteChangeTheAbilities()
		{
			Me me = BasecampTests.Login(game);
			SendOK(new PromoteUnit(101, "sniper"));
			Assert.Equal(new[] { "sniper" }, me.units[101].abilities);

			DemoteUnit demote = SendOK(new DemoteUnit(101));
			Assert.Empty(me.units[101].abilities);
			Assert.Same(demote.response.force, me.force);
		}

		// The medal comes back as its upgrade in the medal table (what the manage panel's upgrade effect shows).
		[Fact]
		public void UpgradedMedalIsTheTablesUpgrade()
		{
			Me me = BasecampTests.Login(game);
			Assert.Equal("sharpshooter", Mode.meta.unitMedalTypes["marksman"].upgrade);
			SendOK(new UpgradeUnitMedal(101, "marksman", 0));
			Assert.Equal(new[] { "sharpshooter" }, me.units[101].medals);
		}

		[Fact]
		public void HealRestoresTheUnitsHp()
		{
			Me me = BasecampTests.Login(game);
			HealUnit heal = SendOK(new HealUnit(102, 0));

			Assert.Equal(100, me.units[102].hp);
			Assert.Same(heal.response.force, me.force);

			SendOK(new BulkHealUnit(new[] { 101, 102 }, 0));
			Assert.Equal(new[] { 120, 100 }, new[] { me.units[101].hp, me.units[102].hp });
		}

		// A dead unit revived and a captured one rescued are back on duty.
		[Fact]
		public void ReviveAndRescueBringTheUnitBack()
		{
			Me me = BasecampTests.Login(game);
			me.units[101].hp = 0;
			me.units[101].status = "dead";
			SendOK(new ReviveUnit(101, false, 0));
			Assert.Equal(new object[] { 120, "idle" }, new object[] { me.units[101].hp, me.units[101].status });

			me.units[103].status = "captured";
			RescueUnit rescue = SendOK(new RescueUnit(103));
			Assert.Equal("idle", me.units[103].status);
			Assert.Same(rescue.response.force, me.force);
		}

		[Fact]
		public void DismissDropsTheUnit()
		{
			Me me = BasecampTests.Login(game);
			DismissUnit dismiss = SendOK(new DismissUnit(103));

			Assert.False(me.units.ContainsKey(103));
			Assert.Same(dismiss.response.force, me.force);
		}

		// The heal tooltip's price: the unit's cost (hp, armour, evasion, blow and speed; 813 for rifleman 102) times the modifier,
		// in the part of hp that is missing, rounded up; a revive takes the whole cost.
		[Fact]
		public void HealCostsTheMissingPartOfTheUnitsCost()
		{
			Me me = BasecampTests.Login(game);
			JsonUnit wounded = me.units[102];
			Assert.Equal(new[] { 60, 100 }, new[] { wounded.hp, wounded.hp_max });

			Assert.Equal(813, Util_ServerValue.GetCost(wounded));
			Assert.Equal(326, Util_ServerValue.GetInfantryHeal(wounded));
			Assert.Equal(0, Util_ServerValue.GetInfantryHeal(me.units[101]));
			Assert.Equal(813, Util_ServerValue.GetInfantryRevive(wounded));
		}
	}
}
