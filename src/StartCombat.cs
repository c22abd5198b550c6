/*
 * Starts a combat through one of five constructors, each picking an endpoint and parameters. They
 * cover ordinary combat with difficulty, combat with enemy and obstacle layouts plus an optional
 * friend-PvP flag, raid-style combat with difficulty and obstacles, ladder combat from a snapshot,
 * and corps combat with a unit order. The handler maps the returned combat category, or a rating,
 * to a statistics source and applies the force, rating and units. It then replays events and
 * copies the difficulty into the global combat cache, after which a battle-begin statistics event
 * is fired inside a try block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
using UnityEngine;

public class StartCombat : RPCRequest
{
	public Response response;
	public string combatType;
	public string[] unitPos;
	
	public StartCombat (string combatType, string[] unitPos, string difficulty)
	{
		this.combatType = combatType;
		this.unitPos = unitPos;
		uri = "/api/start-combat";
		param["id"] = combatType;
		// Each position string is joined with commas; their format is whatever the caller built.
		param["units"] = string.Join (",", unitPos);
        param["difficulty"] = difficulty;
	}

    // 에코 / 에코캠페인 / 슬립 피버캠페인 난이도 설정 없음
	public StartCombat (string combatType, bool isFriendPVP, string[] playerUnitPos, string[] enemyUnitPos, string[] obstaclePos)
	{
        this.combatType = combatType;
        this.unitPos = playerUnitPos;
		uri = "/api/start-combat";
		param["id"] = combatType;
		param["units"] = string.Join (",", playerUnitPos);
		param["enemy_units"] = string.Join (",", enemyUnitPos);
		param["obstacles"] = string.Join (",", obstaclePos);

	    if (isFriendPVP)
	    {
	        // The "neighbor" key is added only for friend PvP; otherwise it is absent rather than
	        // set to another value.
	        param["neighbor"] = "1";
	    }
	}

    // 일반(레이드)
    public StartCombat(string combatType, string[] unitPos, string difficulty, string[] obstaclePos)
    {
        this.combatType = combatType;
        this.unitPos = unitPos;
        uri = "/api/start-combat";
        param["id"] = combatType;
        param["units"] = string.Join(",", unitPos);
        param["difficulty"] = difficulty;
        param["obstacles"] = string.Join(",", obstaclePos);
    }

    // 래더 전투
    public StartCombat(string[] playerUnitPos, string[] obstaclePos, string snapshot)
    {
        // The ladder and corps constructors leave combatType and unitPos unset and send no "id".
        uri = "/api/start-ladder-combat";
        param["units"] = string.Join(",", playerUnitPos);
        param["obstacles"] = string.Join(",", obstaclePos);
        param["snapshot"] = snapshot;
    }

    // 군단 전투
    public StartCombat(string[] playerUnitPos, string[] obstaclePos, string snapshot, string[] corpsOrder)
    {
        uri = "/api/start-corps-combat";
        param["units"] = string.Join(",", playerUnitPos);
        param["obstacles"] = string.Join(",", obstaclePos);
        param["order"] = string.Join(",", corpsOrder);
        param["snapshot"] = snapshot;
    }
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
        // All state updates are skipped if the client, its player or the reply is missing.
        if (client != null && client.me != null && response != null)
        {
            StatisticsHelper.SourceType type = StatisticsHelper.SourceType.None;
            type = StatisticsHelper.SourceType.None;
            // Categories not listed keep SourceType.None, and "invasion" and "defense" both map to
            // RaidBattle.
            if (response.combat != null)
            {
                string cat = response.combat.category;
                if ("invasion" == cat)
                {
                    type = StatisticsHelper.SourceType.RaidBattle;
                }
                else if ("defense" == cat)
                {
                    type = StatisticsHelper.SourceType.RaidBattle;
                }
                else if ("totalwar" == cat)
                {
                    type = StatisticsHelper.SourceType.SiegeBattle;
                }
                else if ("corps" == cat)
                {
                    type = StatisticsHelper.SourceType.CoalitionBattle;
                }
                else if ("secretweapon" == cat)
                {
                    type = StatisticsHelper.SourceType.SecretMission;
                }
                else if ("campaign" == cat)
                {
                    type = StatisticsHelper.SourceType.CampaignBattle;
                }
            }
            // A rating in the reply overrides the category mapping, e.g. a "campaign" reply that
            // carries a rating is tagged RankedPvP.
            if (response.rating != null)
            {
                type = StatisticsHelper.SourceType.RankedPvP;
            }
            client.me.SetForce(response.force, type);
            if (response.rating != null)
            {
                client.me.rating = response.rating;
            }
            if (response.units != null)
                foreach (JsonUnit u in response.units)
                {
                    if (client.me.units != null && u != null)
                        client.me.units.update(u.id, u);
                }
            if (response != null && response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(response.events));
            }

            // Only the difficulty is copied, and only into a combat already cached in Mode.abs_me;
            // a combat missing there is not added.
            if (response.combat != null && Mode.abs_me.combats.ContainsKey(response.combat.id))
            {
                Mode.abs_me.combats[response.combat.id].difficulty = response.combat.difficulty;
            }
        }

        // collect statistics event
        try
        {
            // This runs even when the state update was skipped, and any exception, such as one
            // from a missing reply, is logged instead of failing the coroutine.
            JsonCombatStatus rcombat = StatisticsHelper.GetCombat(response.combat, response.events);
            string ctype = string.Empty;
            string cname = string.Empty;
            if (StatisticsHelper.GetCombatName(rcombat, out ctype, out cname))
            {
                StatisticsHelper.FireEvent_Battle_Begin(ctype, cname, rcombat.difficulty);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
        
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonCombatStatus combat;
		public JsonUnit[] units;
		public JsonRewardType reward;
		public JsonEvent[] events;
        public JsonRating rating;
	}
	
}
