/*
 * Changes one unit's target weight on the server, sending the unit id as a decimal string and the
 * weight as given. Each part of the reply is applied only when present: the force first, then the
 * returned unit, then events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class ChangeUnitTargetWeight : RPCRequest
{
    public Response response = null;
    public int      unitID;
    public string   targetWeight;
    public ChangeUnitTargetWeight(int unitID, string targetWeight)
    {
        this.unitID = unitID;
        this.targetWeight = targetWeight;
        uri = "/api/change-unit-target-weight";
        param["id"]              = unitID.ToString();
        param["target_weight"]   = targetWeight;
    }
    

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // With no parsed reply, nothing is applied and the coroutine ends without yielding.
        if (response != null)
        {
            if (response.force != null)
            {
                client.me.force = response.force;
                Helper.Net.update_force(client.me.force, response.force);
            }
            if (response.unit != null)
            {
                // The returned unit replaces the local entry with the same id.
                client.me.units.update(response.unit.id, response.unit);
            }
            if (response.events != null)
                yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }

    public class Response
    {
        public JsonForce       force;
        public JsonUnit        unit;
        public JsonEvent[]     events;
    }
}
