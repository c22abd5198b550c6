using UnityEngine;

using UI;

/// <summary>
/// Shows the finished ammo beside a bomb factory while its item is made and waiting.
/// </summary>
public class BombFactoryAmmoController : ScriptBase {
	BuildingControl _bc;

	GameObject ammo;

	void Start () {
		ammo = AddPrefab(gameObject, WarcloudApp.BC.BombFactoryAmmo, "ammo");
		ammo.transform.localPosition = Vector3.zero;
		UIHelper.SetActive(ammo, false);
	}

	void Update () {
		// BuildingControl may come later than this component, so it is looked up until found.
		if (_bc == null) {
			_bc = gameObject.GetComponent<BuildingControl>();
			if (_bc == null) {
				return;
			}
		}

		JsonBuilding jb = _bc.building_.jvalue_;
		bool finished = jb.current_item != null && jb.BuildItemCompleteTime.HasValue
			&& Time.realtimeSinceStartup >= jb.BuildItemCompleteTime.Value;
		if (ammo.activeSelf != finished) {
			UIHelper.SetActive(ammo, finished);
		}
	}
}
