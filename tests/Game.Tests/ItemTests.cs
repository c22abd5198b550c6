using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The aide, item, medal shop and VIP jobs as their screens send them, what their replies leave in client.me,
	// and the rules that decide what an item may do.
	[Collection("Game")]
	public class ItemTests
	{
		readonly GameFixture game;

		public ItemTests(GameFixture game)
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
		public void BoughtAideIsKeptAndSelectAppointsIt()
		{
			Me me = BasecampTests.Login(game);
			BuyAide buy = SendOK(new BuyAide("ger-aide"));
			Assert.Equal(1, me.aides["ger-aide"].level);
			Assert.Same(buy.response.force, me.force);

			SendOK(new SelectAide("ger-aide"));
			Assert.Equal("ger-aide", me.force.aide);
			Assert.Equal("ger-aide", Mode.GetNPCType(true));
		}

		// The upgrade spends a manual: the item of the reply replaces the held one, in me and in the inventory screen's list.
		// The medal's ability (builder: armour 5, from the medal table) is the aide's bonus to its category.
		[Fact]
		public void UpgradeAndMedalChangeTheAide()
		{
			Me me = BasecampTests.Login(game);
			Mode.Player.inventoryItems.Remove("aide-manual");
			UpgradeAide upgrade = SendOK(new UpgradeAide("us-aide"));
			Assert.Equal(2, me.aides["us-aide"].level);
			Assert.Same(upgrade.response.item, me.items["aide-manual"]);
			Assert.Equal(3, Mode.Player.inventoryItems["aide-manual"].count);

			SendOK(new AwardAideMedal("us-aide", "builder", 0));
			Assert.Equal(new[] { "builder" }, me.aides["us-aide"].medals);
			Assert.Equal(5, Mode.GetMyAideCategoryBonus(Mode.meta.aideTypes["us-aide"].category).armor);
		}

		[Fact]
		public void UsedItemAndOpenedBoxTakeTheItemOfTheReply()
		{
			Me me = BasecampTests.Login(game);
			me.items["heal-kit"].count = 9;
			UseItem use = SendOK(new UseItem("heal-kit"));
			Assert.Equal(3, me.items["heal-kit"].count);
			Assert.Same(use.response.force, me.force);

			OpenMysteryBox open = SendOK(new OpenMysteryBox("mystery-box-1", 0));
			Assert.Same(open.response.item, me.items["mystery-box-1"]);
			Assert.Same(open.response.force, me.force);
		}

		// Used through _UseItem with no base camp loaded (as the shop's purchase events use it), the item handed in takes the
		// reply's count, and nothing throws.
		[Fact]
		public void ItemUsedWithoutBasecampTakesTheCountOfTheReply()
		{
			BasecampTests.Login(game);
			Assert.Null(WarcloudApp.BC);
			JsonGameItem kit = new JsonGameItem { id = "heal-kit", kind = "GameItem", count = 8 };
			List<string> thrown = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); });
			try
			{
				UI._UseItem.UseItem(kit);
				game.RunUntil(() => kit.count != 8 || thrown.Count > 0);
			}
			finally
			{
				Application.RegisterLogCallback(null);
			}
			Assert.Empty(thrown);
			Assert.Equal(3, kit.count);
		}

		// The mix dialog sends the item that the parts make.
		[Fact]
		public void MixAddsTheMixedItem()
		{
			Me me = BasecampTests.Login(game);
			Assert.Equal("training-manual", Mode.meta.gameItemTypes["training-part-1"].mix_target);
			MixItem mix = SendOK(new MixItem("training-manual", 0));

			Assert.Same(mix.response.item, me.items["training-manual"]);
			Assert.Same(mix.response.force, me.force);
		}

		// The medal shop lists the products of the player's shop data (vip_data) at a 200th of their gold price in medals; one that the data
		// marks taken, or dearer than the medals held, can't be picked. The picked one is bought from the list.
		[Fact]
		public void MedalShopPricesItsProductsAndBuysThePickedOne()
		{
			Me me = BasecampTests.Login(game);
			me.items.update("victory-medal", new JsonGameItem { id = "victory-medal", kind = "GameItem", count = 1 });

			GameObject prefab = new GameObject("item");
			medal_shop_item_button item = prefab.AddComponent<medal_shop_item_button>();
			item.Check_Select = prefab.AddComponent<UICheckbox>();
			item.Label_Dollar = item.Label_Cash = prefab.AddComponent<UILabel>();
			item.Icon_Cash = item.Image_Background = prefab.AddComponent<UISlicedSprite>();
			prefab.AddComponent<UIImageButton>();
			item.Icon_Cash.atlas = new GameObject("atlas").AddComponent<UIAtlas>();
			item.Icon_Cash.atlas.spriteList.AddRange(Mode.meta.productTypes.Values.Select(p => new UIAtlas.Sprite { name = p.sprite }));
			item.Local_Option = Child<UILocalize>(prefab);
			item.Label_Bonus = Child<UILabel>(prefab);
			item.Label_Date = Child<UILabel>(prefab);

			_modal_medal_shop_Anchor shop = new GameObject("MedalShop").AddComponent<_modal_medal_shop_Anchor>();
			shop.CashItemPrefab = prefab;
			shop.Grid = Child<UIGrid>(shop.gameObject);
			shop.resetMedal = Child<UILabel>(shop.gameObject);
			shop.mResetButton = shop.mPurchaseButton = shop.mCloseButton = shop.gameObject;
			game.RunUntil(() => shop.Grid.transform.childCount == 3, 2);

			medal_shop_item_button[] items = shop.Grid.GetComponentsInChildren<medal_shop_item_button>();
			Assert.Equal("3", shop.resetMedal.text);
			Assert.Equal(new[] { "cash-pack-1 0 True", "free-coin-10 0 False", "heal-kit-5 2 False" },
				items.Select(i => i.jpt_.id + " " + i.Label_Dollar.text + " " + i.Check_Select.enabled).OrderBy(t => t));

			items.First(i => i.jpt_.id == "cash-pack-1").Check_Select.isChecked = true;
			JsonAccount account = me.account;
			shop.MedalShopGet();
			game.RunUntil(() => me.account != account);
			Assert.Equal("user-1001", me.account.id);
			Object.Destroy(shop.gameObject);
			Object.Destroy(prefab);
		}

		static T Child<T>(GameObject parent) where T : Component
		{
			GameObject child = new GameObject(typeof(T).Name);
			child.transform.parent = parent.transform;
			return child.AddComponent<T>();
		}

		[Fact]
		public void MedalExchangeTakesTheForceOfTheReply()
		{
			Me me = BasecampTests.Login(game);
			MedalExchange exchange = SendOK(new MedalExchange("training-manual"));
			Assert.Same(exchange.response.force, me.force);
		}

		// The VIP pass's force brings the bonuses of its item type (gold, supply and fuel) into play; the buildings come refreshed.
		[Fact]
		public void VipPassTurnsOnItsBonuses()
		{
			Me me = BasecampTests.Login(game);
			Assert.False(UIHelper.IsVIPCoinSupported());
			UseVIP vip = SendOK(new UseVIP("vip-7day"));
			UIHelper.ResetVIPCache();

			Assert.Equal("vip-7day", me.force.vip_item);
			Assert.Same(vip.response.buildings[1], me.buildings[2]);
			Assert.True(UIHelper.IsVIPCoinSupported());
			Assert.True(UIHelper.IsVIPSupplySupported());
			Assert.False(UIHelper.IsVIPEnergySupported());
		}

		// An item tops up a resource only if all of it fits under the cap: "N%" adds N% of the cap once, a number adds that much per item;
		// a full resource takes none. A VIP pass always applies, a medical kit not from the inventory.
		[Fact]
		public void ItemAppliesOnlyWhenItFitsUnderTheCap()
		{
			Me me = BasecampTests.Login(game);
			bool full;
			Assert.True(UI._UseItem.CheckApply(700, 1000, "20%", 3, out full));
			Assert.False(UI._UseItem.CheckApply(900, 1000, "20%", 1, out full));
			Assert.True(UI._UseItem.CheckApply(700, 1000, "100", 3, out full));
			Assert.False(UI._UseItem.CheckApply(700, 1000, "100", 4, out full));
			Assert.False(full);

			JsonGameItemType gold = Mode.meta.gameItemTypes["coin-1000"];
			me.force.coin = Util_ServerValue.GetCoinMax() - 1000;
			Assert.True(UI._UseItem.CanApply(gold, 1, out full));
			me.force.coin++;
			Assert.False(UI._UseItem.CanApply(gold, 1, out full));
			me.force.coin = Util_ServerValue.GetCoinMax();
			Assert.False(UI._UseItem.CanApply(gold, 0, out full));
			Assert.True(full);

			Assert.True(UI._UseItem.CanApply(Mode.meta.gameItemTypes["vip-7day"], 1, out full));
			Assert.False(UI._UseItem.CanApply(Mode.meta.gameItemTypes["heal-kit"], 1, out full));
		}
	}
}
