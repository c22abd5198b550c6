/*
 * After a start delay, looks for missions not marked completed whose conditions already seem met
 * by local building, unit and unlock data, and asks the server to check the first one found. The
 * coroutine waits until that request returns, pauses, and scans again, and it ends after a pass
 * that sends nothing. The requested flag, cleared by either RPC handler, keeps only one request in
 * flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class AchievementChecker : MonoBehaviour {
	private bool requested = false;
	private float startDelayTime = 10.0f;
	private float nextCheckTime = 10.0f;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(CO_Check());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	IEnumerator CO_Check()
	{
		yield return new WaitForSeconds(startDelayTime);
		
		// Kept across passes, so a mission looked at in one pass, even one skipped as completed,
		// is not looked at again in a later pass.
		List<string> checkIDs = new List<string>();
		while(true) {
		
			int requestCount = 0;
			foreach(JsonAchievement ja in Mode.abs_me.missions.Values)
			{
				if(checkIDs.Contains(ja.id)) {
					continue;
				}
				checkIDs.Add(ja.id);
				
				if(ja.is_completed) {
					continue;
				}
				
				if(IsAssumeComplete(ja)) {
					RequestComplete(ja);
					requestCount ++;
					// Stops at the first request, so the scan goes on only after that request's
					// response has been waited for.
					break;
				}
			}
			
			while(requested) {
				yield return null;
			}
			
			// A pass that sent nothing means each remaining mission was already checked or not yet
			// satisfied, so the coroutine ends for good.
			if(requestCount > 0) {
				yield return new WaitForSeconds(nextCheckTime);
			} else {
				break;
			}
		}
	}
	
	bool IsAssumeComplete(JsonAchievement ja)
	{
		// Any exception, for example int.Parse failing on a non-numeric arg, is caught below and
		// makes the method return false.
		try {
		JsonAchievementType jat = Mode.meta.achievementTypes[ja.id];
		
		// One satisfied condition is enough to return true; the conditions do not have to hold
		// together.
		foreach(JsonAchievementConditionType jact in jat.conditions)
		{
			if(jact.category == "finish-construct-building") 
			{
				// The second space-separated token of target is the type compared: a target "A B"
				// checks type B, and a target with fewer than two tokens is skipped.
				string[] sl = jact.target.Split(' ');
				if(sl.Length >= 2) {
					string buildingType = sl[1];
					
					foreach(JsonBuilding jb in Mode.abs_me.buildings.Values) 
					{
						if(jb.building_type == buildingType) {
							if(jb.construct_remain_time == null) {
								return true;
							}
						}
					}
				}

			} else if(jact.category == "finish-upgrade-building") { 
				
				string[] sl = jact.target.Split(' ');
				if(sl.Length >= 2) {
					string buildingType = sl[1];
					int level = int.Parse(jact.arg);
					
					foreach(JsonBuilding jb in Mode.abs_me.buildings.Values) 
					{
						if(jb.building_type == buildingType) {
							if(jb.construct_remain_time == null) {
								if(jb.level >= level) {
									return true;
								}
							}
						}
					}
				}
			
			} else if(jact.category == "finish-build-unit") {
				
				string[] sl = jact.target.Split(' ');
				if(sl.Length >= 2) {
					string unit_type = sl[1];
					int count = jact.count;
					
					int counter = 0;
					foreach(JsonUnit ju in Mode.abs_me.units.Values) {
						if(ju.unit_type == unit_type) {
							counter ++;
						}
					}

					if(counter >= count) {
						return true;
					}
				}
			
			} else if(jact.category == "have-unlock") {
				string[] sl = jact.target.Split(' ');
				if(sl.Length >= 2) {
					string tp = sl[0];
					if(tp == "TacticType") 
					{	// 作戦カードの保持
						string ttid = sl[1];
						foreach(JsonGenericType jgt in Mode.abs_me.force.unlocks) {
							if(jgt.kind == "TacticType" && jgt.id == ttid) {
								return true;
							}
						}					
					} else if(tp == "UnitType") { 
						// ユニットの保持
						string ut = sl[1];
						foreach(JsonGenericType jgt in Mode.abs_me.force.unlocks) {
							if(jgt.kind == "UnitType" && jgt.id == ut) {
								return true;
							}
						}					
					}
				}
			}
			
			
		}
		
		} catch(System.Exception e) {
			if(DebugHelper.enableLog) {
				Debug.Log(e);
			}
		}
		return false;
	}
	
	void RequestComplete(JsonAchievement ja)
	{
		if(requested) {
			return;
		}
		
		requested = true;
		
		if(DebugHelper.enableLog) {
			JsonAchievementType jat = Mode.meta.achievementTypes[ja.id];
			Debug.Log("[ACHV RequestCompelte] " + jat.description);
		}
				
		CheckAchievement checkAchievement = new CheckAchievement(ja.id);
		Util.RPC_Send(checkAchievement, new RPCHandlers(
			new Delegate.MyOKHandler((object req, RPCClient client) => {
				CheckAchievement request = (CheckAchievement)req;
				try {
					Helper.Net.update_force(request.response.force);
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.Log(e);
					}
				}
				
				requested = false;
			}), new Delegate.MyErrorHandler((object req, RPCClient client) => {
				requested = false;
			}))
		);
	}
}
