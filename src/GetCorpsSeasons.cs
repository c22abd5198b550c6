/*
 * Fetches the list of corps seasons into response.seasons with no parameters. HandleResponse does
 * nothing, so all use of the result is left to the caller.
 */
using System;
using System.Collections;
using UT;

public class GetCorpsSeasons : RPCRequest
{
    public Response response;

    public GetCorpsSeasons()
    {
        uri = "/api/get-corps-seasons";
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out response);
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
        /// <summary>
        /// Dates stay as the raw strings from the reply; nothing here parses them.
        /// </summary>
        public string start_date;
        public string end_date;
        public bool current;
    }

    public class Response
    {
        public Season[] seasons;

        [NonSerialized]
        public DateTime create_time;
        public Response() { create_time = DateTime.Now; }
    }
}
