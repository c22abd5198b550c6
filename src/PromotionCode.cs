/*
 * Redeems a promotion code. The reply's app request goes into Mode.abs_me.apprequests by its id,
 * not into client.me, and then any returned events are run.
 */
using System.Collections;
using System.Collections.Generic;
using UT;
using UE = UnityEngine;

public class PromotionCode: RPCRequest
{
    public Response response;
    public PromotionCode(string code)
        : base()
    {
        // Unlike every other request here, this endpoint is under /daldario rather than /api.
        uri = "/daldario/promotion-code";
        param["code"] = code;
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // Each link from response to the apprequests dictionary is checked, so the store is
        // skipped silently if any of them is missing.
        if (response != null
            && response.apprequest != null
            && Mode.abs_me != null
            && Mode.abs_me.apprequests != null)
        {
            Mode.abs_me.apprequests.update(response.apprequest.id, response.apprequest);
        }

        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }

    public class Response
    {
        public JsonAppRequest apprequest;
        public JsonEvent[] events;
    }
}
