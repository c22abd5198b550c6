/*
 * Fetches a season's ladder leaderboard, either the top entries or those around a user, into
 * Response. The season id is also kept on the request. Nothing is applied to client state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class GetLadderLeaderboard : RPCRequest
{
    public string seasonid;
    public Response response = null;

    public GetLadderLeaderboard(string user_id, string season_id, bool around)
    {
        uri        =  "/api/get-ladder-leaderboard";
        // around = true sends category "around", and false sends "top".
        param["category"] = around ? "around" : "top";
        param["user_id"]  = user_id;
        param["season"]    = season_id;
        this.seasonid      = season_id;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }
	
    public class LeaderboardItem
    {
        public string user_id;
        public string nickname;
        public int level;
        public int fame_level;
        public string nationality;
        public int score;
        public int ranking;
        public string rank;
        public int group;
    }

    public class Response
    {
        public LeaderboardItem[] rankings;

        /// <summary>
        /// create_time is NonSerialized and set when the Response is constructed, so it records
        /// local time rather than server data.
        /// </summary>
        [NonSerialized]
        public DateTime create_time;

        public Response()
        {
            create_time = DateTime.Now;
        }
    }
}
