/*
 * Keeps a static cache, keyed by building id, of the player's barrack-category buildings, each
 * paired with its type record and a unit count starting at zero.
 */
using System.Collections.Generic;


public class CheckBuildingSlotInfo
{
	public JsonBuilding		jbuilding;
	public JsonBuildingType	jtype;
	public int unitcount;

	public CheckBuildingSlotInfo(JsonBuilding _jvalue, JsonBuildingType _jtype)
	{
		jbuilding = _jvalue;
		jtype = _jtype;
		unitcount = 0;
	}
}

public class DataStructureCache
{
	// 건물 식별자, 거점확인에 쓰임.
	static Dictionary<int, CheckBuildingSlotInfo> buildingUnits_ = new Dictionary<int, CheckBuildingSlotInfo>();
	
	static public void ResetBuildingUnits()
	{
		// Clearing first makes each call rebuild the cache from Mode.abs_me instead of adding to
		// it.
		buildingUnits_.Clear();

		foreach( JsonBuilding bu in Mode.abs_me.buildings.Values ) {
			// Buildings with any construct_remain_time value are left out, as are ones whose type
			// is missing from Mode.meta.buildingTypes.
			if ( null != bu.construct_remain_time )
				continue;
			if ( DebugHelper.enableLog == true )
				UnityEngine.Debug.Log(bu.id + ":" + bu.building_type);
			JsonBuildingType OutObject;
			if ( Mode.meta.buildingTypes.TryGetValue(bu.building_type, out OutObject) ) {
				if ( "barrack" == OutObject.category ) {
					buildingUnits_.Add(bu.id, new CheckBuildingSlotInfo(bu, OutObject));
				}
			}
		}
	}
	
	static public JsonBuilding GetDeployableBuilding(JsonUnit _ju)
	{
		foreach ( CheckBuildingSlotInfo bu in buildingUnits_.Values ) {
			if ( DebugHelper.enableLog == true )
				UnityEngine.Debug.Log(bu.unitcount);
		}
		
		return null;
	}
}
