/*
 * Sets the ladder field by id. HandleResponse assigns force without a null check, so
 * client.me.force takes whatever was parsed, and then runs returned events.
 */
using System.Collections;
using UT;

public class UpdateLadderField : RPCRequest
{
    public Response response;
    
    public UpdateLadderField(string field_id)
    {
        uri = @"/api/update-ladder-field";
        // The field id is sent under "id" exactly as given.
        param["id"] = field_id;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            client.me.force = this.response.force;
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }

    public class Response
    {
        public JsonForce force;
        public JsonEvent[] events;
    }
}
