/*
 * Changes the player's force nickname on the server, then replaces the local force with the
 * returned one and runs any events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

using Billing;
public class RenameForce : RPCRequest
{
    public Response response = null;
    public int      unitID;
    public string   nickname;
    public RenameForce(string nickname)
    {
        this.nickname = nickname;
        uri = "/api/rename-force";
        param["nickname"]         = nickname;
    }
    

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // Without a parsed reply, the local force keeps its old data.
        if (response == null) yield break;
        client.me.force = response.force;
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        yield break;
    }

    public class Response
    {
        public JsonForce       force;
        public JsonEvent[]     events;
    }
}
