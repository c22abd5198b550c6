/*
 * Holds two ladder-history requests with the same shape. Each sends one id or a comma-joined list
 * of ids plus a boolean flag. HandleResponse assigns force, passes reward to client.OnReward and
 * then runs events. ApplyLadderHistory also replaces rating when present and leaves the returned
 * history array in response.
 */
using System;
using System.Collections;
using UT;

public class ApplyLadderHistory : RPCRequest
{
    public Response response;
    
    public ApplyLadderHistory(string historyID, bool ignore)
    {
        uri = @"/api/apply-ladder-history";
        param["id"] = historyID;
        param["ignore"] = ignore.ToString();
    }
    
    /// <summary>
    /// Example: {"h1","h2","h3"} with ignore false sends id="h1,h2,h3" and ignore="False". An empty
    /// array sends id as an empty string.
    /// </summary>
    public ApplyLadderHistory(string[] historyIDs, bool ignore)
    {
        uri = @"/api/apply-ladder-history";
        string[] ids = new string[historyIDs.Length];
        for( int i = 0; i < ids.Length; ++i )
        {
            // ToString on a string returns that same string, so ids ends up holding the values of
            // historyIDs.
            ids[i] = historyIDs[i].ToString();
        }
        param["id"] = string.Join(",", ids);
        param["ignore"] = ignore.ToString();
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            // Force is assigned even when null, while rating keeps its old value when the reply
            // has none.
            client.me.force = this.response.force;
            if (this.response.rating != null)
            {
                client.me.rating = this.response.rating;
            }
            // OnReward gets the reward before events run, and it is called even when reward is
            // null.
            client.OnReward(this.response.reward);
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }

    public class Response
    {
        public JsonForce force;
        public GetLadderHistory.LadderHistory[] history;
        public JsonRewardType reward;
        public JsonRating rating;
        public JsonEvent[] events;

        [NonSerialized]
        public DateTime create_time;
        /// <summary>
        /// Captures the local DateTime.Now when this Response is constructed, and is marked
        /// NonSerialized.
        /// </summary>
        public Response() { create_time = DateTime.Now; }
    }
}

public class DeleteLadderHistory : RPCRequest
{
    public Response response;
    
    public DeleteLadderHistory(string historyID, bool backup)
    {
        uri = @"/api/delete-ladder-history";
        param["id"] = historyID;
        param["backup"] = backup.ToString();
    }
    
    /// <summary>
    /// Uses the same encoding as ApplyLadderHistory: the ids are comma-joined under "id", and
    /// backup is sent as "True" or "False".
    /// </summary>
    public DeleteLadderHistory(string[] historyIDs, bool backup)
    {
        uri = @"/api/delete-ladder-history";
        string[] ids = new string[historyIDs.Length];
        for( int i = 0; i < ids.Length; ++i )
        {
            ids[i] = historyIDs[i].ToString();
        }
        param["id"] = string.Join(",", ids);
        param["backup"] = backup.ToString();
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            // Follows the same order as ApplyLadderHistory minus the rating step: force is
            // assigned unconditionally, then the reward is handled, then events run.
            client.me.force = this.response.force;
            client.OnReward(this.response.reward);
            
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }
    
    public class Response
    {
        public JsonForce force;
        public JsonRewardType reward;
        public JsonEvent[] events;
        
        [NonSerialized]
        public DateTime create_time;
        public Response() { create_time = DateTime.Now; }
    }
}
