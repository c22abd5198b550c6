/*
 * Starts upgrading a building, optionally paying with exchanged cash. It then applies the returned
 * force and building, plays events and reports the exchange labelled with the building type.
 */
using System.Collections;
using UT.JSON;

public class StartUpgradeBuilding : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonBuilding building;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public int buildingID;
	public int exchange_cash;

	public StartUpgradeBuilding (int buildingID, int ex_cash)
	{
		this.buildingID = buildingID;
        this.exchange_cash = ex_cash;
		
		uri = "/api/start-upgrade-building";
		param ["id"] = buildingID.ToString ();
        // Sent as decimal text, e.g. 0 gives "0".
        param["exchange_cash"] = string.Empty + ex_cash;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{					
		if (response == null) yield break;
		// The UpgradeBuilding source tags this force change for statistics.
		client.me.SetForce (response.force, StatisticsHelper.SourceType.UpgradeBuilding);
		client.me.buildings.update (response.building.id, response.building);

		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

        StatisticsHelper.SendExchangeCashEvent(exchange_cash, "StartUpgradeBuildingg "+ response.building.building_type);
	}
	
}
