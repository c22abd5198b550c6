using Xunit;

namespace Game.Tests
{
	// The player's force and account: created, linked from a guest, given an option and deleted, as the game sends them.
	[Collection("Game")]
	public class ForceTests
	{
		readonly GameFixture game;

		public ForceTests(GameFixture game)
		{
			this.game = game;
		}

		T SendOK<T>(T req) where T : RPCRequest
		{
			game.Send(req);
			Assert.Null(req.error);
			return req;
		}

		// A new force rebuilds me from the reply with the nation and name chosen; linking a guest takes the linked account
		// and its force; deleting drops the force and keeps the account.
		[Fact]
		public void ForceIsCreatedLinkedAndDeleted()
		{
			Me old = BasecampTests.Login(game);

			SendOK(new CreateForce("ger", "Hans"));
			Me me = game.Rpc.me;
			Assert.NotSame(old, me);
			Assert.Equal(new[] { "ger", "Hans" }, new[] { me.force.nationality, me.force.nickname });
			Assert.Equal(6, me.buildings.Count);

			me.force = null;
			SendOK(new ConvertGuest("fb-77", "token"));
			Assert.Equal(new[] { "fb-77", "facebook" }, new[] { me.account.id, me.account.kind });
			Assert.Equal("force-1001", me.force.id);

			JsonAccount account = me.account;
			SendOK(new DeleteForce(account.user_id));
			Assert.Null(me.force);
			Assert.Same(account, me.account);
		}

		// The push and flurry options as the option tabs send them: the account of the reply, with the option set, replaces
		// the one held, which the tabs compare their checkboxes with.
		[Fact]
		public void OptionsTakeTheAccountOfTheReply()
		{
			Me me = BasecampTests.Login(game);
			Assert.True(me.account.allow_push);

			Util.SendAllowPushOption(false);
			game.RunUntil(() => !me.account.allow_push, 10);
			Assert.Equal("user-1001", me.account.id);

			Util.SendAllowFlurry();
			game.RunUntil(() => me.account.allow_flurry, 10);
		}
	}
}
