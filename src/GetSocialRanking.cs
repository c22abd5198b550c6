using System.Collections;
using System.Collections.Generic;
using UT.JSON;

/// <summary>
/// Fetches the player's social ranking and stores it in the local rankings under its id.
/// </summary>
public class GetSocialRanking : RPCRequest
{
    public Response response = null;

    public GetSocialRanking()
    {
        uri = "/api/social-ranking";
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // A reply without social_ranking leaves the local rankings untouched.
        if (response.social_ranking != null)
        {
            client.me.rankings.update(response.social_ranking.id, response.social_ranking);
        }
        yield break;
    }

    public class Response
    {
        public JsonSocialRanking       social_ranking;
    }
}
