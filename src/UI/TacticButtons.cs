/*
 * Click handlers for the tactic dialog and inventory item rows. During the first tutorial battle,
 * category clicks are filtered; after that they reload products unless a tactic is being selected
 * or a request is pending. Tooltip clicks open tactic or item info. Use-item clicks check the
 * item's category and the force capacity, then send one UseItem request at a time. From the
 * response they update the force, the rewards, the item count and its column. The generic bases
 * take any dialog handler, and the Tactic subclasses bind them to TacticHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace UI
{
    public class _TacticCategory : ClickHandler<TacticHandler>
    {
        public int mIndex;
        protected override IEnumerator OnClickTarget()
        {
            // In the first tutorial battle only the category the current tag asks for goes
            // through: index 0 for a "manual" tactic tag and index 1 for an "air-support" one. Any
            // other click is only reported to the tutorial as "category#" plus the index, and the
            // coroutine stops here.
            if (ContentsConfig.firstTutorialBattle)
            {
                string[] objTag = TutorialHelper.instance.GetObjectTag();
                if (objTag[0].Contains("tactic"))
                {
                    if (objTag[0].Contains("manual"))
                    {
                        if (mIndex != 0)
                        {
                            TutorialHelper.instance.OnlyCheckTarget("click", "category#" + mIndex);
                            yield break;
                        }
                    }
                    else if (objTag[0].Contains("air-support"))
                    {
                        if (mIndex != 1)
                        {
                            TutorialHelper.instance.OnlyCheckTarget("click", "category#" + mIndex);
                            yield break;
                        }
                    }
                    else
                    {
                        TutorialHelper.instance.OnlyCheckTarget("click", "category#" + mIndex);
                        yield break;
                    }
                }
                else
                {
                    TutorialHelper.instance.OnlyCheckTarget("click", "category#" + mIndex);
                    yield break;
                }
            }
            Owner.CheckSlideUp();
            Util.PushActionHistory("TacticCategory");
            // Products reload only when no tactic is being selected and no request is waiting;
            // CheckSlideUp and the action history run either way.
            if (Owner.isSelectTactic == false && Owner.isRequest == false)
                StartCoroutine(Owner.UpdateProducts(mIndex));
            yield return null;
        }
    }

    public class _TooltipTactic : ClickTooltipHandler<TacticHandler>
    {
        public JsonTacticType tacticType;
        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("TacticTooltip");
            // A tooltip of another kind is closed first, so the tactic tooltip replaces it.
            if (Owner.tooltip != null && Owner.tooltip.GetComponent<_tooltip_tactic_info>() == null)
                Owner.CloseTooltip();
            _tooltip_tactic_info ctoltip = Owner.AddTacticTooltip(gameObject);
            if (tacticType != null)
            {
                ctoltip.UpdateInfo(tacticType);
            }
            yield return null;
         }
    }

    public class _TooltipInvenItemForTacticBase<T> : ClickTooltipHandler<T> where T : DialogHandlerBase
    {
        public JsonGameItemType gameItemType;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("TacticInvenItem");
            _tooltip_hq_info info = Owner.AddProductTooltip(gameObject);
            if (gameItemType != null)
            {
                info.UpdateInfoInven(gameItemType);
            }
            yield return null;
        }
    }

    public class _TooltipInvenItemForTactic : _TooltipInvenItemForTacticBase<TacticHandler>
    {
    }

    public class _UseItemForTacticBase<T> : ClickHandler<T> where T : DialogHandlerBase
    {
        public JsonGameItem mJsonGameItem;
        public _dialog_column column;

        /// <summary>
        /// Blocks a second UseItem request while one is in flight; both response handlers clear it.
        /// </summary>
        bool requested = false;

        /// <summary>
        /// Subclasses return true to skip the category check in IsUsableItem.
        /// </summary>
        public virtual bool IsAlwaysUsable() { return false; }

        protected override IEnumerator OnClickTarget()
        {
            yield return null;

            Util.PushActionHistory("TacticUseItem");
            if (!IsUsableItem(mJsonGameItem))
            {
                Helper.View.Modal.ShowSimpleConfirm("text_cannot_use_in_inventory", null);
                yield break;
            }

            CheckCapacityAndUse();
        }

        public bool IsUsableItem(JsonGameItem _jitem)
        {
            if (IsAlwaysUsable()) return true;

            // The item's type must be present in Mode.meta.gameItemTypes.
            JsonGameItemType gameItemType = Mode.meta.gameItemTypes[_jitem.item_type];
            // With tactic_require_supply set, only supply items are usable; otherwise only energy
            // items are. For example, an energy item under the supply setting gets the cannot-use
            // message.
            if (ContentsConfig.tactic_require_supply)
            {
                if ("supply" == gameItemType.category)
                {
                    return true;
                }
            }
            else
            {
                if ("energy" == gameItemType.category)
                {
                    return true;
                }
            }
            return false;
        }

        private void UseItem()
        {
            // An inactive button opens the column tooltip instead of using the item.
            if (column.buttonActive == false)
            {
                column.ClickTooltip();
                return;
            }
            if (mJsonGameItem == null)
            {
                if (DebugHelper.enableLog)
                    Debug.Log("[Error] mJsonGameItem is null"); 
                return;
            }

            if (requested == false)
            {
                requested = true;
                UseItem request = new UseItem(mJsonGameItem.id);
                Util.RPC_Send(request, new RPCHandlers(OnRequestUseItemOk, OnRequestUseItemError));
            }
        }

        private void CheckCapacityAndUse()
        {
            bool bOverCapacity;
            // An applicable item is used at once. When it is not applicable and over capacity, the
            // tooltip opens. Otherwise an ask popup names the force's supply_max or energy max and
            // shows the item's icon, and UseItem runs only on confirm.
            bool applicable = _UseItem.CanApply(mJsonGameItem, out bOverCapacity);
            if (applicable == true)
            {
                this.UseItem();
                return;
            }

            if (bOverCapacity)
            {
                column.ClickTooltip();
            }
            else
            {
                string iconName;
                string iconType;
                _UseItem.GetIconInfo(mJsonGameItem,out iconName, out iconType);

                string msg;
                if (ContentsConfig.tactic_require_supply)
                    msg = string.Format(LangConf.GetText("text_over_capacity_ask_use_supply"), Mode.abs_me.force.supply_max.ToString());
                else
                    msg = string.Format(LangConf.GetText("text_over_capacity_ask_use_energy"), Mode.abs_me.force.energy.max.ToString());

                Helper.View.Modal.ShowSimpleAsk(msg,
                                                iconName, iconType,
                                                () => { UseItem(); }, () => { /* none */ });
            }
        }

        void OnRequestUseItemOk(object req, RPCClient client)
        {
            UseItem useitem = (UseItem)req;

            // The force updates first; rewards go to the menu only when WarcloudApp.BC exists.
            Helper.Net.update_force(useitem.response.force);
            if (WarcloudApp.BC != null)
                Helper.Net.update_reward(useitem.response.reward, WarcloudApp.BC.UI.Menu);
            int resultItemCount = useitem.response.item.count;
            // A count of 0 means the last one was used: the item leaves the inventory and its
            // column is destroyed. The owner is asked to reposition, and DontRequireReceiver makes
            // that a no-op when it lacks the method.
            if (resultItemCount == 0)
            {
                Mode.Player.inventoryItems.Remove(mJsonGameItem.id);
                try
                {
                    Object.Destroy(column.gameObject);
                    Owner.SendMessage("RepositionLater", SendMessageOptions.DontRequireReceiver); //토탈화면일 경우에만 처리되게 ^^
                }
                catch (System.Exception ex)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(ex);
                }
            }
            else
            {
                // Otherwise the local item takes the server's count, and the owner redraws this
                // column if it has RefreshColumn.
                mJsonGameItem.count = resultItemCount;
                try
                {
                    Owner.SendMessage("RefreshColumn", column, SendMessageOptions.DontRequireReceiver); 
                }
                catch (System.Exception ex)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(ex);
                }
            }
            // Cleared only after the response is applied, so clicks during the request send
            // nothing.
            requested = false;
        }

        void OnRequestUseItemError(object req, RPCClient client)
        {
            // On error the flag clears without touching the item, so the player can try again.
            requested = false;
        }
    }

    public class _UseItemForTactic : _UseItemForTacticBase<TacticHandler>
    {
    }
}
