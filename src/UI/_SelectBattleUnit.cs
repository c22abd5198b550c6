/*
 * One row of the battle unit list. A click first checks the column, then picks deploy, heal or
 * revive by hp. The heal and revive offers call back into Request_HealUnit or Request_ReviveUnit,
 * which send the request to the server. When the server answers, mUnit is replaced with the unit
 * it returns, and the list row is refreshed with it.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A unit in the battle unit list. A healthy unit goes onto the field at once; a wounded one
    /// offers a heal or a deploy as it is, and a dead one a revive.
    /// </summary>
    public class _SelectBattleUnit : ClickHandler<BattleUnitHandler>
    {
        public _dialog_column column;
        public JsonUnit mUnit;

        /// <summary>
        /// Set while a heal or revive request is on its way, and cleared by either answer. While it
        /// is set, clicks and new requests do nothing, so one row never has two requests in flight.
        /// </summary>
        bool requested;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("SelectBattleUnit");
            if (column != null && column.buttonActive == false)
            {
                column.ClickTooltip();
                yield break;
            }
            if (mUnit == null || requested)
            {
                yield break;
            }

            // The full-hp test comes first: hp 100 of 100 deploys, 40 of 100 offers a heal, and 0
            // offers a revive. A unit with hp 0 and hp_max 0 also deploys, and the editor deploys
            // any unit.
            if (DebugConfig.isBattleEditor || mUnit.hp >= mUnit.hp_max)
            {
                DeployUnit();
            }
            else if (mUnit.hp <= 0)
            {
                UI.TooltipHelper.DeployUnitCommand.ShowRevive(this);
            }
            else
            {
                UI.TooltipHelper.DeployUnitCommand.ShowHeal(this);
            }
            yield return null;
        }

        public void DeployUnit()
        {
            Owner.CreateUnit(mUnit, null);
        }

        /// <summary>
        /// In the battle editor, puts another unit of this kind on the first free place on the side
        /// of fu.
        /// </summary>
        public void DeployDuplicateUnitForBattleEditor(FieldUnit fu)
        {
            WarcloudBattlefield bf = WarcloudApp.BF.CoreScript;
            // If that side has no free place of the unit's size, nothing is placed.
            FieldUnit emptyFU = bf.GetEmptyBorder(fu.bunit.Type.size_, fu.isLeftArea);
            if (emptyFU != null)
            {
                Owner.CreateUnit(mUnit, emptyFU, false);
            }
        }

        public void Request_HealUnit(ExchangeResource lackResource)
        {
            // A unit already at full hp sends nothing.
            if (requested || mUnit.hp >= mUnit.hp_max)
                return;

            requested = true;
            // The cash that covers the missing resources goes with the request.
            int cash = ExchangePurchase.CalCash(lackResource);
            HealUnit req = new HealUnit(mUnit.id, cash);
            Util.RPC_Send(req, new RPCHandlers(
                delegate (object _req, RPCClient client)
                {
                    HealUnit res = (HealUnit)_req;
                    try
                    {
                        Helper.Net.update_force(client.me.force);
                        Helper.Net.update_unit(res.response.unit);
                        Helper.Net.update_inventory_item(res.response.item);
                        // The server's unit replaces the row's record, so the next click tests the
                        // healed hp.
                        mUnit = res.response.unit;
                        Owner.RefreshUnit(mUnit);
                    }
                    catch (System.Exception e)
                    {
                        if (DebugHelper.enableLog)
                            Debug.LogWarning(e);
                    }
                    // This runs even if an update above threw, so the row is never left locked.
                    requested = false;
                },
                delegate (object _req1, RPCClient client1)
                {
                    requested = false;
                }
            ));
        }

        public void Request_ReviveUnit(bool useItem, ExchangeResource lackResource)
        {
            // Only a dead unit can be revived.
            if (requested || mUnit.hp > 0)
                return;

            requested = true;
            int cashPrice = ExchangePurchase.CalCash(lackResource);
            ReviveUnit req = new ReviveUnit(mUnit.id, useItem, cashPrice);
            Util.RPC_Send(req, new RPCHandlers(
                delegate (object _req, RPCClient client)
                {
                    ReviveUnit res = (ReviveUnit)_req;
                    try
                    {
                        Helper.Net.update_force(client.me.force);
                        Helper.Net.update_unit(res.response.unit);
                        mUnit = res.response.unit;
                        Owner.RefreshUnit(mUnit);
                    }
                    catch (System.Exception e)
                    {
                        if (DebugHelper.enableLog)
                            Debug.LogWarning(e);
                    }
                    requested = false;
                },
                delegate (object _req1, RPCClient client1)
                {
                    requested = false;
                }
            ));
        }
    }
}
