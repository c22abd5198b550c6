/*
 * Selects an aide by id, replaces the force and runs events. It then fires an appoint statistics
 * event with a readable aide name.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class SelectAide : RPCRequest
{
    public Response response = null;

    public string          aideID;
    public SelectAide(string aideID)
    {
        this.aideID = aideID;
        uri = "/api/select-aide";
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
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        // The name starts as the id and becomes the metadata default name when the id is a known
        // aide type. It gets a level prefix when the player has an aide with that id, so level 3
        // gives "Lv.3 " plus the name.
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
        StatisticsHelper.FireEvent_Aide_Appoint(aide_name);
    }

    public class Response
    {
        public JsonForce        force;
        public JsonEvent[]      events;
    }
}
