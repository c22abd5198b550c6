/*
 * Asks the server to retry a combat by id, then stores the returned force and combat entry and
 * plays events. A null response leaves state untouched.
 */
using System.Collections;
using UT.JSON;

public class RetryCombat : RPCRequest
{
    public class Response
    {
        public JsonForce force;
        public JsonCombat combat;
        public JsonEvent[] events;
    }

    public Response response = null;
    public string combatID;

    public RetryCombat (string combatID)
    {
        this.combatID = combatID;
        uri = "/api/retry-combat";
        param["id"] = combatID;
    }

    public override void Parse (Hashtable h)
    {
        UT.JSON.Loader.Parse (h, out response);
    }

    public override IEnumerator HandleResponse (RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        // The combat is keyed by the reply's id rather than by combatID.
        client.me.combats.update(response.combat.id, response.combat);

        if (response != null && response.events != null) {
            yield return client.StartCoroutine (client.OnEvents (response.events));
        }
    }

}
