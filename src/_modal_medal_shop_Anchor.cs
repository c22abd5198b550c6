/*
 * Builds a shop dialog where victory medals buy products. Start wires the reset, purchase and
 * close buttons and fills the grid from the server's medal shop table. It filters entries by
 * product metadata, purchase history and sale end, and greys out items the player cannot afford or
 * may not buy. Purchase and reset each send an RPC and, on success, rebuild the grid over two
 * frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class _modal_medal_shop_Anchor : UI.ScriptBase {
	public GameObject mResetButton;
	public GameObject mPurchaseButton;
	public GameObject mCloseButton;
	public GameObject CashItemPrefab;
	public UIGrid Grid;

	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;
	public GameObject stretchedView;

	void Start()
	{
		UI.ClickHandler<_modal_medal_shop_Anchor>.AttachScript<_MedalShoppingReset>(mResetButton, this);
		UI.ClickHandler<_modal_medal_shop_Anchor>.AttachScript<_MedalShoppingGet>(mPurchaseButton, this);
		UI.ClickHandler<_modal_medal_shop_Anchor>.AttachScript<_CloseMedalShoppingDialog>(mCloseButton, this);
		AddItems();
	}

	private void ClearItems()
	{
		foreach(medal_shop_item_button item in Grid.GetComponentsInChildren<medal_shop_item_button>())
		{
			NGUITools.Destroy(item.gameObject);
		}
	}
	
	/// <summary>
	/// Gives 0 when the player holds no "victory-medal" item.
	/// </summary>
	int MyMedalCount()
	{
		int MyMedalCount_ = 0;
		JsonGameItem item = null;
		if(Mode.abs_me.items.TryGetValue("victory-medal", out item))
			MyMedalCount_ = item.count;
		
		return MyMedalCount_;
	}

	/// <summary>
	/// holderIndex names each item and also advances for bought once-only products and expired
	/// sales, so a visible item keeps its slot's index; entries skipped earlier (special keys,
	/// unknown, periodic or disabled products) take no index.
	/// </summary>
	private void AddItems()
	{
		int medalCount = MyMedalCount(); 
		int holderIndex = 0;

		DateTime now = DateTime.Now;
		
		Hashtable medalShopItems = Util_ServerValue.MedalShopItems;
		
		if (medalShopItems == null)
			return;
		
		// Besides product ids, the table holds "lastreset", which is ignored, and "resetmedal",
		// the reset price shown in resetMedal.
		foreach(string id in medalShopItems.Keys)
		{
			if(id == "lastreset")
				continue;
			
			if(id == "resetmedal")
			{
				resetMedal.text = string.Empty + int.Parse( (string)medalShopItems[id] ) ;
				continue;
			}
			
			
			if (!Mode.meta.productTypes.ContainsKey(id))
				continue;
			
			JsonProductType jpt = Mode.meta.productTypes[id];
			
			//periodPurchased 추가 
			if (jpt.id.Contains("period") && 3 < Util_ServerValue.PeriodicCashRemainCount )
				continue;
			
			
			if (jpt.disabled)
				continue;
			
			if (jpt.option.IndexOf("once") >= 0 && Helper.View.HasPurchased(id))
			{
				holderIndex++;
				continue;
			}
			
			// A sale end without a time part counts through the whole end day: one day is added to
			// the parsed midnight before comparing with now.
			if (!string.IsNullOrEmpty(jpt.salesEndDate) && jpt.isDateOnly)
			{
				DateTime saleEnd = DateTime.Parse(jpt.salesEndDate);
				if (jpt.salesEndDate.IndexOf(":") < 0)
					saleEnd = saleEnd.AddDays(1);
				
				if (now > saleEnd)
				{
					holderIndex++;
					continue;
				}
			}
			
			
			GameObject itemNGUI = AddPrefab(Grid.gameObject, CashItemPrefab, string.Format("CashItem_{0:d2}", holderIndex));
			medal_shop_item_button script = itemNGUI.GetComponent<medal_shop_item_button>();
			script.Owner = this;
			script.SetProduct(jpt);
			
			
			// Price is cash / 10 rounded down, falling back to coin / 200 when that gives 0; e.g.
			// cash 25 gives 2, no cash with coin 450 gives 2.
			int MedalCost = jpt.cash.HasValue ? Mathf.FloorToInt((jpt.cash.Value * 1.0f) / 10) : 0;
			if (MedalCost == 0)
				MedalCost = jpt.coin.HasValue ? Mathf.FloorToInt((jpt.coin.Value * 1.0f) / 200) : 0;
			
			script.Label_Dollar.text = string.Empty + MedalCost;
			string key = (string)medalShopItems[id];
			// A table value above 0 marks the product as not buyable: "1" gives canBuy false, "0"
			// gives true.
			script.canBuy = 0 < int.Parse(key) ? false : true;
			
			
			script.Check_Select.isChecked = false;
			// Sharing the grid as radio root makes the checkboxes one group, which GetCheckButton
			// relies on to find the single selection.
			script.Check_Select.radioButtonRoot = Grid.transform;
			
			// A non-buyable item greys its background and switches to the disabled frame; an
			// affordable-failing one greys only its price background. Both lose their checkbox.
			if(medalCount < MedalCost || !script.canBuy ) // 미달이나 낮 확인 
			{
				// 색상 변경 
				UISlicedSprite[] sps = itemNGUI.GetComponentsInChildren<UISlicedSprite>();
				foreach(UISlicedSprite sp in sps)
				{
					if(!script.canBuy)
					{
						if(sp.name == "00_bg")
							sp.color = Color.gray;
					}
					else if(medalCount < MedalCost)
					{
						if(sp.name == "05_dollar_bg")
							sp.color = Color.gray;
					}
				}
				
				if(!script.canBuy)
				{
					// 버튼도 색상과 스프라이트 바꿔야함 
					UIImageButton ib = script.GetComponent<UIImageButton>();
					ib.normalSprite = "frame_popup_Disable";
					ib.pressedSprite = "frame_popup_Disable";
					ib.hoverSprite = "frame_popup_Disable";
					
					script.Image_Background.spriteName = "frame_popup_Disable";
				}
				
				script.Check_Select.enabled = false;
			}
			
			
			holderIndex++;
		}
		
		Grid.Reposition();
	}
	
	public void MedalShopReset() // reset 
	{
		int medalCount = MyMedalCount(); 
		int needCount = 0;
		
		
		Hashtable medalShopItems = Util_ServerValue.MedalShopItems;
		
		if (medalShopItems == null)
			return;
		
		foreach(string id in medalShopItems.Keys)
		{
			if(id == "resetmedal")
			{
				// With no "resetmedal" entry, needCount stays 0 and the confirmation is always
				// offered.
				needCount = int.Parse( (string)medalShopItems[id] ) ;
				break;
			}
		}
		
		
		
		if(medalCount < needCount) // 미달이나 낮 확인 
		{
			Helper.View.Modal.ShowSimpleAsk("MedalNotEnough", "victory_medal", "victory-medal");
			return;
		} 
		else
		{
			string msg = string.Format(LangConf.GetText("MedalShopResetAlarm"), resetMedal.text);
			Helper.View.Modal.ShowSimpleAsk(msg, "victory_medal", "victory-medal", delegate { 
				Util.ShowLoadingWait(true);
				MedalShopReset medalshopreset = new MedalShopReset();
				Util.RPC_Send(medalshopreset, new RPCHandlers ( delegate(object req, RPCClient client) {
					Util.ShowLoadingWait(false);
					Util.RefreshAllDialogs();
					
					Util.StartCoroutine(ApplyNewMedalShop());
					
				}, delegate(object req, RPCClient client) {
					Util.ShowLoadingWait(false);
				}));
			});
		}
	}

	public void MedalShopGet()
	{
		JsonProductType jpt = null;
		
		medal_shop_item_button sm = GetCheckButton();
		if(sm != null)
		{
			jpt = sm.jpt_;
			Util.LogToServer("IABPurchaseProduct() : " + jpt.id);
		}
		else
		{
			Helper.View.Modal.ShowSimpleAsk("test_medal_store_select_one");
			return;
		}
		
		Util.ShowLoadingWait(true);
		
		MedalShopGet medalshoppurchase = new MedalShopGet(jpt.id);
		Util.RPC_Send(medalshoppurchase, new RPCHandlers ( delegate(object req, RPCClient client) {
			Util.ShowLoadingWait(false);
			Util.RefreshAllDialogs();
			
			Util.StartCoroutine(ApplyNewMedalShop());
			
		}, delegate(object req, RPCClient client) {
			Util.ShowLoadingWait(false);
		}));
	}

	/// <summary>
	/// Returns the first checked direct child of the grid, or null when none is checked.
	/// </summary>
	private medal_shop_item_button GetCheckButton()
	{
		int children = Grid.transform.childCount;
		for (int i = 0; i < children; i++)
		{
			Transform trans_node = Grid.transform.GetChild(i);
			medal_shop_item_button buff = trans_node.GetComponent<medal_shop_item_button>();
			
			if(buff != null && buff.Check_Select.isChecked)
			{
				return buff;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Destroyed objects leave the hierarchy only at frame end, so the waits keep old items out of
	/// the rebuilt, repositioned grid.
	/// </summary>
	private IEnumerator ApplyNewMedalShop()
	{
		yield return null;
		ClearItems();
		yield return null;
		AddItems();
	}

	void Update ()
	{
	}
	
	/// <summary>
	/// Lets LateUpdate start the stretch once; the coroutine waits a frame so the grid filled in
	/// Start is laid out first.
	/// </summary>
	bool applyStretch = true;
	void LateUpdate()
	{
		if (applyStretch)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}
	
	IEnumerator ApplyStretch()
	{
		yield return null;
		UIHelper.StretchGrid(dragPanelObject, Grid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom);
	}

	public void Close()
	{
		NGUITools.Destroy(this.gameObject);
	}
	
	public UILabel resetMedal;
	bool clickedExternalCharge = false;
}
