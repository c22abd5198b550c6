/*
 * Resets a combat count for a given combat type and difficulty. HandleResponse assigns force,
 * stores the returned combat in client.me.combats by its id, and then runs events.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

public class ResetCombatCount : RPCRequest
{
    public Response response;
    public string combatType;
    public string difficulty;

    public  ResetCombatCount(string combatType, string difficulty)
    {
        // Both arguments are also kept in public fields, so they stay readable after the request.
        this.combatType = combatType;
        this.difficulty = difficulty;

        uri = "/api/reset-combat-count";
        param["combat_type"] = combatType;
        param["difficulty"] = difficulty;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            // Force is assigned unconditionally, including a null value from the reply.
            client.me.force = this.response.force;

            JsonCombat jcombat = this.response.combat;
            client.me.combats.update(jcombat.id, jcombat);

            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }

    public class Response
    {
        public JsonForce force;
        public JsonCombat combat;

        public JsonEvent[] events;
    }
}
