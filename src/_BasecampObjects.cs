/*
 * Caches the basecamp's prefabs and keeps public references to the basecamp's managers, cameras
 * and object groups. Each prefab property loads its object on first read and keeps it in a private
 * field. Most properties load from the "anim" asset bundle returned by _Main.GetAsset. Some load
 * from Resources under "Prefabs_BC/", and one loads from the "buildingani" bundle. The other
 * public fields have no loading logic, and HideInInspector only hides them in Unity's inspector.
 */
using UnityEngine;
using System;

[Serializable()]
public class _BasecampObjects
{
	private GameObject mFloorTile = null;
	public GameObject FloorTile
	{
		// Every prefab property works this way: the loader fills the private field through its out
		// parameter and also returns it, so one expression both caches and returns the object. If
		// the load gives null, the field stays null, and every later read tries the load again.
		get { return (mFloorTile == null) ? LoadFromAsset(out mFloorTile, "FloorTile") : mFloorTile; }
	}
	
	private GameObject mMapCovers = null;
	public GameObject MapCovers
	{
		// This property loads through Resources rather than an asset bundle, so the name is looked
		// up under "Prefabs_BC/".
		get { return (mMapCovers == null) ? Load(out mMapCovers, "MapCovers") : mMapCovers; }
	}
	
	private GameObject mSelectTile = null;
	public GameObject SelectTile
	{
		get { return (mSelectTile == null) ? Load(out mSelectTile, "SelectTile") : mSelectTile; }
	}
	
	private GameObject mSurroundings = null;
	public GameObject Surroundings
	{
		get { return (mSurroundings == null) ? Load(out mSurroundings, "Surroundings") : mSurroundings; }
	}
	
	private GameObject mZeroCube = null;
	public GameObject ZeroCube
	{
		get { return (mZeroCube == null) ? Load(out mZeroCube, "ZeroCube") : mZeroCube; }
	}
	
	public _CameraObjects Cameras;
	public GameObject FloorLight;

	[HideInInspector] public _BasecampUIObjects UI;
	[HideInInspector] public _BasecampTooltipObjects TT;
	public _BasecampSharedObjects SH;
	[HideInInspector] public _BasecampFXObjects FX;
	
	[HideInInspector] public WarcloudBasecamp CoreScript;
	[HideInInspector] public Plane[] MainCameraPlanes;
	
	[HideInInspector] public CampManager camp;
	[HideInInspector] public CemeteryManager cemetery;

	private GameObject mBuildingSpritePrefab = null;
	public GameObject BuildingSpritePrefab
	{
		get { return (mBuildingSpritePrefab == null) ? LoadFromAsset(out mBuildingSpritePrefab, "BuildingSprite") : mBuildingSpritePrefab; }
	}

	private GameObject mBuildingPartPrefab = null;
	public GameObject BuildingPartPrefab
	{
		get { return (mBuildingPartPrefab == null) ? LoadFromAsset(out mBuildingPartPrefab, "BuildingPart") : mBuildingPartPrefab; }
	}

	private GameObject mTrainingFencePrefab = null;
	public GameObject TrainingFencePrefab
	{
		get { return (mTrainingFencePrefab == null) ? LoadFromAsset(out mTrainingFencePrefab, "TrainingFence") : mTrainingFencePrefab; }
	}

	private GameObject mBombFactoryAmmo = null;
	public GameObject BombFactoryAmmo
	{
		get { return (mBombFactoryAmmo == null) ? Load(out mBombFactoryAmmo, "BombFactoryAmmoX") : mBombFactoryAmmo; }
	}

	private GameObject mSignalManBackPanel = null;
	public GameObject SignalManBackPanel
	{
		get { return (mSignalManBackPanel == null) ? Load(out mSignalManBackPanel, "SignalManBackPanel") : mSignalManBackPanel; }
	}
	
	private GameObject mBuildingMarkPrefab = null;
	public GameObject BuildingMarkPrefab
	{
		get { return (mBuildingMarkPrefab == null) ? LoadFromAsset(out mBuildingMarkPrefab, "BuildingMark") : mBuildingMarkPrefab; }
	}
	
	private GameObject mTilePanelPrefab = null;
	public GameObject TilePanelPrefab
	{
		get { return (mTilePanelPrefab == null) ? LoadFromAsset(out mTilePanelPrefab, "TilePanel") : mTilePanelPrefab; }
	}
	
	private GameObject mMapCoverPrefab = null;
	public GameObject MapCoverPrefab
	{
		get { return (mMapCoverPrefab == null) ? Load(out mMapCoverPrefab, "MapCoverSprite") : mMapCoverPrefab; }
	}

	private GameObject mMoveArrowPrefab = null;
	public GameObject MoveArrowPrefab
	{
		get { return (mMoveArrowPrefab == null) ? LoadFromAsset(out mMoveArrowPrefab, "move_arrow_building") : mMoveArrowPrefab; }
	}

	private GameObject mUnitPrefab = null;
	public GameObject UnitPrefab
	{
		get { return (mUnitPrefab == null) ? LoadFromAsset(out mUnitPrefab, "smallunit_2d") : mUnitPrefab; }
	}

	private GameObject mBuildingAnimationPrefab = null;
	public GameObject BuildingAnimationPrefab
	{
		get { return (mBuildingAnimationPrefab == null) ? LoadFromAsset(out mBuildingAnimationPrefab, "DummyBuildingAnimation") : mBuildingAnimationPrefab; }
	}

	private GameObject mBuildingAnimationInAssetbundlePrefab = null;
	public GameObject BuildingAnimationInAssetbundlePrefab
	{
		// This is the only property backed by the "buildingani" bundle, and its field is the only
		// one that ClearAssetBundleObjects resets.
		get { return (mBuildingAnimationInAssetbundlePrefab == null) ? LoadFromAssetBANI(out mBuildingAnimationInAssetbundlePrefab, "BuildingAniAssetBundle") : mBuildingAnimationInAssetbundlePrefab; }
	}

	/// <summary>
	/// Clears the cached reference so that the next read of BuildingAnimationInAssetbundlePrefab
	/// calls LoadFromAssetBANI again; all other cached prefabs are kept.
	/// </summary>
	public void ClearAssetBundleObjects()
	{
		mBuildingAnimationInAssetbundlePrefab = null;
	}

	[HideInInspector] public GameObject LoadingScene;

	private GameObject Load(out GameObject container, string prefabeName)
	{
		// The name is added to the folder prefix, so "ZeroCube" becomes "Prefabs_BC/ZeroCube". If
		// nothing is found, or the asset is not a GameObject, the result is null and no error is
		// logged.
		UnityEngine.Object obj = Resources.Load("Prefabs_BC/" + prefabeName);
		container = obj as GameObject;
		return container;
	}

	private GameObject LoadFromAsset(out GameObject container, string prefabeName)
	{
		// This typed Load looks only for GameObject assets with this name, and the as-cast turns
		// any miss into null before the check below.
		container = _Main.GetAsset("anim").Load(prefabeName, typeof(GameObject)) as GameObject;
		if(container == null) 
		{
			Debug.LogError("asset loading error! "+prefabeName);
		}
		return container;
	}

	private GameObject LoadFromAssetBANI(out GameObject container, string prefabName)
	{
		AssetBundle bundle = _Main.GetAsset("buildingani");
		// This Load passes no type, so an asset of another type with this name casts to null and
		// reaches the error log.
		container = bundle.Load(prefabName) as GameObject;
		if(container == null) 
		{
			Debug.LogError("asset loading error! "+prefabName);
		}
		return container;
	}
}
