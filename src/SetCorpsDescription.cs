/*
 * Sets the corps description. The returned corps stays in response, and HandleResponse runs
 * returned events before a final null yield that happens in every case.
 */
using System.Collections;
using UT;

public class SetCorpsDescription : RPCRequest
{
    public Response response;

    public SetCorpsDescription(string desc)
    {
        uri = "/api/set-corps-description";
        // The description is sent under "desc" exactly as given.
        param["desc"] = desc;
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
        yield return null;
    }

    public class Response
    {
        public JsonCorps corps;
        public JsonEvent[] events;
    }
}
