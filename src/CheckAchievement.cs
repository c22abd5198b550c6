/*
 * Holds three achievement and game-event requests. CheckAchievement asks the server to re-evaluate
 * one achievement and stores the returned record in the player's missions. RewardAchievement and
 * RewardGameEvent first check the locally cached state in Validate, refusing a reward already
 * taken or a missing entry, and only then claim it. Their handlers store the new force, drop or
 * mark the claimed entry, grant the reward through the client and replay events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class CheckAchievement : RPCRequest
{
	public Response response;

	public CheckAchievement (string achvID)
	{
		uri = "/api/check-achievement";
		param ["id"] = achvID;
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		if (response == null) yield break;
		client.me.force = response.force;
        // The returned achievement replaces the cached mission with the same ID, or is added under
        // that ID.
        client.me.missions.update(response.achievement.id, response.achievement);
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	public class Response
	{
		public JsonForce force;
        public JsonAchievement achievement;
		public JsonEvent[] events;		
	}
}

public class RewardAchievement : RPCRequest
{
	public Response response;
	public string achvID;

	public RewardAchievement (string achvID)
	{
		this.achvID = achvID;
		uri = "/api/reward-achievement";
		param ["id"] = achvID;
	}
	
	/// <summary>
	/// Runs the base checks first, then requires the achievement to be cached in the player's
	/// missions and not yet rewarded, setting an error message otherwise.
	/// </summary>
	public override bool Validate (RPCClient client)
	{
		bool ret = base.Validate (client);
		if (!ret)
			return false;
		
        JsonAchievement m;
		if (client.me.missions.TryGetValue(achvID, out m)) {
			if (m.is_rewarded) {
				SetError("already rewarded");
				return false;
			}
		} else {
			SetError("mission not found");
			return false;
		}
		return true;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		if (response == null) yield break;
		client.me.force = response.force;
		// The claimed achievement is removed using the ID held in the request parameters, so a
		// later Validate for the same ID fails with "mission not found".
		client.me.missions.remove (param["id"]);		
		client.OnReward (response.reward);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
}
public class RewardGameEvent : RPCRequest
{
    public Response response;
    public string id;
    public string reward_id;

    public RewardGameEvent(string id, string reward_id)
    {
        this.id = id;
        this.reward_id = reward_id;
        uri = "/api/reward-game-event";
        param["id"] = id;
        param["reward_id"] = reward_id;
    }

    /// <summary>
    /// A game event absent from the cache passes validation; a cached event must contain a
    /// condition whose ID equals reward_id, and that condition must not already be received.
    /// </summary>
    public override bool Validate(RPCClient client)
    {
        bool ret = base.Validate(client);
        if (!ret)
            return false;

        JsonGameEvent f;
        if (client.me.game_events.TryGetValue(id, out f))
        {
            bool hasId = false;
            foreach (JsonGameEventCondition g in f.conditions)
            {
                if (g.id == reward_id)
                {
                    hasId = true;
                    if (g.received)
                    {
                        SetError("already rewarded");
                        return false;
                    }
                }
            }
            if (!hasId)
            {
                SetError("mission not found");
                return false;
            }
        }
        return true;
    }
    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        JsonGameEvent gamevent;
        // Marks the matching condition as received in the cached event so a repeat claim fails
        // Validate; if the event is not cached nothing is marked, but the reward is still applied.
        if(client.me.game_events.TryGetValue(id, out gamevent))
        {
            foreach(JsonGameEventCondition conditions in gamevent.conditions)
            {
                if(conditions.id == reward_id)
                {
                    conditions.received = true;
                }
            }
        }
        client.OnReward(response.reward);

        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }

    public class Response
    {
        public JsonForce force;
        public JsonRewardType reward;
        public JsonEvent[] events;
    }
}
