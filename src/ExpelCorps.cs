/*
 * Sends an id to the expel endpoint. The reply's corps stays in response for the caller, and
 * HandleResponse only passes returned events through client.OnEvents.
 */
using System.Collections;
using UT;

public class ExpelCorps : RPCRequest
{
    public Response response;

    public ExpelCorps(string id)
    {
        uri = "/api/expel-corps";
        param["id"] = id;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    /// <summary>
    /// With a null response or no events, the coroutine produces no steps.
    /// </summary>
    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }

    public class Response
    {
        public JsonCorps corps;
        public JsonEvent[] events;
    }
}
