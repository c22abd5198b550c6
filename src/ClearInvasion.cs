/*
 * Clears one invasion by id on the server. It then replaces the local force, removes that invasion
 * locally, passes the reward to the client and runs any events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class ClearInvasion : RPCRequest
{
    public Response response = null;

    public string    invasionID;
    public ClearInvasion(string invasionID)
    {
        this.invasionID = invasionID;
        uri = "/api/clear-invasion";
        param["id"] = invasionID;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        
        client.me.force = response.force;
        // Removal uses the id stored when the request was built, not anything from the reply.
        client.me.invasions.remove(this.invasionID);
        client.OnReward(response.reward);
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        yield break;
    }

    public class Response
    {
        public JsonForce       force;
        public JsonRewardType  reward;
        public JsonShield      shield;
        public JsonEvent[]     events;
    }
}
