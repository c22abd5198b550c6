/*
 * Asks the server to award a medal to a unit at a given slot index, then copies the returned force
 * and unit into the client's player state. Parse must fill the response before HandleResponse can
 * apply anything. Reply events play to completion before the medal statistic is sent.
 */
using System.Collections;
using UT.JSON;

public class AwardUnitMedal : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonUnit unit;
		public JsonEvent[] events;
	}

	public Response response = null;
	public int unitID;
	public string medalID;
	public int medalIndex;
	
	public AwardUnitMedal (int unitID, string medalID, int medalIndex)
	{
		this.unitID = unitID;
		this.medalID = medalID;
		this.medalIndex = medalIndex;;
		uri = "/api/award-unit-medal";
		// Ids travel as decimal strings, while the medal id is passed on as given.
		param["id"] = unitID.ToString ();
		param["medal"] = medalID;
		param["index"] = medalIndex.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		client.me.force = response.force;
		client.me.units.update (response.unit.id, response.unit);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		StatisticsHelper.SendAwardMedalEvent(this.medalID);
	}
}
