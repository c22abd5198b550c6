/*
 * Credits a purchase order. HandleResponse swaps in the new force and account, opens the VIP popup
 * if Util_ServerValue.vip_level changed across that swap, and runs events. It then reports the
 * purchase to statistics with the cash gained and the product id.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

public class PurchaseGoogle : RPCRequest
{
    public Response response;
    
    public PurchaseGoogle( string order_id )
        : base()
    {
        uri = "/api/purchase-google";
        param["order_id"] = order_id;
    }
    
    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }
    
    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        // Cash is read before force is replaced, because the difference between the two is the
        // amount reported below.
        int prevCash = client.me.force.cash;
        
        client.me.force = response.force;
        
        int currCash = response.force.cash;
        
        // The level is read before the account assignment and again after it, and differing
        // strings trigger PopupVipInfo.
        string prev_level = Util_ServerValue.vip_level;
        if (response != null
            && response.account != null)
        {
            client.me.account = response.account;
        }
        
        string curr_level = Util_ServerValue.vip_level;
        
        if (curr_level != prev_level)
        {
            Helper.View.PopupVipInfo();
        }
        
        // event 용
        if (response != null
            && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }

        // Example: cash of 100 before and 250 after gives a price of "150".
        string price = string.Empty + (currCash - prevCash);
        string name = string.Empty;
        
        JsonOrder jo = response.orders[0];

        // Looks up the local billing order by the first returned order's id. If that order is
        // missing, or its productId is not in Mode.meta.productTypes, name stays empty.
        Billing.GooglePlay.JsonOrder jorder = _modal_cash_charge_Anchor.GetBillingOrder(jo.id);

        JsonProductType jpt;
        if ( jorder != null
             && Mode.meta.productTypes.TryGetValue(jorder.productId, out jpt) )
        {
            name = jpt.id;
        }
        
        // Example: name "p1" and price "150" produce the text "p1 + cash :150".
        StatisticsHelper.FireEvent_IAP_Purchase(name + " + cash :" + price);
    }
    
    public class Response
    {
        public JsonAccount account;
        public JsonForce force;
        public JsonOrder[] orders;
        public JsonEvent[] events;
    }
}
