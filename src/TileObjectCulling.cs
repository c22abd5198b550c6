/*
 * Registers its object with the TilePanel at Start and again whenever its world position changes,
 * and removes it on destroy. SetActive turns rendering and behaviour on or off through cached
 * lists of components. BuildChildren fills those lists on first use, and MakeChildrenDirty clears
 * them so they are rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TileObjectCulling : MonoBehaviour {
	
	private Transform myTransform;
	private TilePanel tilePanel;
	private Vector3 prevPos = Vector3.zero;
	
	/// <summary>
	/// Building controls also go into comp_MonoBehaviours, so SetActive both calls
	/// CullingActivation on them and sets their enabled flag.
	/// </summary>
	private List<BuildingControl> comp_BuildingControls = new List<BuildingControl>();
	private List<MonoBehaviour> comp_MonoBehaviours = new List<MonoBehaviour>();
	private List<MeshRenderer> comp_MeshRenderers = new List<MeshRenderer>();
	private bool childrenDirty = true;
	
	private void Awake() {
		myTransform = transform;
	}
	
	private void AddMeshRenderer(MeshRenderer mr) {
		if (mr != null) {
			comp_MeshRenderers.Add(mr);
		}
	}
	
	private void AddMonoBehaviour(MonoBehaviour mb) {
		if (mb != null) {
			comp_MonoBehaviours.Add(mb);
		}
	}
	
	private void AddBuildingControl(BuildingControl mb) {
		if (mb != null) {
			comp_MonoBehaviours.Add(mb);		
			comp_BuildingControls.Add(mb);
		}
	}
	
	// private
	private void BuildChildren() {
		SmallUnitTK smallUnit = gameObject.GetComponent<SmallUnitTK>();
		AddMonoBehaviour(this);
		if (smallUnit == null) {
			AddBuildingControl(gameObject.GetComponent<BuildingControl>());
			AddMonoBehaviour(gameObject.GetComponent<tk2dSprite>());
			AddMeshRenderer(gameObject.GetComponent<MeshRenderer>());
			for (int i = 0; i < gameObject.transform.childCount; i++) {
				Transform child = gameObject.transform.GetChild(i);
				AddMeshRenderer(child.GetComponent<MeshRenderer>());
				AddMonoBehaviour(child.GetComponent<tk2dSprite>());
			}
		} else {
			AddMonoBehaviour(smallUnit);
			AddMonoBehaviour(smallUnit.body);
			AddMonoBehaviour(smallUnit.shadow);
			AddMonoBehaviour(smallUnit.body.gameObject.GetComponent<UnitControl>());
			AddMeshRenderer(smallUnit.body.gameObject.GetComponent<MeshRenderer>());
			if (smallUnit.shadow != null) {
				AddMeshRenderer(smallUnit.shadow.gameObject.GetComponent<MeshRenderer>());
			}
		}
	}
	
	private void Start() {
		tilePanel = WarcloudApp.TilePanel.GetComponent<TilePanel>();
		tilePanel.UpdateObject(gameObject);

		// An object created under an inactive parent starts deactivated.
		if (transform.parent.gameObject.active == false) {
			UIHelper.SetActive(gameObject, false);
		}
	}
	
	private void Update() {
		Vector3 pos = myTransform.position;
		if (pos != prevPos) {
			tilePanel.UpdateObject(gameObject);
			prevPos = pos;
		}
	}
	
	/// <summary>
	/// tilePanel is only set in Start, so an object destroyed before Start would throw here; the
	/// exception is logged instead of propagated.
	/// </summary>
	private void OnDestroy() {
		try {
			tilePanel.RemoveObject(gameObject);
		} catch (Exception e) {
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}
	}

	public void MakeChildrenDirty() {
		childrenDirty = true;
		comp_MonoBehaviours.Clear();
		comp_MeshRenderers.Clear();
		comp_BuildingControls.Clear();
	}
	
	public void SetActive(bool value) {
		if (childrenDirty) {
			BuildChildren();
			childrenDirty = false;
		}

		// If a cached component fails, for example because it was destroyed, the lists are marked
		// dirty so the next call rebuilds them.
		try {
			foreach (BuildingControl bc in comp_BuildingControls) {
				if (bc != null && bc.gameObject != null) {
					bc.CullingActivation(value);
				}			
			}
			foreach (MonoBehaviour mb in comp_MonoBehaviours) {
				mb.enabled = value;
			}
			foreach (MeshRenderer mr in comp_MeshRenderers) {
				mr.enabled = value;
			}
		} catch (Exception e) {
			Debug.LogWarning("activation error " + gameObject.name + e);
			MakeChildrenDirty();
		}
	}
}
