/*
 * Rerolls a unit's medals, as a power roll when fever_point is positive, optionally paying with
 * exchanged cash. HandleResponse records the coin spent, stores the new force and reports the roll
 * type for the unit.
 */
using System.Collections;
using UT.JSON;

public class GetUnitMedals : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public string[] medals;
	}

	public Response response = null;
	public int unitID;
	public int exchange_cash;

	public int fever_point;

    public GetUnitMedals (int unitID, int fever_point, int ex_cash)
    {
		this.unitID = unitID;
        this.exchange_cash = ex_cash;
		this.fever_point = fever_point;
		uri = "/api/get-unit-medals";
		param["id"] = unitID.ToString ();
		param["fever_point"] = fever_point.ToString ();
        param["exchange_cash"] = string.Empty + ex_cash;
    }

	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		// The coin spent is taken from the old force before it is replaced, e.g. 500 before and
		// 450 after gives 50. Swapping this with the next line would make both sides the same
		// object and record zero.
		StatisticsHelper.SetReroll(client.me.force.coin - response.force.coin, false);
		client.me.force = response.force;

		BaseExternalAPICaller.CallFlurryEvent("GetUnitMedals");

		string medals = string.Empty;
		foreach (string m in response.medals)
			medals += m + " ";

		string rollType = string.Empty;
		if(fever_point <= 0)
		{
			rollType = "Roll";
		} 
		else 
		{
			rollType = "Power Roll";
		}

		StatisticsHelper.FireEvent_Unit_MedalReroll(rollType, unitID.ToString());
		yield break;
	}
}
