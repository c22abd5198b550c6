/*
 * Reports the end of a combat with a snapshot and message, optionally flagging a steal, and
 * applies the server's result. HandleResponse needs both a response and a player state. With them,
 * it updates force, the social ranking if one came back and every returned unit, then plays
 * events. Afterwards it marks the campaign field for a one-time reload and derives a combat name
 * for statistics inside a try block whose errors are only logged.
 */
using System;
using System.Collections;
using UnityEngine;
using UT.JSON;
using System.Collections.Generic;

public class CompleteCombat : RPCRequest
{
    public class Response
    {
        public JsonForce force;
        public JsonCombatStatus combat;
        public JsonUnit[] units;
        public JsonRewardType reward;
        public JsonSocialRanking ranking;
        public JsonEvent[] events;
    }

    public Response response = null;
    public string combatID;
    public JsonCombatStatus _combat;

    public CompleteCombat(string combatID, string snapshot, string pvpMessage)
    {
        this.combatID = combatID;

        uri = "/api/complete-combat";
        param["id"] = combatID;
        param["snapshot"] = snapshot;
        param["message"] = pvpMessage;
    }

    /// <summary>
    /// The steal flag is sent as the bool's text, "True" or "False".
    /// </summary>
    public CompleteCombat(string combatID, string snapshot, bool steal, string pvpMessage)
    {
        this.combatID = combatID;

        uri = "/api/complete-combat";
        param["id"] = combatID;
        param["snapshot"] = snapshot;
        param["steal"] = steal.ToString();
        param["message"] = pvpMessage;
    }

    /// <summary>
    /// A null or empty combatID returns false and, when debug logging is enabled, also logs an
    /// error; any other id returns true.
    /// </summary>
    public bool Validate()
    {
        if (this.combatID == null || this.combatID.Length == 0)
        {
            if (DebugHelper.enableLog)
            {
                Debug.LogError("empty combat id");
            }
            return false;
        }
        return true;
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response != null && client.me != null)
        {
            client.me.SetForce(response.force, StatisticsHelper.SourceType.Completingbattles);

            if (response.ranking != null)
            {
                JsonSocialRanking ranking = response.ranking;
                client.me.rankings.update(ranking.id, ranking);
            }

            foreach (JsonUnit unit in response.units)
                client.me.units.update(unit.id, unit);

            if (response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(response.events));
            }
        }

        // Runs whether or not a response arrived.
        ContentsValue.SetOneTimeReloadField(LoadForce.Field.Campaign);

        try
        {
            if (response.combat != null)
            {
                // GetCombat combines the combat status with the reply's events before
                // GetCombatName tries to produce its type and name.
                JsonCombatStatus combat = StatisticsHelper.GetCombat(response.combat, response.events);
                string ctype = string.Empty;
                string cname = string.Empty;

                if (StatisticsHelper.GetCombatName(combat, out ctype, out cname))
                {
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }
}
