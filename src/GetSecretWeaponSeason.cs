/*
 * Fetches season data for one category. The category is kept in a public field as well as sent, so
 * it can be read after the request finishes. HandleResponse only runs returned events.
 */
using System.Collections;
using UT;

public class GetSecretWeaponSeason : RPCRequest
{
    public Response response;
    public string category;

    public GetSecretWeaponSeason(string _category)
    {
        uri = "/api/get-secret-weapon-season";
        category = _category;
        param["category"] = _category;
    }


    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // Both null cases are covered in one check, and either one ends the coroutine with no
        // steps.
        if (this.response != null
            && this.response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(this.response.events));
        }
    }

    public class Response
    {
        public JsonSWSeason sw_season;
        public JsonEvent[] events;
    }
}
