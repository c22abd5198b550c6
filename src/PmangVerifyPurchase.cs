/*
 * Sends a purchase receipt for verification and builds Response by hand from the reply table.
 * Force and events go through the general loader, and the order entry goes through a separate
 * billing loader into payment. HandleResponse then replaces the force and runs events.
 * clearOnError is reported as false.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
using Billing.PmangPlus;
public class PmangVerifyPurchase : RPCRequest
{
    public Response response = null;
    public string receipt;
    public int currentCash;
    public PmangVerifyPurchase(string receipt)
    {
        this.receipt = receipt;
        uri = "/pmang/verify-purchase";
        param["receipt"] = receipt;
    }

    public override bool clearOnError {
        get {
            return false;
        }
    }

    public override void Parse(Hashtable h)
    {
        // A null payload gives a null response, which HandleResponse then skips.
        if (h == null)
        {
            response = null;
            return;
        }

        Response res   = new Response();
        // Each key is checked on its own, so a missing force, order or events leaves only that
        // field null.
        if (h["force"] == null)
        {
            res.force = null;
        }
        else
        {
            Loader.Parse( (Hashtable)h["force"], out res.force);
        }

        if (h["order"] == null)
        {
            res.payment = null;
        }
        else
        {
            // The reply key is "order", but the parsed value is stored in payment.
            Billing.PmangPlus.JSON.Loader.Parse( (Hashtable)h["order"], out res.payment);
        }

        if (h["events"] == null)
        {
            res.events = null;
        }
        else
        {
            // Events arrive as an object array of tables, and each is parsed into the same index.
            // Three tables give a length-3 array, and an empty array gives an empty, non-null one.
            object[] arr = (object[])h["events"];
            res.events = new JsonEvent[arr.Length];
            for (int idx=0; idx<arr.Length; ++idx)
            {
                Loader.Parse( (Hashtable)arr[idx], out res.events[idx]);
            }
        }

        // response is set only after every present part has been parsed.
        this.response = res;
        
    }
    
    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        yield break;
    }

    public class Response
    {
        public JsonForce             force;
        public JsonPayment           payment;
        public JsonEvent[]           events;
    }
    
}
