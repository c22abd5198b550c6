using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The client's calls to the game server stand-in, sent as the game sends them.
	[Collection("Game")]
	public class ClientTests
	{
		readonly GameFixture game;

		public ClientTests(GameFixture game)
		{
			this.game = game;
		}

		[Fact]
		public void CheckMetadataLoadsTheGameTables()
		{
			RPCClient rpc = game.Rpc;
			rpc.metadata_loaded = false;
			game.Run(rpc.CheckMetadata());

			Assert.True(rpc.metadata_loaded);
			Assert.Same(rpc.metadata, Mode.meta);
			Assert.Contains("us-headquarter", Mode.meta.buildingTypes.Keys);
			Assert.Contains("us-goldmine", Mode.meta.buildingTypes.Keys);
			Assert.Contains("us-rifleman", Mode.meta.unitTypes.Keys);
		}

		// The login's ad list (asked before login): its item shows unless the player hid it for today.
		[Fact]
		public void AdListShowsUntilHiddenForToday()
		{
			GetAd ad = new GetAd();
			game.Send(ad);
			Assert.Null(ad.error);
			GetAd.AdItem[] items = ad.response.ad.items;
			Assert.StartsWith("https://", items.Single().url);
			Assert.False(_modal_web_image.CheckAllDisabled(items));

			PlayerPrefs.SetString("WEB_EVENT_FLAG_0", DateTime.Now.ToString("yyyy-MM-dd"));
			Assert.True(_modal_web_image.CheckAllDisabled(items));
			PlayerPrefs.SetString("WEB_EVENT_FLAG_0", string.Empty);
		}

		// A login and a collect leave the player's buildings and the collected coin in client.me.
		[Fact]
		public void LoginThenCollectBuildingUpdatesMe()
		{
			game.LoadMetadata();
			string[] tokens = ExternalAPIModule.GetDeviceTokens();
			Login login = new Login("player-1", tokens[0], tokens[1], tokens[2], string.Empty, true);
			game.Send(login);

			Assert.Null(login.error);
			Me me = game.Rpc.me;
			Assert.Equal("player-1", me.account.id);
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, me.buildings.Keys.OrderBy(id => id));
			int coin = me.force.coin;

			CollectBuilding collect = new CollectBuilding(2);
			game.Send(collect);

			Assert.Null(collect.error);
			Assert.True(collect.response.reward.coin > 0);
			Assert.Equal(coin + collect.response.reward.coin, me.force.coin);
		}

		// A uri the server has not got, and a call without the login's cookie, come back as the server's error, to the error handler alone.
		[Fact]
		public void ServerErrorsReachTheErrorHandler()
		{
			CheckPing unknown = new CheckPing();
			unknown.uri = "/api/no-such-call";
			AssertServerError(unknown, 404);

			game.Rpc.ClearCookie();
			AssertServerError(new CollectBuilding(2), 401);
		}

		void AssertServerError(RPCRequest req, int code)
		{
			List<string> calls = new List<string>();
			game.Send(req, (r, client) => Note(calls, "ok"), (r, client) => Note(calls, "error"));

			Assert.Equal(new[] { "error" }, calls);
			Assert.Equal("ServerError", req.error.type);
			Assert.Equal(code, req.error.code);
		}

		// A table comes from the cached copy when it has the server's version, else from the bundled copy when that has it, else it does not load.
		[Fact]
		public void VersionManagerTakesTheCopyWithTheServersVersion()
		{
			Metadata.Prepare();
			byte[] cached = Ionic.Zlib.ZlibStream.CompressBuffer(Encoding.UTF8.GetBytes("id\nus-cached\n"));
			string cachePath = Metadata.GetCachePath("MapType");
			File.WriteAllBytes(cachePath, cached);
			try
			{
				byte[] bundled = ((TextAsset)Resources.Load(Metadata.GetAssetPath("UnitType"))).bytes;
				VersionManager vm = new VersionManager("kind,version\nMapType," + VersionManager.Hash(cached) + "\nUnitType," + VersionManager.Hash(bundled) + "\nBuildingType,0123\n");

				Assert.Equal(new[] { "BuildingType" }, vm.CompareVersions());
				Assert.Equal("id\nus-cached\n", vm.Load("MapType"));
				Assert.Equal(VersionManager.Decompress(bundled), vm.Load("UnitType"));
				Assert.Throws<Exception>(() => vm.Load("BuildingType"));
			}
			finally
			{
				File.Delete(cachePath);
			}
		}

		// A highlight put on a button (Util.AddTwinklePanel) frames all its box colliders: here a second one left of and above the first.
		[Fact]
		public void TwinkleFrameCoversEveryCollider()
		{
			GameObject prefab = new GameObject("twinkle");
			_twinkle_panel source = prefab.AddComponent<_twinkle_panel>();
			source.Sprite_BG = new GameObject("bg").AddComponent<UISlicedSprite>();
			source.Sprite_BG.transform.parent = prefab.transform;
			source.Sprite_Arrow = new GameObject("arrow");
			source.Sprite_Arrow.transform.parent = prefab.transform;
			GameObject button = new GameObject("button");
			AddBox(button, new Vector3(0, 0, 0), new Vector3(100, 40, 1));
			AddBox(button, new Vector3(-60, 30, 0), new Vector3(40, 40, 1));
			WarcloudApp.Common.TwinklePrefab = prefab;
			try
			{
				Transform frame = Util.AddTwinklePanel(button, false, _twinkle_panel.ArrowDir.Up).GetComponent<_twinkle_panel>().Sprite_BG.transform;
				game.RunUntil(() => frame.localScale != Vector3.one, 2);

				Assert.Equal(new Vector3(130, 70, 1), frame.localScale);
				Assert.Equal(new Vector3(-15, 15, 0), frame.localPosition);
			}
			finally
			{
				WarcloudApp.Common.TwinklePrefab = null;
				UnityEngine.Object.Destroy(button);
				UnityEngine.Object.Destroy(prefab);
			}
		}

		static void AddBox(GameObject parent, Vector3 position, Vector3 size)
		{
			GameObject child = new GameObject("box");
			child.transform.parent = parent.transform;
			child.transform.localPosition = position;
			child.AddComponent<BoxCollider>().size = size;
		}

		static IEnumerator Note(List<string> calls, string call)
		{
			calls.Add(call);
			yield break;
		}
	}
}
