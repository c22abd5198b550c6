/*
 * Saves the corps defense order, sending the ids as one comma-joined list. HandleResponse replaces
 * force when present and runs returned events, leaving the corps in response.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

public class UpdateCorpsDefenseList : RPCRequest
{
    public Response response;

    public UpdateCorpsDefenseList(List<string> orders, int bomb_order)
    {
        uri = "/api/update-corps-defense-list";
        // Example: orders ["a","b","c"] with bomb_order 2 send id="a,b,c" and order="2". The list
        // order is kept, and an empty list sends an empty string.
        param["id"] = string.Join(",", orders.ToArray());
        param["order"] = bomb_order.ToString();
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
