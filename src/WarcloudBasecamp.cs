using UnityEngine;

/// <summary>
/// The basecamp's core script, the counterpart of WarcloudBattlefield: _Main adds it to the main
/// object when the basecamp loads and destroys it when another scene loads.
/// </summary>
public class WarcloudBasecamp : MonoBehaviour {

	void Start()
	{
		Util.wcbf_ = null;
		Util.wcbc_ = this;

		DragCamera dragCamera_ = WarcloudApp.Cam.groupObject.GetComponent<DragCamera>();
		Util.dragcambf_ = null;
		Util.dragcambc_ = dragCamera_;

		UpdateMainCameraPlanes();
	}

	void Update()
	{
		Util_Profiler.Begin(Util_Profiler.TARGET.WarcloudBasecamp_Update);

		UpdateMainCameraPlanes();

		Util_Profiler.End(Util_Profiler.TARGET.WarcloudBasecamp_Update);
	}

	/// <summary>
	/// The view of the camera on show, which the basecamp's animations test themselves against.
	/// </summary>
	void UpdateMainCameraPlanes()
	{
		WarcloudApp.BC.MainCameraPlanes = GeometryUtility.CalculateFrustumPlanes(WarcloudApp.Cam.mainCamera);
	}
}
