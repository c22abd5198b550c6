/*
 * Resets a combat by its string ID. A parsed reply replaces the force, writes back each returned
 * unit and replays events. Without a parsed reply nothing changes.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class ResetCombat : RPCRequest
{
    public Response response;
    public string combatID;

    public ResetCombat(string combatID)
    {
        this.combatID = combatID;
        uri = "/api/reset-combat";
        param["id"] = combatID;
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response != null)
        {
            client.me.force = response.force;
            // Units and events are each optional in the reply and are skipped when absent.
            if (response.units != null)
                foreach (JsonUnit u in response.units)
                {
                    client.me.units.update(u.id, u);
                }
            if (response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(response.events));
            }
        }
    }

    public class Response
    {
        public JsonForce force;
        public JsonCombatStatus combat;
        public JsonUnit[] units;
        public JsonEvent[] events;
    }
}
