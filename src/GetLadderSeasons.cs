/*
 * Fetches the list of ladder seasons into Response; HandleResponse applies nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class GetLadderSeasons : RPCRequest
{
    public Response response = null;

    public GetLadderSeasons()
    {
        uri        =  "/api/get-ladder-seasons";
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }
	public class Season
	{
        public string id;
        public string name;
        public int order;
        public string start_date;
        public string end_date;
        public bool current;
    }
    public class Response
    {
        public Season[] seasons;
        /// <summary>
        /// create_time is NonSerialized and set by the constructor, so it marks when this Response
        /// was built locally.
        /// </summary>
        [NonSerialized]
        public DateTime create_time;
        public Response()
        {
            create_time = DateTime.Now;
        }
    }
}
