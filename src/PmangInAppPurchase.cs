/*
 * Submits a purchase receipt with a user id to the in-app purchase endpoint and parses the force
 * and order from the reply. HandleResponse applies nothing, and clearOnError is reported as false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

using Billing;
public class PmangInAppPurchase : RPCRequest
{
    public Response response = null;
    public string receipt;
    public PmangInAppPurchase(string user_id, string receipt)
    {
        this.receipt = receipt;
        uri          = "/pmang/in-app-purchase";
        param["kakao_id"]     = user_id;
        param["receipt"]      = receipt;
    }
    

    public override bool clearOnError {
        get {
            return false;
        }
    }
    
    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }

    public class Response
    {
        public JsonForce       force;
        public JsonOrder       order;
    }
}
