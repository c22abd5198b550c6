/*
 * Requests a ladder opponent and applies the reply. Force is assigned, field, enemy force and
 * enemy rating stay in response for the caller, and events run last.
 */
using System.Collections;
using UT;

public class FindLadderEnemy : RPCRequest
{
    public Response response;
    
    public FindLadderEnemy()
    {
        uri = @"/api/find-ladder-enemy";
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            // Force is assigned without a null check, so client.me.force takes whatever was
            // parsed, null included.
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
        public JsonLadderField field;
        public JsonLadderForce enemy_force;
        public JsonRating enemy_rating;
        public int random_seed;
        public JsonEvent[] events;
    }
}
