/*
 * Fetches corps force data with no parameters. The caller reads corps_force from response, and
 * HandleResponse only passes returned events to client.OnEvents.
 */
using System.Collections;
using UT;

public class GetCorpsForce : RPCRequest
{
    public Response response;

    public GetCorpsForce()
    {
        uri = "/api/get-corps-force";
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    /// <summary>
    /// Produces no steps at all when response or its events are null.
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
        public JsonCorpsForce corps_force;
        public JsonEvent[] events;
    }
}
