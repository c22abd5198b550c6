/*
 * Uses a tactic in a combat, aimed either at a position or at a unit plus a position. It applies
 * the force if present, plays events and sends an analytics event with the tactic id.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class UseTactic : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonCombatStatus combat;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public string combatID;
	public string tacticID;
	public string targetUnitID;
	public JsonPosition target;
	
	public UseTactic (string combatID, string tacticID, JsonPosition target)
	{
		this.combatID = combatID;
		this.tacticID = tacticID;
		this.target = target;
		
		uri = "/api/use-tactic";
		param ["id"] = combatID;
		param ["tactic"] = tacticID;
		// A null position sends an empty target.
		param ["target"] = target == null ? string.Empty : target.ToString ();
	}
	
	public UseTactic (string combatID, string tacticID, string targetUnit, JsonPosition target)
	{
		this.combatID = combatID;
		this.tacticID = tacticID;
		this.targetUnitID = targetUnit;
		this.target = target;

		uri = "/api/use-tactic";
		param ["id"] = combatID;
		param ["tactic"] = tacticID;
		// The unit form sends one comma-joined string under targets, e.g. unit "u7" at 3,4 gives
		// "u7,3,4", so target must not be null here.
		param ["targets"] = targetUnitID + "," + this.target.x + "," + this.target.y;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response != null && response.force != null) {
			client.me.SetForce (response.force, StatisticsHelper.SourceType.BattleStrategy);
		}

		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		// The analytics event is sent even when no response arrived.
		Dictionary<string, string> mapdata = new Dictionary<string, string>();
		mapdata["TacticID"] = this.tacticID;
		BaseExternalAPICaller.CallFlurryEvent("UseTactic", mapdata);
	}
	
}
