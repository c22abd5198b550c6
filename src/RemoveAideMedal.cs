/*
 * Removes a medal from an aide's slot. It then replaces the force and aide, reconciles the
 * returned item with the local items and the inventory view, and runs events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class RemoveAideMedal : RPCRequest
{
    public Response response = null;

    public string aideID;
    public string medalID;
    /// <summary>
    /// medalIndex is sent as a decimal string but, unlike aideID and medalID, is not kept on the
    /// request.
    /// </summary>
    public RemoveAideMedal(string aideID, string medalID, int medalIndex)
    {
        this.aideID  = aideID;
        this.medalID = medalID;
        uri = "/api/remove-aide-medal";
        param["id"] = aideID;
        param["medal"] = medalID;
        param["index"] = medalIndex.ToString();
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        client.me.aides.update(response.aide.id, response.aide);
        // A count of zero removes the item locally instead of storing an empty entry. The
        // inventory view is updated in both cases.
        if (response.item.count == 0)
        {
            client.me.items.remove(response.item.id);
        }
        else
        {
            client.me.items.update(response.item.id, response.item);
        }
        Helper.Net.update_inventory_item(response.item);
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }

    public class Response
    {
        public JsonForce          force;
        public JsonAide           aide;
        public JsonGameItem        item;
        public JsonEvent[]        events;
    }
}
