/*
 * Rescues one unit by ID. A parsed reply sets the force tagged as unit rescue, replaces the cached
 * unit with the returned one and replays any events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class RescueUnit : RPCRequest
{
	public Response response;
	public int unitID;
	public string nickname;

	public RescueUnit (int unitID)
	{
		this.unitID = unitID;
		uri = "/api/rescue-unit";
		param ["id"] = unitID.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		if (response == null) yield break;
		// SetForce is used instead of plain assignment so the change carries the unit-rescue
		// source type.
		client.me.SetForce (response.force, StatisticsHelper.SourceType.UnitRescue);
		client.me.units.update (response.unit.id, response.unit);
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonUnit unit;		
		public JsonEvent[] events;
	}
}
