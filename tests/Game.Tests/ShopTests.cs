using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The shop: map expansion and products bought with gold or war bonds, and war bonds bought with money.
	[Collection("Game")]
	public class ShopTests
	{
		readonly GameFixture game;

		public ShopTests(GameFixture game)
		{
			this.game = game;
		}

		// The expansion comes back in the force, and the next area's price (the expand dialog's check) rises by one area's step.
		[Fact]
		public void ExpandTakesTheAreaAndRaisesTheNextPrice()
		{
			Me me = BasecampTests.Login(game);
			int price = Util_ServerValue.GetExpansionPrice(me.force, 2);

			Expand expand = new Expand(1, "none", 0);
			game.Send(expand);

			Assert.Null(expand.error);
			Assert.Equal(new[] { 0, 1 }, me.force.expansions);
			Assert.Equal(price + int.Parse(Mode.meta.GetConfig("expand_price_per_area")), Util_ServerValue.GetExpansionPrice(me.force, 2));
		}

		// The force after the purchase replaces the one held (its gold set to 0 here, to tell them apart).
		[Fact]
		public void BuyProductTakesTheForceOfTheReply()
		{
			Me me = BasecampTests.Login(game);
			me.force.coin = 0;

			BuyProduct buy = new BuyProduct("heal-kit-5", 1, 0);
			game.Send(buy);

			Assert.Null(buy.error);
			Assert.Same(buy.response.force, me.force);
			Assert.Equal(1500, me.force.coin);
		}

		// The shop's check before a purchase: refused below the product's level or above the player's war bonds (level 5, 30 bonds).
		[Fact]
		public void ShopRefusesProductsAboveTheLevelOrTheCash()
		{
			BasecampTests.Login(game);
			Assert.Equal(new[] { true, false, false }, new[] { CanBuy(5, 30), CanBuy(6, null), CanBuy(null, 31) });
		}

		// A product's minimum client version is checked part by part as numbers, the first differing part deciding: against
		// the client's 1.3.2, a product for 1.2.5 is on sale and one for 1.3.10 is not.
		[Fact]
		public void ShopComparesProductVersionsByTheFirstDifferingNumber()
		{
			BasecampTests.Login(game);
			Assert.Equal("1.3.2", RPCClient.apiVersion);
			JsonProductType product = Mode.meta.productTypes["heal-kit-5"];
			string version = product.version;
			try
			{
				product.version = "1.2.5";
				Assert.True(product.canPurchase);
				product.version = "1.3.10";
				Assert.False(product.canPurchase);
			}
			finally
			{
				product.version = version;
			}
		}

		// Gold is refused when it would overflow the gold cap, wherever the gold item sits among the product's items.
		[Fact]
		public void ShopRefusesGoldOverTheCapInAnyItemOfTheProduct()
		{
			Me me = BasecampTests.Login(game);
			me.force.coin = Util_ServerValue.GetCoinMax();
			ProductType product = new ProductType { id_ = "heal-kit-and-gold" };
			product.Items.Add(new JsonGenericItem { id = "heal-kit", kind = "GameItemType", count = 1 });
			product.Items.Add(new JsonGenericItem { id = "coin-1000", kind = "GameItemType", count = 1 });
			UI._BuyProduct buy = new GameObject("BuyProduct").AddComponent<UI._BuyProduct>();
			buy.productType = product;

			Assert.False((bool)typeof(UI._BuyProduct).GetMethod("CanBuyCoin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(buy, null));
		}

		static bool CanBuy(int? level, int? cash)
		{
			ProductType product = new ProductType { id_ = "heal-kit-5", reqlevel_ = level, cash_ = cash, jvalue_ = Mode.meta.productTypes["heal-kit-5"] };
			return UI.ProductList.CheckCashReq(product, null);
		}

		// The charge dialog's button with a pack selected: while the store reports no billing nothing starts; with billing,
		// the store stand-in answers the purchase failed, which ends the charge with no war bonds credited.
		[Fact]
		public void CashChargeFailsUnpaidAndCreditsNothing()
		{
			Me me = BasecampTests.Login(game);
			int cash = me.force.cash;
			ExternalAPIModule.Create(new GameObject("ExternalAPI"));

			GameObject dialog = new GameObject("CashCharge");
			dialog.SetActive(false);
			_modal_cash_charge_Anchor charge = dialog.AddComponent<_modal_cash_charge_Anchor>();
			charge.Grid = new GameObject("Grid").AddComponent<UIGrid>();
			charge.Grid.transform.parent = dialog.transform;
			GameObject item = new GameObject("CashItem_00");
			item.transform.parent = charge.Grid.transform;
			cash_item_button button = item.AddComponent<cash_item_button>();
			button.jpt_ = Mode.meta.productTypes["cash-pack-1"];
			button.Check_Select = item.AddComponent<UICheckbox>();
			button.Check_Select.isChecked = true;

			charge.CashCharge();
			Assert.False(_modal_cash_charge_Anchor.cashChargeInProgress);

			ExternalAPIModule.isBillingSupported = true;
			try
			{
				charge.CashCharge();
				Assert.True(_modal_cash_charge_Anchor.cashChargeInProgress);
				game.RunUntil(() => !_modal_cash_charge_Anchor.cashChargeInProgress, 5);
			}
			finally
			{
				ExternalAPIModule.isBillingSupported = false;
				_modal_cash_charge_Anchor.cashChargeInProgress = false;
			}
			Assert.Equal(cash, me.force.cash);
			Assert.DoesNotContain(RPCClient.historyList, h => h.rpcName == "/api/in-app-purchase");
		}
	}
}
