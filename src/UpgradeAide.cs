/*
 * Upgrades an aide by id. It then replaces the force and aide, reconciles the returned item with
 * the local items and the inventory view, and runs events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class UpgradeAide : RPCRequest
{
    public Response response = null;

    public string       aideID;
    public UpgradeAide(string aideID)
    {
        this.aideID = aideID;
        uri = "/api/upgrade-aide";
        param["id"] = aideID;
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
        // A count of zero drops the item locally; any other count stores it under its id. The
        // inventory view receives the item either way.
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
        string aide_name = aideID;
        JsonAideType aide_type;
        if (Mode.meta.aideTypes.TryGetValue(aideID, out aide_type))
        {
            aide_name = aide_type.name_default;
        }
        JsonAide aide;
        if (Mode.abs_me.aides.TryGetValue(aideID, out aide))
        {
            aide_name = "Lv." + aide.level + " " + aide_name;
        }
    }

    public class Response
    {
        public JsonForce         force;
        public JsonAide          aide;
        public JsonGameItem       item;
        public JsonEvent[]       events;
    }
}
