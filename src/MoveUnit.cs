/*
 * Moves a unit, either by ID alone or with a target x, y and facing. The reply replaces the force,
 * updates the unit under the reply's id and applies the reward through the client, then events
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveUnit : RPCRequest {
	public Response response;
	public int unitID;
	public int x;
	public int y;
	public string direction;

	public MoveUnit(int unitID) {
		this.unitID = unitID;
		uri = "/api/move-unit";
		param["id"] = unitID.ToString();
	}
	
	public MoveUnit(int unitID, int x, int y, string direction) {
		this.unitID = unitID;
		this.x = x;
		this.y = y;
		this.direction = direction;
		uri = "/api/move-unit";
		param["id"] = unitID.ToString();
		param["x"] = x.ToString();
		param["y"] = y.ToString();
		// Only the first character of direction is sent, upper-cased, so "north" becomes "N";
		// direction must be non-empty.
		param["direction"] = direction [0].ToString ().ToUpper ();
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) yield break;
		client.me.force = response.force;
    client.me.units.update(response.unit.id, response.unit);
		client.OnReward(response.reward);

		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	public class Response {
		public JsonForce force;
		public JsonUnit unit;		
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
}
