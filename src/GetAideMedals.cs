/*
 * Requests medals for an aide by id. It records the coin change as a reroll, replaces the force
 * and aide, and fires a reroll event.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class GetAideMedals : RPCRequest
{
    public Response response = null;

    public string       aideID;
    public GetAideMedals(string aideID)
    {
        this.aideID = aideID;
        uri = "/api/get-aide-medals";
        param["id"] = aideID;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {   
        // This must come before the force is replaced because it reads the old coin count. For
        // example, 500 coins before and 450 after records 50.
        StatisticsHelper.SetReroll(client.me.force.coin - response.force.coin, true);
        client.me.force = response.force;
        client.me.aides.update(response.aide.id, response.aide);
        StatisticsHelper.FireEvent_Aide_MedalReroll();
        yield break;
    }

    public class Response
    {
        public JsonForce          force;
        public JsonAide           aide;
        public string[]           medals;
    }
}
