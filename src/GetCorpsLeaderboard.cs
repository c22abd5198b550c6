/*
 * Fetches the corps leaderboard for a season. The corps_top and corps_around rankings come back in
 * response for the caller. HandleResponse does nothing, so returned events are not run here.
 */
using System;
using System.Collections;
using UT;

public class GetCorpsLeaderboard : RPCRequest
{
    public Response response;

    public GetCorpsLeaderboard(string season)
    {
        uri = "/api/get-corps-leaderboard";
        param["season"] = season;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }

    public class Response
    {
        public JsonCorpsRanking[] corps_top;
        public JsonCorpsRanking[] corps_around;
        public JsonEvent[] events;

        /// <summary>
        /// Set to the local DateTime.Now when the Response is constructed, and marked
        /// NonSerialized.
        /// </summary>
        [NonSerialized]
        public DateTime create_time;
        public Response() { create_time = DateTime.Now; }
    }
}
