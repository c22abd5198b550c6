/*
 * Fetches a leaderboard for one category. The reply holds board details, top and around entry
 * lists, and one final_shot entry. Nothing is applied to client state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class GetLeaderboard : RPCRequest
{
    public Response response = null;

    public GetLeaderboard(string category)
    {
        uri = "/api/leaderboard";
        param["category"] = category;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }

	public class Leaderboard
	{
        public string category;
        public string updated;
        public int cooltime;
        public string message;
        /// <summary>
        /// create_time is NonSerialized and set when the Leaderboard is constructed, so it is local
        /// time, not server data.
        /// </summary>
        [NonSerialized]
        public DateTime create_time;
        public Leaderboard()
        {
            create_time = DateTime.Now;
        }
	}
    public class LeaderboardItem
    {
        public string id;
        public string nickname;
        public int level;
        public int fame_level;
        public string nationality;
        public int ranking;
        public int score;
        public string rank;
    }

    public class Response
    {
        public Leaderboard       board;
        public LeaderboardItem[] top;
        public LeaderboardItem[] around;
        public LeaderboardItem final_shot;
        /// <summary>
        /// Sums both lists and counts a missing list as zero, so 10 top and 5 around give 15.
        /// final_shot is not included.
        /// </summary>
        public int totalCount {
            get {
                return (top != null ? top.Length : 0) + (around != null ? around.Length : 0);
            }
        }
    }
}
