using System.Collections.Generic;
using UnityEngine;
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

		// The profile tab's support, terms and privacy buttons each open their own address, not the server's community link.
		[Fact]
		public void ProfileLinksOpenTheirOwnPages()
		{
			game.LoadMetadata();
			Mode.meta.configs["community_page_link"] = new JsonGameConfig { id = "community_page_link", value = "https://community.example/" };
			GameObject tab = new GameObject("myinfo");
			tab.AddComponent<option_tab_myinfo>();
			List<string> opened = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (text.StartsWith("OpenURL ")) opened.Add(text.Substring(8)); });
			try
			{
				tab.SendMessage("OnGoToSupport");
				tab.SendMessage("OnGoToTermsOfService");
				tab.SendMessage("OnGoToPrivacyPolicy");
			}
			finally
			{
				Application.RegisterLogCallback(null);
				Mode.meta.configs.Remove("community_page_link");
				Object.DestroyImmediate(tab);
			}
			Assert.Equal(new[] { "http://support.publisher.example/tickets/submit", "http://www.publisher.example/legal/terms-of-service",
				"http://www.publisher.example/legal/privacy-policy" }, opened);
		}
	}
}
