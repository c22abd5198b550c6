/*
 * Fetches ladder history records, either the player's own or those for a given id, into Response.
 * Nothing is applied to client state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class GetLadderHistory : RPCRequest
{
    public Response response = null;

    public GetLadderHistory()
    {
        uri        =  "/api/get-ladder-history";
    }
    public GetLadderHistory(string id)
    {
        uri     =  "/api/get-ladder-history";
        param["id"] = id;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }
	public class LadderHistory
	{
        public string version;
        public string id;
        public string status;
        public int random_seed;
        public JsonLadderForce attacker;
        public JsonLadderForce defender;

        public int created;

        public bool applied;

        public int max_turn;
    }
    public class Response
    {
        public LadderHistory[] history;
        
        /// <summary>
        /// create_time is marked NonSerialized and set in the constructor, so it holds when this
        /// object was built on the device, not a value from the server.
        /// </summary>
        [NonSerialized]
        public DateTime create_time;
        public Response()
        {
            create_time = DateTime.Now;
        }
    }
}
