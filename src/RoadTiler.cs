/*
 * Chooses a road tile's sprite variant and mirroring from which neighbouring tiles hold the same
 * building type. RefreshTile reads the map around the tile and packs the matches into a decimal
 * code. It looks that code up in the shared connectDic and appends the matching typePostfix to the
 * sprite name saved at Init, then flips the sprite into the required orientation. Init runs
 * lazily, so RefreshTile also works before Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoadConnectInfo {
	public RoadTiler.Type		type;
	public bool					flipX;
	public bool					flipY;
	public RoadConnectInfo(RoadTiler.Type _type, bool _flipX, bool _flipY) {
		type = _type;
		flipX = _flipX;
		flipY = _flipY;
	}
}

public class RoadTiler : MonoBehaviour {
	public enum Type {
		One,
		Way1,
		Way1RU,
		Way1LU,
		Way1RD,
		Way2,
		WayC,
		WayU,
		WayU2,
		Way3,
		Way3U,
		Way4,
		Max,
	}
	
	tk2dSprite					mSprite;
	string						mOrgSpriteName;
	string						myBuildingType;

	/// <summary>
	/// Indexed by the Type ordinal, so the order must match the enum: twelve entries for the twelve
	/// values before Max. For example, Way1RD maps to "_d4".
	/// </summary>
	public static string[] typePostfix = new string[] { string.Empty,"_d", "_d2", "_d3", "_d4", "_l", "_c", "_u", "_u2", "_t", "_t2", "_x" };

	/// <summary>
	/// Keys are neighbour codes from RefreshTile, with one decimal digit per check. The sixteen
	/// keys cover every combination of the first four checks; for example, 101 and 1010 are both
	/// Way2, the second mirrored on x. The table is built once and shared by all instances.
	/// </summary>
	static void InitConnectDic() {
		connectDic = new Dictionary<int, RoadConnectInfo>();
		connectDic.Add( 0, new RoadConnectInfo(Type.One, false, false));
		connectDic.Add( 1, new RoadConnectInfo(Type.Way1, false, false));
		connectDic.Add( 10, new RoadConnectInfo(Type.Way1RD, false, false));
		connectDic.Add( 100, new RoadConnectInfo(Type.Way1RU, false, false));
		connectDic.Add( 1000, new RoadConnectInfo(Type.Way1LU, false, false));
		
		connectDic.Add( 101, new RoadConnectInfo(Type.Way2, false, false));
		connectDic.Add( 1010, new RoadConnectInfo(Type.Way2, true, false));
		connectDic.Add( 1001, new RoadConnectInfo(Type.WayC, false, false));
		connectDic.Add( 110, new RoadConnectInfo(Type.WayC, true, false));
		connectDic.Add( 1100, new RoadConnectInfo(Type.WayU2, false, false));
		connectDic.Add( 11, new RoadConnectInfo(Type.WayU, false, false));
		
		connectDic.Add( 1101, new RoadConnectInfo(Type.Way3, false, false));
		connectDic.Add( 1110, new RoadConnectInfo(Type.Way3, true, false));
		connectDic.Add( 1011, new RoadConnectInfo(Type.Way3U, true, false));
		connectDic.Add( 111, new RoadConnectInfo(Type.Way3U, false, false));
		
		connectDic.Add( 1111, new RoadConnectInfo(Type.Way4, false, false));
	}
	static Dictionary<int, RoadConnectInfo>			connectDic;
	
	bool mInit = false;
	
	// Use this for initialization
	void Start () {
		Init();
	}
	
	void Init() {
		if (!mInit) {
			if (connectDic == null) {
				InitConnectDic();
			}
			BuildingControl bc = GetComponent<BuildingControl>();
			if (bc != null) {
				myBuildingType = bc.building_.Type.id_;
			}
			mSprite = gameObject.GetComponent<tk2dSprite>();
			// The base name is kept so each refresh appends a postfix to the original name, not to
			// an already suffixed one.
			mOrgSpriteName = mSprite.GetCurrentSpriteDef().name;
			mInit = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void RefreshTile() {
		Init();
		
		if(mSprite == null) return;
		
		MapHelper mapHelper = WarcloudApp.mapBuildingHelper;
		Vector3 tilePos		= mapHelper.GetTilePos(transform.localPosition);
		
		Util.TileCheckInfo[] roadCheckInfo = Util.tileCheckInfo;
		
		int tileX = (int)tilePos.x;
		int tileY = (int)tilePos.y;
		
		int size = roadCheckInfo.GetLength(0);
		int amount = 1;
		int wayInfo = 0;
		// Check i adds 10^i when its neighbour matches: matches at checks 0 and 2 give 1 + 100 =
		// 101. A status of zero or less counts as empty; a positive status is the building order
		// used to find the type. A code with no key leaves the sprite unchanged.
		for (int i = 0; i < size; i++, amount *= 10) {
			Util.TileCheckInfo info = roadCheckInfo[i];
			int nx = tileX + info.tileGapX * 1;
			int ny = tileY + info.tileGapY * 1;

			int status = mapHelper.GetMapStatus(nx, ny);
			if (status <= 0) continue;
			
			int buildingOrder	= status;
			string buildingType = Util.GetBuildingType(buildingOrder);
			if (buildingType == myBuildingType) {
				wayInfo += amount;
			}
		}
	
		RoadConnectInfo connectInfo;
		if (connectDic.TryGetValue(wayInfo, out connectInfo)) {
			string spName = mOrgSpriteName + typePostfix[(int)connectInfo.type];
			mSprite.spriteId = mSprite.GetSpriteIdByName(spName);
			
			float scaleX;
			float scaleY;
			Vector3 v3 = mSprite.transform.localScale;
			scaleX = v3.x;
			Vector3 v32 = mSprite.transform.localScale;
			scaleY = v32.y;
			Vector3 v33 = mSprite.scale;
			// The effective sign is the sprite scale times the transform scale, and the sprite
			// flips only when that sign disagrees with the wanted flip. For example, flipX true
			// with 1 × 1 > 0 calls FlipX; a zero product is left alone.
			float org_scaleX = v33.x * scaleX;
			if (((connectInfo.flipX == true) && (org_scaleX > 0f)) ||
			    ((connectInfo.flipX == false) && (org_scaleX < 0f))) {
				mSprite.FlipX();
			}
			float org_scaleY = mSprite.scale.y * scaleY;
			if (((connectInfo.flipY == true) && (org_scaleY > 0f)) ||
			    ((connectInfo.flipY == false) && (org_scaleY < 0f))) {
				mSprite.FlipY();
			}
		}
		
		Util.SetGroundShader(gameObject, false);
	}
}
