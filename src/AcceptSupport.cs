/*
 * Accepts or cancels one or more supports by ID in a single call, then walks each returned support
 * result. A result's untyped target is read as a hashtable and dispatched on its "kind". Depending
 * on that kind, it is parsed as a unit, building or invasion, stored in the player's matching
 * collection and passed to a caller-assigned callback. Every listed support is then removed from
 * the player's supports, and any returned events are replayed.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class AcceptSupport : RPCRequest
{
	public Response response;
	public int[] supportIDs;
	public bool cancel;
	
	/// <summary>
	/// Callback types the caller assigns so it can refresh game objects whose target was returned.
	/// </summary>
	public delegate void __UpdateGameUnit(JsonUnit _ju);
	public delegate void __UpdateGameBuilding(JsonBuilding _ju);
	public delegate void __UpdateInvasion(JsonInvasion _ju);
	
	public __UpdateGameUnit UpdateGameUnit;
	public __UpdateGameBuilding UpdateGameBuilding;
	public __UpdateInvasion UpdateInvasion;
	
	public AcceptSupport(int[] supportIDs, bool cancel)
	{		
		this.supportIDs = supportIDs;
		this.cancel = cancel;
		uri = "/api/accept-support";

		string[] ids = new string[supportIDs.Length];
		for (int i = 0; i < supportIDs.Length; ++i)
			ids[i] = supportIDs[i].ToString();
		
		// IDs go as one comma-separated value, e.g. {3, 7} becomes "3,7"; an empty array yields an
		// empty string.
		param["id"] = string.Join(",", ids);
		param["cancel"] = cancel.ToString();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		client.me.force = response.force;
		foreach (SupportResult supp in response.supports) {
			if(supp.target != null)
			{
				Hashtable targetH = (Hashtable)supp.target;
				
				string kind = (string)targetH["kind"];
				if(DebugHelper.enableLog) UnityEngine.Debug.Log("[Support] kind:" + kind);
				if(kind == "Unit")
				{
					// The parse and store happen only when a callback is assigned; with no
					// callback for this kind, the player's collection is left unchanged.
					if (UpdateGameUnit != null) {
						JsonUnit ju;
						UT.JSON.Loader.Parse(targetH, out ju);
						client.me.units.update(ju.id, ju);
						UpdateGameUnit(ju);
					}
				}
				else if(kind == "Building")
				{
					if (UpdateGameBuilding != null) {
						JsonBuilding jb;
						UT.JSON.Loader.Parse(targetH, out jb);
						client.me.buildings.update(jb.id, jb);
						UpdateGameBuilding(jb);
					}
				}
				else if(kind == "Invasion")
				{
					if (UpdateInvasion != null) {
						JsonInvasion ji;
						UT.JSON.Loader.Parse(targetH, out ji);
						client.me.invasions.update(ji.id, ji);
						UpdateInvasion(ji);
					}
				}
				else
				{
					if(DebugHelper.enableLog) UnityEngine.Debug.LogWarning("Unknown target kind: " + kind);
				}
			}
			// Removal happens for each result, whether or not it carried a target.
			client.me.supports.remove(supp.id);
		}
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	public class SupportResult
	{
		public int id;
		public object target;
		public JsonRewardType reward;
		public int count;
	}
	
	public class Response
	{
		public JsonForce force;
		public SupportResult[] supports;
		public JsonEvent[] events;
	}
}
