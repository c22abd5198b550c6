/*
 * Mixes an item on the server, with an amount of cash to exchange. It replaces the force, stores
 * the returned item under its id, updates the inventory view, passes the reward to the client and
 * runs events. After that it reports the exchanged cash with the item type's name to statistics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

using Billing;
public class MixItem : RPCRequest
{
    public Response         response = null;
    public string           itemID;
    public int              exchange_cash;
    public MixItem(string itemID, int ex_cash)
    {
        this.itemID = itemID;
        this.exchange_cash = ex_cash;
        uri = "/api/mix-item";
        param["id"] = itemID;
        // The cash amount is sent as a decimal string.
        param["exchange_cash"] = ex_cash.ToString();
    }
    

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        Helper.Net.update_force(client.me.force, response.force);
        client.me.items.update(response.item.id, response.item);
        Helper.Net.update_inventory_item(response.item);
        client.OnReward(response.reward);
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        JsonGameItemType type;
        // The statistics event is sent only when the item type is found in metadata; otherwise
        // nothing is reported.
        if(Mode.meta.gameItemTypes.TryGetValue(response.item.item_type, out type))
        {
            StatisticsHelper.SendExchangeCashEvent(this.exchange_cash, "MixItem " + type.name);
        }
    }

    public class Response
    {
        public JsonForce       force;
        public JsonGameItem     item;
        public JsonRewardType  reward;
        public JsonEvent[]     events;
    }
}
