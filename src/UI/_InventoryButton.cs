/*
 * Click handlers for inventory columns: a category tab reloads products, tooltip handlers show
 * product, VIP or unit info, _UseItem decides how a clicked item is consumed, and _PlaceInvenUnit
 * places a stored unit. _UseItem routes on the item's category from the metadata table. Mystery
 * boxes open a box dialog, unit coupons and usable categories pass through a capacity check, and
 * the rest show explanation popups or mix dialogs. Consumption sends a UseVIP or UseItem RPC whose
 * success handler updates the force, the inventory count and the column, then posts a
 * notification. A requested flag blocks a second send from the same column until the reply or the
 * error arrives.
 */
using System.Collections;

using UI;
using UnityEngine;

using Modal = Helper.View.Modal;

namespace UI {

public class _InventoryCategory : ClickHandler<InventoryHandler>
{
	public int mIndex;
	
	protected override IEnumerator OnClickTarget()
	{
		// Waits one frame, then starts the owner's reload coroutine for the category index mIndex.
		yield return null;
		
		StartCoroutine( Owner.UpdateProducts(mIndex) );
	}
}

//============================================================
public class _TooltipInvenItem : ClickTooltipHandler<InventoryHandler>
{
	public JsonGameItemType	gameItemType;
	
	protected override IEnumerator OnClickTarget()
	{			
		// Closes any open tooltip before adding the new one.
		Owner.CloseTooltip();
		
		if(gameItemType != null)
        {
            // VIP items get the VIP tooltip; every other category gets the product tooltip filled
            // from inventory data.
            if (gameItemType.category == "vip")
            {
                _tooltip_vip_info tooltip = Owner.AddVIPTooltip(gameObject);
                tooltip.UpdateVIPInfo(gameItemType, true);
            }
            else
            {
                _tooltip_hq_info tooltip = Owner.AddProductTooltip(gameObject);
                tooltip.UpdateInfoInven(gameItemType);
            }
        }
			
		yield return null;
	}		
}

//============================================================
public class _UseItem : ClickHandler<InventoryHandler>
{
    public JsonGameItem mJsonGameItem;
    public _dialog_column column;

    /// <summary>
    /// Set while a use RPC is pending and cleared by both the success and error handlers, so this
    /// column sends at most one request at a time.
    /// </summary>
    bool requested;

    protected override IEnumerator OnClickTarget()
    {
        yield return null;

        //jitem item_type 으로 게임아이템타입가져오기
        JsonGameItemType itemType;
        // If the item's type is missing from the metadata table, nothing happens.
        if (Mode.meta.gameItemTypes.TryGetValue(mJsonGameItem.item_type, out itemType))
        {
            if (itemType.category == "mystery-box")
            {
                {   //하이레어 box 의 경우
                    // Steel and red boxes are refused while current leadership is already above
                    // its maximum; other mystery boxes open the box dialog directly.
                    if(itemType.id == "steel-box" || itemType.id == "red-box")
                    {
                        if (Mode.abs_me.force.leadership > Mode.abs_me.force.leadership_max)
                        {
                            Modal.ShowSimpleConfirm("text_cannot_open_steel_box_leadership_max");
                            yield break;
                        }
                    }
                }

                Helper.View.PopupMysteryBoxDialog(itemType.id, false, MysteryBoxDialog.RepeatMode.OpenAgain);
            }
			else if(itemType.category == "unit-coupon")
			{
				// target holds one entry per line. Entries that split into exactly two
				// space-separated tokens are read, with the second token used as a unit type id.
				// The first unit whose nationality matches the player's force is chosen, and all
				// other entries are skipped.
				string[] unitTypes = itemType.target.Split('\n');
				JsonUnitType jut = null;
				for(int i = 0; i < unitTypes.Length; i++)
				{
					string[] tokens = unitTypes[i].Split(' ');
					if(tokens.Length == 2)
					{
                        JsonUnitType jsonUnitType = Mode.meta.unitTypes[tokens[1]];
                        if (jsonUnitType.nationality == Mode.abs_me.force.nationality)
                        {
                            jut = Mode.meta.unitTypes[tokens[1]];
                            break;
                        }
                    }
				}

				if(jut != null)
				{
					// The coupon is refused if the unit's leadership would push the total past the
					// cap. For example, 30 + 75 = 105 against a maximum of 100 is refused. When no
					// unit matched the player's nationality, a different refusal is shown.
					int finalLeadership = jut.leadership + Mode.abs_me.force.leadership;
					if(finalLeadership > Mode.abs_me.force.leadership_max)
					{
						Modal.ShowSimpleConfirm("text_cannot_use_unit_coupon_due_to_leadership");
						yield break;
					}
				}
				else
				{
					Modal.ShowSimpleConfirm("text_cannot_use_unit_coupon_due_to_known");
					yield break;
				}

				// Coupons that pass still go through the capacity check, where CanApply always
				// accepts the unit-coupon category.
				CheckCapacityAndUse();
			}
            else if (IsUsableItem(mJsonGameItem) == false)
            {
                // Items that cannot be used from here are never consumed. The item id is tested
                // for keyword substrings in this order, so an id containing several keywords gets
                // the first match's message or dialog.
                if (mJsonGameItem.id.IndexOf("remove-medal") >= 0)
                    Modal.ShowSimpleConfirm("text_remove_medal_use_desc");
                else if (mJsonGameItem.id.IndexOf( "remove-aide-medal") >= 0)
                    Modal.ShowSimpleConfirm("text_remove_aide_medal_use_desc");
                else if (mJsonGameItem.id.IndexOf("buy-medal") >= 0)
                    Modal.ShowSimpleConfirm("text_buy_medal_use_desc");
                else if (mJsonGameItem.id.IndexOf("demote") >= 0)
                    Modal.ShowSimpleConfirm("text_buy_demote_use_desc");
                else if (mJsonGameItem.id.IndexOf("mine-detector") >= 0)
                    Modal.ShowSimpleConfirm("text_battle_deploy_use_desc");
                else if (mJsonGameItem.id.IndexOf("dynamite") >= 0)
                    Modal.ShowSimpleConfirm("text_battle_deploy_pvp_use_desc");
                else if (mJsonGameItem.id.IndexOf("hardtack") >= 0)
                    Modal.ShowSimpleConfirm("text_upgrade_medal_use_desc");
                else if (mJsonGameItem.id.IndexOf("remove-hiding") >= 0)
                    Modal.ShowSimpleConfirm("text_remove_hiding_use_desc");
                else if (mJsonGameItem.id.IndexOf("victory-medal") >= 0)
                    Helper.View.PopupMedalShoppingDialog();
                else if (Util.IsBlueprint(mJsonGameItem.id))
                {
                    Helper.View.PopupMedalExchange(mJsonGameItem);
				}
				else if (itemType.category == "obstacle")
				{
					// Obstacles open the mix dialog only when the obstacle-mix feature is on and
					// the item is mixable; otherwise they show an explanation.
					bool canMix = ContentsConfig.enable_obstacle_mix && Util.IsMixableInventoryItem(mJsonGameItem);
					if (canMix == true)
						Modal.ShowItemMixDialog(mJsonGameItem);
					else
						Modal.ShowSimpleConfirm("text_combat_obstacle_use_desc");
				}
				else if (itemType.category == "training-part")
				{
					Modal.ShowTrainingItemMixDialog(mJsonGameItem);
				}
				else if (ContentsConfig.enable_item_mix && !string.IsNullOrEmpty(itemType.mix_target))
				{
					Modal.ShowItemMixDialog(mJsonGameItem);
				}
				else if (itemType.category == "blueprint")
				{
					Util.AddHelpPanel("help_blueprint-inventory_title", "help_blueprint-inventory_desc", column.ProductImage.nsprite);
				}
				else if (itemType.category == "training-part")
				{
					Util.AddHelpPanel("help_training-part-inventory_title", "help_training-part-inventory_desc", column.ProductImage.nsprite);
				}
				else
				{
					Modal.ShowSimpleConfirm("text_cannot_use_in_inventory");
				}
			}
            else
            {
				// Usable categories go through the capacity check before they are consumed.
				CheckCapacityAndUse();
			}
        }
    }

    /// <summary>
    /// Consumes the column's item with one RPC. It is called from CheckCapacityAndUse, either
    /// directly or from a confirmation popup's accept callback.
    /// </summary>
    private void UseItem()
    {
        //컬럼을 바로 사용할 수 없으면 여기서 팝업을 띄워주고 return
        if (!column.buttonActive)
        {
            column.ClickTooltip();
            return;
        }

        if (mJsonGameItem == null)
        {
            if (DebugHelper.enableLog)
                UnityEngine.Debug.Log("[Error] mJsonGameItem is null");
            return;
        }

        // Clicks made while an earlier request is pending are ignored.
        if (!requested)
        {
            requested = true;

            JsonGameItemType itemType;
            bool bIsVipItem = false;
            // Only the vip category selects the UseVIP request. Every other category, including a
            // type missing from metadata, uses UseItem.
            if (Mode.meta.gameItemTypes.TryGetValue(mJsonGameItem.item_type, out itemType) == true)
            {
                if (itemType.category == "vip")
                {
                    bIsVipItem = true;
                }
            }

            if(bIsVipItem == true)
            {
                UseVIP reqUseVIP = new UseVIP(mJsonGameItem.id);

                Util.RPC_Send(reqUseVIP,
                    new RPCHandlers(
                        new Delegate.MyOKHandler((req, client) =>
                        {
                            UseVIP use = (UseVIP)req;
							Helper.Net.update_force(use.response.force);
                            
                            int remainingCount = use.response.item.count;

							// The server's remaining count is authoritative. At zero the item
							// leaves the player's inventory, its column is destroyed and the list
							// is repositioned. Otherwise the local count takes the server value
							// and the column redraws. UI errors are only logged, so the
							// notification and the flag reset still run.
							if (remainingCount == 0)
							{
								Mode.Player.inventoryItems.Remove(mJsonGameItem.id);

                                try
                                {
                                    Object.Destroy(column.gameObject);
                                    Owner.RepositionLater();
                                }
                                catch (System.Exception exp)
                                {
                                    if (DebugHelper.enableLog)
                                        UnityEngine.Debug.LogWarning(exp);
                                }
                            }
							else
							{
								mJsonGameItem.count = remainingCount;
                                try
                                {
                                    Owner.RefreshColumn(column);
                                }
                                catch (System.Exception exp)
                                {
                                    if (DebugHelper.enableLog)
                                        UnityEngine.Debug.LogWarning(exp);
                                }
                            }

                            // After a VIP item is used, the cached VIP data is cleared before the
                            // notification.
                            UIHelper.ResetVIPCache();
                            JsonGameItemType enumType = Mode.meta.gameItemTypes[mJsonGameItem.item_type];
                            string title = LangConf.GetText("text_notification_use_item");
							string text = string.Format(LangConf.GetText("text_notification_inventory_item_use_desc"), enumType.name);
							Util.AddNotification(title, text);
                            // Resetting the flag only after the reply is handled lets this column
                            // send again.
                            requested = false;
                        }),
                        new Delegate.MyErrorHandler((req, client) =>
                        {
                            // On error only the flag is reset; the item count and column stay as
                            // they were.
                            requested = false;
                        })
                    )
                );
            }
            else
            {
                UseItem reqUse = new UseItem(mJsonGameItem.id);

                Util.RPC_Send(reqUse,
                    new RPCHandlers(
                        new Delegate.MyOKHandler((req, client) =>
                        {
                            UseItem use = (UseItem)req;
                            Helper.Net.update_force(use.response.force);
                            // Rewards are applied only when WarcloudApp.BC exists, because its UI
                            // menu is passed to update_reward.
                            if(WarcloudApp.BC != null) 
                                Helper.Net.update_reward(use.response.reward, WarcloudApp.BC.UI.Menu);

                            int remainingCount = use.response.item.count;

                            if (remainingCount == 0)
                            {
                                Mode.Player.inventoryItems.Remove(mJsonGameItem.id);

                                try
                                {
                                    Object.Destroy(column.gameObject);
                                    Owner.RepositionLater();
                                }
                                catch (System.Exception exp)
                                {
                                    if (DebugHelper.enableLog)
                                        UnityEngine.Debug.LogWarning(exp);
                                }
                            }
                            else
							{
								mJsonGameItem.count = remainingCount;
                                try
                                {
                                	Owner.RefreshColumn(column);
                                }
                                catch (System.Exception exp)
                                {
                                    if (DebugHelper.enableLog)
                                        UnityEngine.Debug.LogWarning(exp);
                                }
                            }

                            JsonGameItemType enumType = Mode.meta.gameItemTypes[mJsonGameItem.item_type];
                            string title = LangConf.GetText("text_notification_use_item");
							string text = string.Format(LangConf.GetText("text_notification_inventory_item_use_desc"), enumType.name);
							Util.AddNotification(title, text);
                            requested = false;
                        }),
                        new Delegate.MyErrorHandler((req, client) =>
                        {
                            requested = false;
                        })
                    )
                );
            }
        }
    }

    /// <summary>
    /// Static variant for callers without a column. It chooses the request the same way and updates
    /// the inventory count or removes the item. It refreshes no column, does not reset the VIP
    /// cache, has no duplicate-send guard and ignores errors.
    /// </summary>
    public static void UseItem(JsonGameItem _jitem)
    {
        if (_jitem == null)
        {
            if (DebugHelper.enableLog)
                UnityEngine.Debug.Log("[Error] mJsonGameItem is null");
            return;
        }

        JsonGameItemType itemType;
        bool bIsVipItem = false;
        if (Mode.meta.gameItemTypes.TryGetValue(_jitem.item_type, out itemType) == true)
        {
            if (itemType.category == "vip")
            {
                bIsVipItem = true;
            }
        }

        if (bIsVipItem == true)
        {
            UseVIP reqUseVIP = new UseVIP(_jitem.id);

            Util.RPC_Send(reqUseVIP,
                new RPCHandlers(
                    new Delegate.MyOKHandler((req, client) =>
                    {
                        UseVIP use = (UseVIP)req;
                        Helper.Net.update_force(use.response.force);

                        int remainingCount = use.response.item.count;

                        if (remainingCount == 0)
                        {
                            Mode.Player.inventoryItems.Remove(_jitem.id);
                        }
                        else
                        {
                            _jitem.count = remainingCount;
                        }

                        JsonGameItemType enumType = Mode.meta.gameItemTypes[_jitem.item_type];
                        string title = LangConf.GetText("text_notification_use_item");
                        string text = string.Format(LangConf.GetText("text_notification_inventory_item_use_desc"), enumType.name);
                        Util.AddNotification(title, text);
                    }),
                    new Delegate.MyErrorHandler((req, client) =>
                    {
                    })
                )
            );
        }
        else
        {
            UseItem reqUse = new UseItem(_jitem.id);

            Util.RPC_Send(reqUse,
                new RPCHandlers(
                    new Delegate.MyOKHandler((req, client) =>
                    {
                        UseItem use = (UseItem)req;
                        Helper.Net.update_force(use.response.force);
                        if (WarcloudApp.BC != null)
                            Helper.Net.update_reward(use.response.reward, WarcloudApp.BC.UI.Menu);

                        int remainingCount = use.response.item.count;

                        if (remainingCount == 0)
                        {
                            Mode.Player.inventoryItems.Remove(_jitem.id);
                        }
                        else
                        {
                            _jitem.count = remainingCount;
                        }

                        JsonGameItemType enumType = Mode.meta.gameItemTypes[_jitem.item_type];
                        string title = LangConf.GetText("text_notification_use_item");
                        string text = string.Format(LangConf.GetText("text_notification_inventory_item_use_desc"), enumType.name);
                        Util.AddNotification(title, text);
                    }),
                    new Delegate.MyErrorHandler((req, client) =>
                    {
                    })
                )
            );
        }
    }
    /// <summary>
    /// Only supply, fuel and energy count as instant-use; the static CheckCapacityAndUse consumes
    /// nothing outside these categories.
    /// </summary>
    public static bool IsInstantUseItem( JsonGameItem _jitem)
    {
        JsonGameItemType itemType = Mode.meta.gameItemTypes[_jitem.item_type];

        //인벤토리에서 인스턴트 사용 가능한 아이템
        // * 보급기
        // * 부식비
        // * 연료

        if ("supply" == itemType.category || "fuel" == itemType.category || "energy" == itemType.category)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Categories that can be consumed from the inventory. OnClickTarget sends every other category
    /// (except mystery boxes and unit coupons, handled earlier) to explanation popups or mix
    /// dialogs.
    /// </summary>
    public static bool IsUsableItem(JsonGameItem _jitem)
    {
        JsonGameItemType itemType = Mode.meta.gameItemTypes[_jitem.item_type];

        //인벤토리에서 사용가능한 아이템
        // * 보급기
        // * 부식비
        // * 방어
        // * 코인
        // * 캐쉬
        // * 에너지
        // * 연료
        // * 하이레어 상자
        // * VIP

        if ("supply" == itemType.category || "fuel" == itemType.category || "energy" == itemType.category 
            || "shield" == itemType.category || "coin" == itemType.category || "cash" == itemType.category 
            || "energy" == itemType.category || "mystery-box" == itemType.category || "vip" == itemType.category)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks a single item of the given type against the player's force.
    /// </summary>
    public static bool CanApply( JsonGameItem _jitem, out bool isFull)
    {
        JsonGameItemType itemType = Mode.meta.gameItemTypes[_jitem.item_type];
        return CanApply(itemType, 1, out isFull);        
    }

    /// <summary>
    /// Tells whether count items of jtype fit. Supply, fuel, energy and coin are measured against
    /// their caps by CheckApply. Shield, vip, cash and unit-coupon always pass, and any other
    /// category returns false. isFull is set only by the capped categories and forces a false
    /// result.
    /// </summary>
    public static bool CanApply( JsonGameItemType jtype , int count, out bool isFull )
    {
        isFull = false;
        bool f = false;

        JsonForce jf = Mode.abs_me.force;
        
        if ("supply" == jtype.category)
        {
            f = CheckApply(jf.supply, jf.supply_max, jtype.arg , count, out isFull);
        }
        else if ("fuel" == jtype.category)
        {
            f = CheckApply(jf.fuel, jf.fuel_max, jtype.arg , count , out isFull);
        }
        else if ("energy" == jtype.category)
        {
            f = CheckApply(jf.energy.current, jf.energy.max, jtype.arg , count, out isFull);
        }
        else if("shield" == jtype.category)
        {
            f = true;
        }
        else if ("vip" == jtype.category)
        {
			f = true;
        }
        else if ("coin" == jtype.category)
        {
            f = CheckApply(jf.coin, Util_ServerValue.GetCoinMax(), jtype.arg, count, out isFull);
        }
        else if ("cash" == jtype.category)
        {
            f = true;
        }
        else if ("unit-coupon" == jtype.category)
        {
            f = true;   // 체크를 위해 tooltip에서 인벤가능 판단으로 리턴값을 true로 준다.
        }
            
        if( isFull)
        {
            return false;
        }
        return f;
    }

    /// <summary>
    /// isFull is true when the resource is already at or over its cap. typeArg is either a
    /// percentage of the cap or a flat amount multiplied by count; a percentage ignores count. For
    /// example, with cur 900 and max 1000, arg "50" and count 2 add 100, reaching exactly 1000,
    /// which fits; "20%" adds 200 and does not fit.
    /// </summary>
    public static bool CheckApply(int curValue, int maxValue, string typeArg, int count , out bool isFull)
    {
        isFull = maxValue <= curValue;

        int rest = 0;
        
        int per = typeArg.IndexOf('%');
        if (per > 0)
        {
            //% 수식이 있는 경우
            int value = int.Parse(typeArg.Substring(0, per));   //'%' 를 제거한 숫자
            // Integer division rounds down: a max of 999 at "10%" gives 99.
            rest = maxValue * value / 100;
        }
        else
        {
            rest = int.Parse(typeArg);
            rest = rest * count;
        }

        bool positive = curValue + rest <= maxValue;

        return positive;
    }

    /// <summary>
    /// Icon sprite name and prefix for capacity popups. Categories other than supply, fuel and
    /// energy get empty strings.
    /// </summary>
    public static void GetIconInfo(JsonGameItem _jitem, out string icon_name, out string icon_prefix)
    {        
        JsonGameItemType itemType = Mode.meta.gameItemTypes[_jitem.item_type];

        if ("supply" == itemType.category)
        {
            icon_name = "img_icon_supply";
            icon_prefix = "supply";
        }
        else if ("fuel" == itemType.category)
        {
            icon_name = "img_icon_fuel";
            icon_prefix = "fuel";
        }
        else if ("energy" == itemType.category)
        {
            icon_name = "icon_energy";
            icon_prefix = "energy";
        }
        else
        {
            icon_name = string.Empty;
            icon_prefix = string.Empty;
        }
    }

    /// <summary>
    /// Items that fit ask for confirmation where needed and then call UseItem; items that do not
    /// fit show capacity popups, some of which still allow use.
    /// </summary>
    void CheckCapacityAndUse()
    {
		bool isFull = false;//장교 경험치 가득 찬 경우 true 판정이 되어 갖고 있다. 여기서는 가득 차도 버튼이 활성화 되어 있으면 팝업을 표시하도록 한다.
		
		if(CanApply( mJsonGameItem ,out isFull ) == true)
        {
            JsonGameItemType enumType = Mode.meta.gameItemTypes[mJsonGameItem.item_type];
            if(enumType.category == "shield")
            {
                // The shield arg is hours converted to seconds, so "8" gives 28800, which is
                // formatted into the confirmation text.
                int restTime = int.Parse(enumType.arg) * 60 * 60;
                string text = string.Format(Localization.instance.Get("AskUseDefconItem"), Util.GetTimeString(restTime));
                Modal.ShowSimpleAsk(text, "defcon", "shield", () => { UseItem(); }, () => { });
            }
            else if (enumType.category == "vip")
            {
                // When HasVIPBonusAvailable is true, using the same VIP type is refused, a better
                // grade asks before replacing, and any other grade is refused. When it is false,
                // the item is used directly.
                bool bCanSelect = UIHelper.HasVIPBonusAvailable();
                if(bCanSelect == true)
                {
                    if(Mode.abs_me != null && Mode.abs_me.force != null && Mode.abs_me.force.vip_item == mJsonGameItem.item_type)
                    {
                        Modal.ShowSimpleConfirm("text_vip_use_in_already_same_vip_mode");
                    }
                    else if(UIHelper.IsBetterVIPGrade(mJsonGameItem.item_type) == true)
                    {
                        Modal.ShowSimpleAsk("text_ask_vip_use_in_already_vip_mode", "vip_text", "vip", () => { UseItem(); }, () => { });
                    }
                    else
                    {
                        Modal.ShowSimpleConfirm("text_vip_use_in_already_better_vip_mode");
                    }

                }
                else
                {
                    UseItem();
                }
            }
            else
            {
                // 보급품/연료/탄약은 기지의 capacity를 넘어서지 않는 범위에서 사용한다.
                UseItem();
            }
        }
        else
        {
            string icon_name, icon_prefix;
            GetIconInfo( mJsonGameItem ,out icon_name, out icon_prefix);

            JsonGameItemType enumType = null;
            // This lookup is keyed by the item's id. Only when it finds an energy type does this
            // branch decide the outcome: a full resource shows a notice and anything else is used.
            Mode.meta.gameItemTypes.TryGetValue(mJsonGameItem.id, out enumType);
            if (enumType != null)
            {
                if("energy" == enumType.category)
                {
					if(isFull)
					{
						Modal.ShowSimpleAsk("text_tooltip_column_notice_inventory_resfull", icon_name, icon_prefix , null, null);
					}
					else
					{
						UseItem();
					}
					return;
                }
            }

			// When the resource is not already full and the server config enables it, the player
			// may use the item past the cap after confirming.
			if(isFull == false && Util_ServerValue.IsEnableConfig("enable_use_over_capacity_resource", false ))
			{
				//이아이템은 초과한도 남아있을 때도 그냥 사용만 가능하다. ex)스틸 뽑기 상품 연료 400 보급품 400
                Modal.ShowSimpleAsk("text_over_capacity_ask_use_resource", icon_name, icon_prefix, () => { UseItem(); }, () => { });
				return;
			}

            // Otherwise a client flag chooses between allowing use after a warning and showing a
            // notice that has no accept action.
            if (ContentsConfig.enableUseFullResource)
			{
				//풀차지 상태에서도 사용이 가능
				Modal.ShowSimpleAsk( "text_over_capacity_attention_but_use", icon_name, icon_prefix, () => { UseItem(); }, () => { });
			}
			else
			{
				//나머지는 한도가 넘치면 알림 메세지만 띄워준다.
				Modal.ShowSimpleAsk("text_over_capacity_attention", icon_name, icon_prefix, null, null);
			}
        }
    }

    /// <summary>
    /// Static path for callers without a column. Only instant-use categories that fit are consumed
    /// and return true; anything else returns false without showing a popup.
    /// </summary>
    public static bool CheckCapacityAndUse(JsonGameItem _jitem)
    {
        bool isFull = false;//장교 경험치 가득 찬 경우 true 판정이 되어 갖고 있다. 여기서는 가득 차도 버튼이 활성화 되어 있으면 팝업을 표시하도록 한다.

        if (IsInstantUseItem(_jitem) == true && CanApply(_jitem, out isFull) == true)
        {
            UseItem(_jitem);
            return true;
        }

        return false;
    }
}

//============================================================
public class _TooltipInvenUnit : ClickTooltipHandler<InventoryHandler>
{
	public JsonUnit	jsonUnit;
	
	protected override IEnumerator OnClickTarget()
	{			
		// The tooltip is added even when jsonUnit is null, but it is filled only when a unit is
		// set.
		_tooltip_unit_info tooltip = Owner.AddUnitTooltip(gameObject);
		if(jsonUnit != null)
		{
			tooltip.UpdateInfoInven(jsonUnit);
		}

		yield return null;
	}
}

//============================================================
public class _PlaceInvenUnit : ClickHandler<InventoryHandler>
{
	public JsonUnit jsonUnit;
    public JsonGameItem jsonGameItem;
    public _dialog_column column;
	
	bool requested;

	protected override IEnumerator OnClickTarget()
    {
    	// An inactive column shows its tooltip instead of placing the unit.
    	if(!column.buttonActive)
		{
			column.ClickTooltip();
		}
		else
		{
			if(!requested)
			{
				// Skips when UnitControl already has a pending placement for this unit id; the
				// requested flag also stops this column from sending twice.
				if(UnitControl.IsRequestedPlaceUnit(jsonUnit.id) == true)
				{
					yield break;
				}

				//유닛을 생산한다는 rpc를 날림.
				requested = true;

                UnitControl.Request_PlaceUnit(jsonUnit, jsonGameItem);

                // The column is destroyed and the owner's owning dialog is closed right after the
                // request is sent, without waiting for a reply.
                Object.Destroy(column.gameObject);
                Owner.Owner.CloseDialog();  // InventoryUnitDialog
            }

			yield return null;
		}
    }
}

//============================================================
}
