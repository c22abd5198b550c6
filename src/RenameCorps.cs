/*
 * Renames the corps. HandleResponse replaces force when present and runs returned events, while
 * the returned corps stays in response for the caller.
 */
using System.Collections;
using UT;

public class RenameCorps : RPCRequest
{
    public Response response;

    public RenameCorps(string name)
    {
        uri = "/api/rename-corps";
        param["name"] = name;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    /// <summary>
    /// With a null response, the coroutine yields nothing and ends at once.
    /// </summary>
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
