/*
 * Asks the server to put a medal on an aide at a slot index, then stores the returned force and
 * aide and runs any events. After the events finish, it reports the medal id to statistics.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class AwardAideMedal : RPCRequest
{
    public Response response = null;

    public string aideID;
    public string medalID;
    public int medalIndex;
    
    public AwardAideMedal(string aideID, string medalID, int medalIndex)
    {
        this.aideID  = aideID;
        this.medalID = medalID;
        this.medalIndex = medalIndex;
        uri = "/api/award-aide-medal";
        param["id"] = aideID;
        param["medal"] = medalID;
        // The slot index is sent as a decimal string, for example 2 becomes "2".
        param["index"] = medalIndex.ToString();
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        client.me.aides.update(response.aide.id, response.aide);
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        // This runs only after the events coroutine completes, and only when a reply was parsed,
        // because the null check above ends the coroutine first.
        StatisticsHelper.SendAideAwardMedalEvent(medalID);
    }

    public class Response
    {
        public JsonForce         force;
        public JsonAide          aide;
        public JsonEvent[]       events;
    }
}
