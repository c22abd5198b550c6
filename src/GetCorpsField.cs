/*
 * Fetches the corps field with no parameters. HandleResponse only runs returned events, and the
 * caller reads corps_field from response.
 */
using System.Collections;
using UT;

public class GetCorpsField : RPCRequest
{
    public Response response;

    public GetCorpsField()
    {
        uri = "/api/get-corps-field";
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // A single check covers both a null response and a response without events.
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(this.response.events));
        }
    }

    public class Response
    {
        public JsonCorpsField corps_field;
        public JsonEvent[] events;
    }
}
