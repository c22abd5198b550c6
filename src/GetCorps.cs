/*
 * Fetches a corps by id. The corps stays in response for the caller, and HandleResponse only runs
 * any returned events, doing nothing when response or its events are null.
 */
using System.Collections;
using UT;

public class GetCorps : RPCRequest
{
    public Response response;

    public GetCorps(string corps_id)
    {
        uri = "/api/get-corps";
        // The corps id goes under "id", not "corps_id".
        param["id"] = corps_id;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if (response.events != null)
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
