/*
 * Sends an admin command, made of a category and an optional argument, and applies the reply to
 * local player state. Parse fills the nested Response from the reply table. HandleResponse then
 * replaces the force, stores a returned target in units or combats depending on its kind, and
 * finally runs any events through the client.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;


public class AdminCommand : RPCRequest
{
    public Response response = null;

    public string      category;
    public string      arg;
    /// <summary>
    /// This category-only form adds no arg key to param.
    /// </summary>
    public AdminCommand(string category)
    {
        this.category = category;
        uri = "/api/admin-command";
        param["category"] = category;
    }
    public AdminCommand(string category, string arg)
    {
        this.category = category;
        this.arg = arg;
        uri = "/api/admin-command";
        param["category"] = category;
        param["arg"]      = arg;
    }

    /// <summary>
    /// If response stays null, HandleResponse returns at once and nothing is applied.
    /// </summary>
    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        // The target stays an untyped table until its kind field picks the typed record it is
        // parsed into. Kinds other than Unit and Combat are not stored.
        Hashtable target = (Hashtable)response.target;
        if(target != null)
        {
            string kind = (string)target["kind"];
            if (DebugHelper.enableLog)
            {
                UnityEngine.Debug.Log("[Support] target:" + kind);
            }
            if(kind == "Unit")
            {
                JsonUnit u;
                Loader.Parse(target, out u);
                client.me.units.update(u.id, u);
                Helper.Net.update_unit(u);

                // The parsed unit is also kept on the request in _target.
                this._target = u;
            }
            else if(kind == "Combat")
            {
                JsonCombat c;
                Loader.Parse(target, out c);
                client.me.combats.update(c.id, c);
                this._target = c;
            }
        }

        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }

        yield break;
    }

    public class Response
    {
        public JsonForce       force;
        public object          target;

        public JsonEvent[]     events;
    }
}
