using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script of the basecamp's tile panel, the parent of its buildings and units. Objects reported
/// here are culled against the camera's view through their TileObjectCulling; buildings whose
/// timers must run while culled are updated from here until they run again themselves.
/// </summary>
public class TilePanel : MonoBehaviour {

	/// <summary>
	/// Set to cull every object again on the next Update, as after new objects are added.
	/// </summary>
	[HideInInspector] public bool forceUpdate;

	// Each reported object, and whether it was last left shown.
	private Dictionary<GameObject, bool> mObjects = new Dictionary<GameObject, bool>();
	private List<GameObject> mMovedObjects = new List<GameObject>();
	private Dictionary<GameObject, BuildingControl> mBuildingEventUpdater = new Dictionary<GameObject, BuildingControl>();

	// The world corners of the view last culled against.
	private Vector3 mViewMin;
	private Vector3 mViewMax;

	/// <summary>
	/// Reports a new or moved object; it is culled on the next Update.
	/// </summary>
	public void UpdateObject(GameObject go)
	{
		if (!mObjects.ContainsKey(go)) {
			mObjects.Add(go, true);
		}
		if (!mMovedObjects.Contains(go)) {
			mMovedObjects.Add(go);
		}
	}

	public void RemoveObject(GameObject go)
	{
		mObjects.Remove(go);
		mMovedObjects.Remove(go);
		mBuildingEventUpdater.Remove(go);
	}

	/// <summary>
	/// The building's events are updated each frame for as long as its own Update does not run.
	/// </summary>
	public void AddToBuildingEventUpdater(GameObject go, BuildingControl bc)
	{
		mBuildingEventUpdater[go] = bc;
	}

	void Update()
	{
		UpdateBuildingEvents();

		Camera cam = (WarcloudApp.Cam != null) ? WarcloudApp.Cam.mainCamera : null;
		if (cam == null) {
			return;
		}

		// The view's corners on the plane of the tiles.
		float depth = Mathf.Abs(transform.position.z - cam.transform.position.z);
		Vector3 viewMin = cam.ScreenToWorldPoint(new Vector3(0f, 0f, depth));
		Vector3 viewMax = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, depth));

		List<GameObject> targets;
		if (forceUpdate || viewMin != mViewMin || viewMax != mViewMax) {
			forceUpdate = false;
			mViewMin = viewMin;
			mViewMax = viewMax;
			targets = new List<GameObject>(mObjects.Keys);
		} else {
			targets = new List<GameObject>(mMovedObjects);
		}
		mMovedObjects.Clear();

		foreach (GameObject go in targets) {
			Cull(go);
		}
	}

	void Cull(GameObject go)
	{
		bool shown;
		if (!mObjects.TryGetValue(go, out shown)) {
			return;
		}
		if (go == null) {
			mObjects.Remove(go);
			return;
		}

		TileObjectCulling culling = go.GetComponent<TileObjectCulling>();
		if (culling == null) {
			return;
		}

		// An object counts as in view while any part of its footprint may be, so the view is
		// grown by the object's size in tile widths.
		Vector3 pos = go.transform.position;
		float margin = Util.GetBuildingSize(go) * WarcloudApp.TileWidth;
		bool inView = pos.x > mViewMin.x - margin && pos.x < mViewMax.x + margin
			&& pos.y > mViewMin.y - margin && pos.y < mViewMax.y + margin;

		if (inView != shown) {
			mObjects[go] = inView;
			culling.SetActive(inView);
		}
	}

	void UpdateBuildingEvents()
	{
		if (mBuildingEventUpdater.Count == 0) {
			return;
		}

		foreach (KeyValuePair<GameObject, BuildingControl> pair in new List<KeyValuePair<GameObject, BuildingControl>>(mBuildingEventUpdater)) {
			BuildingControl bc = pair.Value;
			if (bc == null || bc.isActiveAndEnabled) {
				mBuildingEventUpdater.Remove(pair.Key);
			} else {
				bc.UpdateEvents();
			}
		}
	}
}
