/*
 * Asks the server to charge a corps tactic for one building and applies the reply. Force is
 * replaced when present, and the returned building goes through Helper.Net.update_builditem before
 * being stored in client.me.buildings by id. Events run last.
 */
using System.Collections;
using UT;

public class ChargeCorpsTactic : RPCRequest
{
    public Response response;

    public ChargeCorpsTactic(string building_id)
    {
        uri = "/api/charge-corps-tactic";
        // The building id is sent under the key "building".
        param["building"] = building_id;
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

            if (this.response.building != null)
            {
                // This call comes before the dictionary update, and the state passed is fixed at
                // BUILD_FINISH rather than taken from the payload.
                Helper.Net.update_builditem(this.response.building, Building.STATE.BUILD_FINISH);
                client.me.buildings.update(this.response.building.id, this.response.building);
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
        public JsonBuilding building;
    }
}
