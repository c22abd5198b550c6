using UnityEngine;

using UI;

/// <summary>
/// Puts the fence around a training ground or a cemetery.
/// </summary>
public class TrainingFence : ScriptBase {
	GameObject fence;

	void Start () {
		fence = AddPrefab(gameObject, WarcloudApp.BC.TrainingFencePrefab, "fence");
		fence.transform.localPosition = Vector3.zero;
	}
}
