/*
 * Turns a shortage of coin, supply or fuel into a cash price and asks the player to confirm the
 * exchange in a dialog. CheckLackResource and CalCash(JsonBuildCost) compare a build cost with the
 * player's force and record owned minus required, so a negative value means a shortfall.
 * CalCash(ExchangeResource) prices each shortfall with the current level's exchange rates. Show
 * rejects cases it cannot price, then fills a normal dialog or an in-battle dialog through
 * ShowProc. CheckReq and IsLackResource are separate yes/no checks on the same cost.
 */
using UnityEngine;
using System.Collections.Generic;

using UI;

/// <summary>
/// Pairs a required item with a count difference. CheckLackResource stores only negative values
/// here, meaning how many items are missing.
/// </summary>
public class ExchangeItemCount
{
    public JsonGenericItem item;
    public int count = 0;

    public ExchangeItemCount(JsonGenericItem itm, int cnt)
    {
        item = itm;
        count = cnt;
    }
}

/// <summary>
/// Holds owned-minus-required amounts. A negative value is a shortfall and zero means no
/// requirement or an exact match. The constructor takes its arguments in the order coin, supply,
/// fuel.
/// </summary>
public class ExchangeResource
{
	public int coin;
	public int cash;
	public int supply;
	public int fuel;
    public List<ExchangeItemCount> items = null;

    public ExchangeResource(int lack_gold, int lack_supply, int lack_fuel)
	{
		coin = lack_gold;
		supply = lack_supply;
		fuel = lack_fuel;
	}
}

public class ExchangePurchase
{
	public ExchangePurchase()
	{
		
	}

	static _tooltip_exchange_purchase OpenDlg()
	{
        UI.TooltipHelper.ExchangePurchaseDlg.Show();
		return UI.TooltipHelper.StaticBase<_tooltip_exchange_purchase>.Tooltip;
	}
	
	static _tooltip_exchange_purchase OpenDlgInBattle()
	{
        UI.TooltipHelper.ExchangePurchaseDlgInBattle.Show();
		return UI.TooltipHelper.StaticBase<_tooltip_exchange_purchase>.Tooltip;
	}

	public static void Show(ExchangeResource er, Delegate.VoidDelegate ok_d, Delegate.VoidDelegate cancel_d = null)
	{


		if (DebugHelper.enableLog) {
			Debug.Log("ExchangePurchase.Show()");
		}

		int exchange_cash = CalCash(er);
        if (DebugHelper.enableLog) {
		    Debug.LogWarning("exchange_cash : " + exchange_cash);
        }

		// 자동으로 cash가 나가는 것을 방지
		if (0 >= exchange_cash || er.cash < 0 || er.items != null)
		{
            if (DebugHelper.enableLog) {
                throw new UnityException("ExchangePurchase error");
            }
			if (cancel_d != null) cancel_d();
			return;
		}

		_tooltip_exchange_purchase tt;

		// The in-battle dialog is a different tooltip instance, but both are filled by the same
		// ShowProc.
		if (WarcloudApp.Main.Script.isBattle) {
			tt = OpenDlgInBattle();
			ShowProc( tt, exchange_cash, er, ok_d, cancel_d );
		}
		else {
			tt = OpenDlg();
			ShowProc( tt, exchange_cash, er, ok_d, cancel_d );
		}
	}

	static void ShowProc( _tooltip_exchange_purchase tt, int exchange_cash, ExchangeResource er, Delegate.VoidDelegate ok_d, Delegate.VoidDelegate cancel_d )
	{
		tt.askLabel.text = Localization.instance.Get("text_exchange_purchase_ask");
		// Shows the cash price of the exchange on the OK button.
		tt.okLabel.text =  string.Empty + exchange_cash;
		
		tt.ResetDelegate(ok_d, cancel_d);
		
		// Rebuilds the list as a blank label, then one column for each short resource, then a
		// blank label. Shortfalls are shown as positive numbers, so a coin value of -250 is shown
		// as "250".
		tt.expandPanel.ClearColumns();
        TooltipUtil.AddColumn_Label(tt.expandPanel, string.Empty);
		
		if (er.coin < 0)
			TooltipUtil.AddColumn_NeedCostNoButton(tt.expandPanel, CostValue.Coin, "img_icon_gold", string.Empty + (-1 * er.coin), false);
		
		if (er.supply < 0)
			TooltipUtil.AddColumn_NeedCostNoButton(tt.expandPanel, CostValue.Supply, "img_icon_supply", string.Empty + (-1 * er.supply), false);

		if (er.fuel < 0)
			TooltipUtil.AddColumn_NeedCostNoButton(tt.expandPanel, CostValue.Fuel, "img_icon_fuel", string.Empty + (-1 * er.fuel), false);
		

        TooltipUtil.AddColumn_Label(tt.expandPanel, string.Empty);
		
		// Button positions are set after all the columns have been added.
		tt.InitButtonPos();
	}


	public static void Show(JsonBuildCost build_cost, Delegate.VoidDelegate ok_d, Delegate.VoidDelegate cancel_d = null)
	{
		if (DebugHelper.enableLog) {
			Debug.Log("ExchangePurchase.Show()");
		}
		
		ExchangeResource er = CheckLackResource( build_cost );

		Show(er, ok_d, cancel_d);
		
    }

    /// <summary>
    /// Only positive requirements are compared. For example, 100 coin owned against 300 required
    /// stores -200, and a requirement of 0 leaves the field at 0. The level and fame checks throw
    /// only when logging is enabled; otherwise they do not stop the calculation.
    /// </summary>
    public static ExchangeResource  CheckLackResource( JsonBuildCost _reqs )
    {
        ExchangeResource er = new ExchangeResource(0,0,0);
        
        JsonForce f = Util.RPC.me.force;

		if (f.level < _reqs.level || f.fame_level < _reqs.fame_level)
		{
			if (DebugHelper.enableLog) {
                throw new UnityException();
			}
		}
		

        if (0 < _reqs.coin)
        {
            er.coin = f.coin - _reqs.coin;
        }

        if ( 0 < _reqs.fuel )
        {
            er.fuel = f.fuel -_reqs.fuel;
        }
        
        if (0 < _reqs.supply)
        {
            er.supply = f.supply - _reqs.supply;
        }

        if (0 < _reqs.cash)
        {
            er.cash = f.cash - _reqs.cash;
        }

        er.items = new List<ExchangeItemCount>();

        if (_reqs.items != null && _reqs.items.Length > 0)
        {
            foreach (var item in _reqs.items)
            {
                if (item.kind == "GameItemType")
                {
                    JsonGameItemType gameItem;
                    JsonGameItem userGameItem;

                    // Item types unknown to the metadata are skipped. An owned item counts the
                    // missing amount (owned 2 of 5 gives -3), and an item not owned at all gives
                    // minus the full count.
                    if (Mode.meta.gameItemTypes.TryGetValue(item.id, out gameItem))
                    {
                        if (Mode.me.items.TryGetValue(item.id, out userGameItem))
                        {
                            if (userGameItem.count < item.count)
                            {
                                var ex = new ExchangeItemCount(item, userGameItem.count - item.count);
                                er.items.Add(ex);
                            }
                        }
                        else
                        {
                            var ex = new ExchangeItemCount(item, -1 * item.count);
                            er.items.Add(ex);
                        }
                    }
                }
                else if (item.kind == "AmmoType")
                {
                    if (DebugHelper.enableLog) {
                        throw new UnityException();
                    }
                }
            }
        }


        // items is set to null when nothing is missing, so callers can treat items != null as
        // "some items are missing".
        if (er.items.Count == 0)
        {
            er.items = null;
        }

        return er;
    }
	
	/// <summary>
	/// Returns 0 for a null cost or when every positive requirement is covered. Otherwise it builds
	/// the shortfalls and prices them. Fields that have a surplus are passed on as positive values,
	/// which the pricing step ignores.
	/// </summary>
	public static int CalCash( JsonBuildCost cost )
	{
        if (cost == null) return 0;

		JsonForce f = Util.RPC.me.force;
		
		int needCoin = cost.coin;
		int diffCoin = ( 0 >= needCoin )? 0 : ( f.coin - needCoin );


		int needFuel = cost.fuel;
		int diffFuel = ( 0 >= needFuel )? 0 : ( f.fuel - needFuel );
		
		int needSupply = cost.supply;
		int diffSupply = ( 0 >= needSupply )? 0 : (f.supply - needSupply);

		if (DebugHelper.enableLog) {
			Debug.LogWarning (diffCoin + "," + diffSupply + "," + diffFuel);
		}
		
		if( diffCoin < 0 || diffFuel < 0 || diffSupply < 0 )		// diff == 0 자신 소유 금액으로 구매 가능.
		{
            ExchangeResource er = new ExchangeResource(diffCoin, diffSupply, diffFuel);
			return CalCash(er);
		}

		return 0;
	}
	
	/// <summary>
	/// Adds up, for each negative field, the shortfall divided by that resource's per-cash rate for
	/// the player's level, rounded up separately for each resource. For example, coin -250 at 100
	/// per cash gives ceil(2.5) = 3, fuel -40 at 50 per cash gives ceil(0.8) = 1, for a total of 4.
	/// If no level info is found, the result is -1.
	/// </summary>
	public static int CalCash( ExchangeResource lack )
	{
		if (DebugHelper.enableLog) {
			Debug.LogWarning(lack.coin + "," + lack.supply + "," + lack.fuel);
		}
		
		float cal_each = 0f;
		
		JsonForce f = Util.RPC.me.force;
		JsonLevelInfo lv_info;
		if( Mode.meta.levelInfo.TryGetValue(f.level.ToString(), out lv_info) )
		{
			if( lack.coin < 0 )
			{
				cal_each += Mathf.Ceil( lack.coin * -1 / (float)lv_info.gold_per_cash );
			}
			
			if( lack.fuel < 0 )
			{
				cal_each += Mathf.Ceil( lack.fuel * -1 / (float)lv_info.fuel_per_cash );
			}
			
			if( lack.supply < 0 )
			{
				cal_each += Mathf.Ceil( lack.supply * -1 / (float)lv_info.supply_per_cash );
			}
		}
		else
		{
            cal_each = -1;

            if (DebugHelper.enableLog) {
                throw new UnityException("level info not found");
            }
		}
		
		return (int)cal_each;

	}

	/// <summary>
	/// Checks that level, fame level and cash are met and that the required supply and fuel fit
	/// within the max capacity, not within the current amounts. Coin is not checked here. Items are
	/// checked with Util.HasEnoughItem.
	/// </summary>
	public static bool CheckReq(JsonBuildCost _reqs)
	{
		JsonForce f = Util.RPC.me.force;

		if (f.level < _reqs.level)
		{
			return false;
		}

		if (f.fame_level < _reqs.fame_level)
		{
			return false;
		}

		if (f.cash < _reqs.cash)
		{
			return false;
		}

		if (f.supply_max < _reqs.supply)
		{
			return false;
		}

		if (f.fuel_max < _reqs.fuel)
		{
			return false;
		}

        if (!Util.HasEnoughItem(_reqs.items))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares the current coin, fuel and supply amounts with the cost. Any shortfall means an
    /// exchange would be needed.
    /// </summary>
    public static bool IsLackResource(JsonBuildCost _reqs)
    {
        JsonForce f = Util.RPC.me.force;

        if (f.coin < _reqs.coin)
        {
            return true;
        }

        if (f.fuel < _reqs.fuel)
        {
            return true;
        }

        if (f.supply < _reqs.supply)
        {
            return true;
        }

        return false;
    }
}
