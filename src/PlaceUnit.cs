/*
 * Places a unit on the map at x, y with a facing, sending only the upper-cased first letter of the
 * direction. This handler leaves the force untouched. It stores the returned unit when present and
 * replays events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class PlaceUnit : RPCRequest
{
	public Response response;
	public int unitID;
	public int x;
	public int y;
	public string direction;

	public PlaceUnit (int unitID, int x, int y, string direction)
	{
		this.unitID = unitID;
		this.x = x;
		this.y = y;
		this.direction = direction;
		uri = "/api/place-unit";
		param ["id"] = unitID.ToString ();
		param ["x"] = x.ToString ();
		param ["y"] = y.ToString ();
		// For example, "west" is sent as "W"; direction must be non-empty.
		param ["direction"] = direction[0].ToString().ToUpper();
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		if (response != null && response.unit != null) {
			client.me.units.update (response.unit.id, response.unit);
		}
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	public class Response
	{
		public JsonUnit unit;		
		public JsonEvent[] events;
	}
}
