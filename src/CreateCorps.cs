/*
 * Creates a corps with the given name. HandleResponse replaces the client's force when the reply
 * carries one and then runs any returned events, leaving the returned corps in response for the
 * caller.
 */
using System.Collections;
using UT;

public class CreateCorps : RPCRequest
{
    public Response response;

    public CreateCorps(string name)
    {
        uri = "/api/create-corps";
        // The name is passed as given, with no trimming or validation here.
        param["name"] = name;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if (this.response.force != null)
            {
                client.me.force = this.response.force;
            }

            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }

    public class Response
    {
        public JsonCorps corps;
        public JsonForce force;
        public JsonEvent[] events;
    }
}
