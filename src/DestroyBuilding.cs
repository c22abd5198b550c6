/*
 * Destroys a building on the server, optionally paying with exchanged cash, then applies the new
 * force. The reply carries no building, so the building is removed locally by the id this request
 * was built with.
 */
using System.Collections;
using UT.JSON;

public class DestroyBuilding : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public int buildingID;
	public int exchange_cash;

	public DestroyBuilding (int buildingID, int ex_cash)
	{
		this.buildingID = buildingID;
        this.exchange_cash = ex_cash;
		
		uri = "/api/destroy-building";
		param ["id"] = buildingID.ToString ();
        // The exchange amount is sent as decimal text, "0" when none.
        param["exchange_cash"] = ex_cash.ToString();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{					
        if (response == null) yield break;
        client.me.SetForce(response.force, StatisticsHelper.SourceType.DestroyBuilding);
            
		client.me.buildings.remove (buildingID);

		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
}
