/*
 * Buys an aide of a given type on the server and stores the returned aide under its id. It then
 * runs any events and looks up the aide type and the player's aide after them.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class BuyAide : RPCRequest
{
    public Response response = null;

    public string          aide_type_id;
    public BuyAide(string aide_type_id)
    {
        this.aide_type_id = aide_type_id;
        uri = "/api/buy-aide";
        param["aide_type_id"] = aide_type_id;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        // The force is recorded through SetForce with the Units source tag. The requests that
        // assign client.me.force directly skip this step.
        client.me.SetForce(response.force, StatisticsHelper.SourceType.Units);
        client.me.aides.update(response.aide.id, response.aide);
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        string aide_name = aide_type_id;
        JsonAideType aide_type;
        if (Mode.meta.aideTypes.TryGetValue(aide_type_id, out aide_type))
        {
            aide_name = aide_type.name_default;
        }
        JsonAide aide;
        if(Mode.abs_me.aides.TryGetValue(aide_type_id, out aide))
        {
            aide_name = "Lv." + aide.level + " " + aide_name;
        }
        
    }

    public class Response
    {
        public JsonForce        force;
        public JsonAide         aide;
        public JsonEvent[]      events;
    }
}
