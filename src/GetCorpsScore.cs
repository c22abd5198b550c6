/*
 * Fetches the corps score for a season as a single int. HandleResponse does nothing, so the caller
 * reads response.corps_score directly once the request has completed.
 */
using System.Collections;
using UT;

public class GetCorpsScore : RPCRequest
{
    public Response response;

    public GetCorpsScore(string season)
    {
        uri = "/api/get-corps-score";
        param["season"] = season;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }

    public class Response
    {
        public int corps_score;
    }
}
