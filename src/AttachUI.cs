using UnityEngine;

/// <summary>
/// Keeps a panel under the UI camera over a battlefield object, adjustPos above it; the panel
/// keeps its own depth.
/// </summary>
public class AttachUI : MonoBehaviour
{
	public GameObject Owner;
	public Vector3 adjustPos;

	void LateUpdate()
	{
		if (Owner == null || WarcloudApp.Cam == null || WarcloudApp.UICam == null)
			return;

		Camera worldCam = WarcloudApp.Cam.mainCamera;
		Camera uiCam = WarcloudApp.UICam.uiCamera != null ? WarcloudApp.UICam.uiCamera.camera : null;
		if (worldCam == null || uiCam == null)
			return;

		Vector3 screen = worldCam.WorldToScreenPoint(Owner.transform.position + adjustPos);
		screen.z = uiCam.WorldToScreenPoint(transform.position).z;
		transform.position = uiCam.ScreenToWorldPoint(screen);
	}
}
