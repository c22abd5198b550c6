/*
 * Submits a purchase receipt and builds Response by hand: force and events go through the general
 * loader, and the returned receipt table goes through CustomMakretHelper. HandleResponse then
 * replaces the force and runs events. clearOnError is reported as false.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class PritadexInAppPurchase : RPCRequest
{
    public Response response = null;
    public string receipt;
    public int currentCash;
    public PritadexInAppPurchase(string receipt)
    {
        this.receipt = receipt;
        uri = "/pritadex/in-app-purchase";
        param["receipt"] = receipt;
    }

    public override bool clearOnError {
        get {
            return false;
        }
    }

    public override void Parse(Hashtable h)
    {
        // A null reply leaves response null, so HandleResponse changes nothing.
        if (h == null)
        {
            response = null;
            return;
        }

        Response res   = new Response();
        if (h["force"] == null)
        {
            res.force = null;
        }
        else
        {
            Loader.Parse( (Hashtable)h["force"], out res.force);
        }

        // Missing keys leave their fields null independently of each other.
        if (h["receipt"] == null)
        {
            res.receipt = null;
        }
        else
        {
            CustomMakretHelper.Parse( (Hashtable)h["receipt"], out res.receipt);
        }

        if (h["events"] == null)
        {
            res.events = null;
        }
        else
        {
            // Events are parsed index by index. An empty array yields an empty, non-null events
            // array, so OnEvents still runs.
            object[] arr = (object[])h["events"];
            res.events = new JsonEvent[arr.Length];
            for (int idx=0; idx<arr.Length; ++idx)
            {
                Loader.Parse( (Hashtable)arr[idx], out res.events[idx]);
            }
        }

        this.response = res;
        
    }
    
    public override IEnumerator HandleResponse(RPCClient client)
    {
        // Force is applied only when a response was parsed.
        if (response != null) client.me.force = response.force;
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        yield break;
    }

    public class Response
    {
        public JsonForce             force;
        public JsonEvent[]           events;
        public JsonCustomMakretPurchaseReceipt receipt;
    }
    
}
