/*
 * Searches corps by name. The matches stay in response.corps_result for the caller, and
 * HandleResponse runs returned events, then yields null once.
 */
using System.Collections;
using UT;

public class SearchCorps : RPCRequest
{
    public Response response;

    public SearchCorps(string name)
    {
        uri = "/api/search-corps";
        param["name"] = name;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
        // This final yield runs whether or not response was null.
        yield return null;
    }

    public class Response
    {
        public JsonCorpsRanking[] corps_result;
        public JsonEvent[] events;
    }
}
