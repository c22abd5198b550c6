/*
 * Starts a battle action in a combat with a mode, action, target and weapon slot. Only the
 * returned force is applied, then events play.
 */
using System;
using System.Collections;
using UT.JSON;

public class StartBattle : RPCRequest
{
    public class Response
    {
        public JsonForce force;
        public JsonCombatStatus combat;
        public JsonCombatHistory[] history;
        public String log;
        public JsonEvent[] events;
    }

    public Response response = null;
    public string combatID;
    public string mode;
    public string action;
    public string target;
    public int weaponSlot;

    public StartBattle (string combatID, string mode, string action, string target, int weaponSlot)
    {
        this.combatID = combatID;
        this.mode = mode;
        this.action = action;
        this.target = target;
        this.weaponSlot = weaponSlot;

        uri = "/api/start-battle";
        param["id"] = combatID;
        param["mode"] = mode;
        param["action"] = action;
        param["target"] = target;
        // The weapon slot travels as decimal text, e.g. 2 gives "2".
        param["weapon"] = weaponSlot.ToString ();
    }

    public override void Parse (Hashtable h)
    {
        UT.JSON.Loader.Parse (h, out response);
    }

    public override IEnumerator HandleResponse (RPCClient client)
    {
        // Of the reply, only force and events are used here; the combat status, history and log
        // stay readable through the public response field.
        if (response != null) {
            client.me.force = response.force;
        }

        if (response != null && response.events != null) {
            yield return client.StartCoroutine (client.OnEvents (response.events));
        }
    }

}
