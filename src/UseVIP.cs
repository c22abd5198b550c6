/*
 * Uses a VIP item by id. HandleResponse assigns force, stores each returned building in
 * client.me.buildings by its id, and runs returned events; the item in the reply stays in response
 * for the caller.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

public class UseVIP : RPCRequest
{
    public Response response;
    
    public class Response
    {
        public JsonForce force;
        public JsonGameItem item;
        public JsonBuilding[] buildings;
        public JsonEvent[] events;
    }

    public UseVIP(string item_id)
        : base()
    {
        this.uri = "/api/use-vip";
        this.param["id"] = item_id;
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // A null response ends the coroutine before force is touched.
        if (this.response == null) yield break;
        client.me.force = this.response.force;

        // Buildings are merged only when both sides exist; if either is missing, the whole loop is
        // skipped, and buildings not in the reply stay unchanged.
        if (client.me.buildings != null
            && this.response.buildings != null)
        {
            for( int i = 0; i < this.response.buildings.Length; ++i )
            {
                client.me.buildings.update(this.response.buildings[i].id, this.response.buildings[i]);
            }
        }

        // event 용
        if (this.response != null
            && this.response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(this.response.events));
        }
    }
}
