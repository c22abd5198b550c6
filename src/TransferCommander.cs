/*
 * Sends an id to the transfer-commander endpoint. The returned corps stays in response for the
 * caller. HandleResponse only runs returned events and ends with no steps when response or events
 * are null.
 */
using System.Collections;
using UT;

public class TransferCommander : RPCRequest
{
    public Response response;

    public TransferCommander(string id)
    {
        uri = "/api/transfer-commander";
        param["id"] = id;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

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
