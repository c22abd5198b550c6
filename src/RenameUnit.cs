/*
 * Renames a unit, passing the nickname and an exchange_cash amount to the server. A parsed reply
 * replaces the force and the cached unit and replays events. Finally the rename is reported to
 * statistics with the unit's type.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class RenameUnit : RPCRequest
{
	public Response response;
	public int unitID;
	public string nickname;
	public int exchange_cash;

	public RenameUnit (int unitID, string nickname, int ex_cash)
	{
		this.unitID = unitID;
		this.nickname = nickname;
		exchange_cash = ex_cash;
		uri = "/api/rename-unit";
		param ["id"] = unitID.ToString ();
		param ["nickname"] = nickname;
		param["exchange_cash"] = ex_cash.ToString();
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
        // Runs after events are replayed and reads the unit type from the reply, not from the
        // cache.
        StatisticsHelper.FireEvent_Unit_Rename(response.unit.unit_type);
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonUnit unit;		
		public JsonEvent[] events;
	}
}
