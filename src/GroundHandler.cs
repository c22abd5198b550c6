/*
 * Handles presses, drags and clicks on the ground. Presses go straight to the drag camera. A click
 * that follows less than 10 units of dragging deselects everything, and two such clicks within
 * 0.25 s count as a double click. A double click toggles between two zoom levels in basecamp and
 * toggles the battle camera zoom in battle. Zooms run as a coroutine that disables camera dragging
 * while it runs and restores it afterwards.
 */
using UnityEngine;
using System.Collections;

public class GroundHandler : MonoBehaviour {
	
	DragCamera dragCam_;
	Vector2 totalDragDelta = Vector2.zero;
	bool zoomDisableDrag = false;
	float clickTime;

	bool updatingZoom = false;
	bool stopZoom = false;

	public float zoomSpeed = 10;

	protected bool deselect = true;

	#region Init
	void Init()
	{
		if (dragCam_ == null) {
			dragCam_ = WarcloudApp.Cam.groupObject.GetComponent<DragCamera>();
		}
	}
	#endregion Init


	#region From GroundEvent
	protected virtual void OnPress(bool pressed) {
		Init();
		dragCam_.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		if (pressed) {
			deselect = true;
			totalDragDelta = Vector2.zero;
		}
	}

	protected virtual void OnDrag(Vector2 delta) {
		totalDragDelta += delta;
		if (totalDragDelta.magnitude >= 10f) {
			deselect = false;
		}
	}

	protected virtual void OnClick() {
		if (deselect) {
			Util.DeselectAll(gameObject);
			float now = Time.realtimeSinceStartup;
			// Uses real time, so the game's time scale does not change the double-click window.
			if (clickTime + 0.25f > now) {
				SendMessage("__OnDoubleClick", SendMessageOptions.DontRequireReceiver);
			}
			clickTime = now;
		}
	}
	#endregion From GroundEvent
	

	#region Basecamp
	public void ChangeMaxZoomOut() {
		Init();
		if (dragCam_.isEnable()) {
			dragCam_.disable();
			zoomDisableDrag = true;
		}
		StartCoroutine(UpdateZoom(PConf.Ins.Value.bc_zoom_max + 400));
	}
	
	public void ChangeMinZoomOut() {
		Init();
		if (dragCam_.isEnable()) {
			dragCam_.disable();
			zoomDisableDrag = true;
		}
		StartCoroutine(UpdateZoom(PConf.Ins.Value.bc_zoom_max));
	}

	void __OnDoubleClick()
	{
		if (DebugHelper.enableLog) {
			Debug.Log("OnDoubleClick: " + name);
		}
		
		if (WarcloudApp.Main.Script.isBasecamp) {
			Init();
			
			if (dragCam_.isEnable()) {
				dragCam_.disable();
				zoomDisableDrag = true;
			}
			
			float currentZoom = PConf.Ins.Value.bc_zoom_val;
			float maxZoom = PConf.Ins.Value.bc_zoom_max;

			// From max up to just under max+250, the next target is max+250. Anything else,
			// including the max+400 set by ChangeMaxZoomOut, returns to max.
			if (currentZoom >= maxZoom && currentZoom < maxZoom + 250) {
				StartCoroutine(UpdateZoom(maxZoom + 250));
			} else {
				StartCoroutine(UpdateZoom(maxZoom));
			}
		} else if (WarcloudApp.Main.Script.isBattle) {
			Util.ToggleBattleCameraZoom();
			BattleCameraZoom battleCameraZoom = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();
			ContentsConfig.battleZoomLock = battleCameraZoom.isTargetMaxZoom;
		}
	}
	
	IEnumerator UpdateZoom(float targetZoom) {
		// A newer zoom asks the running one to stop and waits until it clears updatingZoom, so
		// only one loop drives the camera at a time.
		while (updatingZoom) {
			stopZoom = true;
			yield return null;
		}
		updatingZoom = true;
		stopZoom = false;
		
		float curZoom = PConf.Ins.Value.bc_zoom_val;
		float zoomGap = targetZoom - curZoom;

		bool done = false;
		do {
			// The gap is fixed at the start, so each frame moves by gap×zoomSpeed×deltaTime. For
			// example, going from 1000 to 1250 at speed 10 with 0.02 s frames moves 50 per frame
			// and lands in 5 frames.
			float newZoom = curZoom + zoomGap * zoomSpeed * Time.deltaTime;
			// An overshoot is clamped to the target, and that also ends the loop.
			if ((zoomGap > 0 && newZoom >= targetZoom) || (zoomGap < 0 && newZoom <= targetZoom)) {
				done = true;
				newZoom = targetZoom;
			}
			Util.ResetBasecampCameraSize(newZoom);
			curZoom = newZoom;
			yield return null;
		} while (!done && !stopZoom);
		
		if (zoomDisableDrag) {
			dragCam_.enable();
			zoomDisableDrag = false;
		}
		updatingZoom = false;
	}
	#endregion Basecamp
}
