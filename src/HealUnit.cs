/*
 * Holds two healing requests: HealUnit for a single unit and BulkHealUnit for a comma-joined list
 * of unit IDs. Both pass an exchange_cash amount to the server and store the returned force tagged
 * as unit recovery. They write back every returned unit, replay events, and finally report the
 * exchange-cash amount to statistics with a label naming the action.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class HealUnit : RPCRequest
{
    public Response response;
    public int unitID;
    public int exchange_cash;

    public HealUnit (int unitID, int ex_cash)
    {
        this.unitID = unitID;
        exchange_cash = ex_cash;
        uri = "/api/heal-unit";
        param["id"] = unitID.ToString ();
        param["exchange_cash"] = ex_cash.ToString ();
    }
    
    public override void Parse (Hashtable h)
    {		
        UT.JSON.Loader.Parse (h, out response);
    }
    
    public override IEnumerator HandleResponse (RPCClient client)
    {		        
        if (response == null) yield break;
        client.me.SetForce (response.force, StatisticsHelper.SourceType.UnitRecovery);
        client.me.units.update (response.unit.id, response.unit);
        
        if (response != null && response.events != null) {
            yield return client.StartCoroutine (client.OnEvents (response.events));
        }

        // Reported after events are replayed; the label carries the healed unit's type, read from
        // the reply.
        StatisticsHelper.SendExchangeCashEvent(exchange_cash, "HealUnit " + response.unit.unit_type);
    }
    
    public class Response
    {
        public JsonForce force;
        public JsonUnit unit;
        public JsonGameItem item;		
        public JsonEvent[] events;
    }
}

public class BulkHealUnit : RPCRequest
{
	public Response response;
    public int exchange_cash;

    public BulkHealUnit(int[] unitIDs, int ex_cash)
	{
        this.exchange_cash = ex_cash;
		uri = "/api/bulk-heal-unit";
		string[] ids = new string[unitIDs.Length];
		for (int i = 0; i < ids.Length; i++)
			ids[i] = unitIDs[i].ToString();
		
		// IDs are joined with commas, e.g. {4, 9, 12} gives "4,9,12".
		param["ids"] = string.Join(",", ids);
        param["exchange_cash"] = ex_cash.ToString();
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		if (response == null) yield break;
		client.me.SetForce (response.force, StatisticsHelper.SourceType.UnitRecovery);
		// Each unit in the reply replaces its cached entry by ID; cached units not in the reply
		// keep their state.
		foreach (JsonUnit unit in response.units) {					
			client.me.units.update (unit.id, unit);
		}
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

        StatisticsHelper.SendExchangeCashEvent(exchange_cash, "BulkHealUnit");
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonUnit[] units;
		public JsonGameItem item;		
		public JsonEvent[] events;
	}
	
}
