/*
 * Fetches the current sales list with no parameters. The sales stay in response for the caller,
 * and HandleResponse only runs returned events, doing nothing when response or events are null.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

public class GetSales : RPCRequest
{
    public Response response;
    public GetSales()
        : base()
    {
        this.uri = "/api/get-sales";
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // event 용
        if (this.response != null
            && this.response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(this.response.events));
        }
    }


    public class Response
    {
        public JsonSales[] sales;
        public JsonEvent[] events;
    }
}
