/*
 * Merges several buildings into a new building type on the server, optionally paying with
 * exchanged cash. The reply's force and single resulting building replace local state, then events
 * play and the exchange is reported with the new building's id.
 */
using System.Collections;
using UT.JSON;

public class MixBuilding : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonBuilding building;
		public JsonEvent[] events;
	}
	
	public Response response = null;
    public int exchange_cash;
	
	public MixBuilding (string new_building_type, int[] buildingIDs, int ex_cash)
	{
        this.exchange_cash = ex_cash;
		uri = "/api/mix-building";
		param ["new_building_type"] = new_building_type;
		// Source ids go as one comma-joined list, e.g. {2, 5} gives "2,5".
		string[] ts = new string[buildingIDs.Length];
		for (int i = 0; i < ts.Length; i++)
			ts [i] = buildingIDs [i].ToString ();
		param ["ids"] = string.Join (",", ts);
        param["exchange_cash"] = string.Empty + ex_cash;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{			
		if (response == null) yield break;
		client.me.force = response.force;
		client.me.buildings.update (response.building.id, response.building);

		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
		
		StatisticsHelper.SendExchangeCashEvent(exchange_cash, "MixBuilding "+response.building.id);
	}
	
}
