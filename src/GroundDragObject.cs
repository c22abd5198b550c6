/*
 * Routes ground press and drag events. During battle tactic selection they go to the
 * battleZeroGround environment object; otherwise they drive the drag camera, but only after the
 * pointer has moved far enough. A press resets the accumulated drag. A release re-enables the
 * camera and ends a camera drag if one started.
 */
using UnityEngine;

public class GroundDragObject : MonoBehaviour {
	private Vector2 totalCameraDragDelta = Vector2.zero;

	private DragCamera dragCam_;
	private bool cameraDragging = false;
	private GameObject delegateObj = null;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnPress(bool press)
	{
		if (WarcloudApp.BF != null) {
			WarcloudBattlefield bf = WarcloudApp.BF.CoreScript;
			if (bf.IsTacticSelectingProgress()) {
				ObjectTag environmentTag = ObjectTag.Find(ObjectType.Environment, "battleZeroGround");
				if (environmentTag != null) {
					GameObject envObj = environmentTag.gameObject;
					envObj.SendMessage("OnPress", press, SendMessageOptions.DontRequireReceiver);
					if (press) {
						// The object is remembered so that the drags that follow go to the same
						// place.
						delegateObj = envObj;
					} else {
						delegateObj = null;
					}
				}
				return;
			}
		}
		if (press) {
			delegateObj = null;
			cameraDragging = false;
			totalCameraDragDelta = Vector2.zero;
			Helper.View.Combat.ActivateBattleUnitList(false);
		} else {
			EnableDragCam(true);
			DragCam(false, Vector2.zero);
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		if (delegateObj != null) {
			delegateObj.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
			return;
		}
		DragCam(true, delta);
	}

	void InitDragCamera()
	{
		if (dragCam_ == null) {
			dragCam_ = WarcloudApp.BF.Cameras.groupObject.GetComponent<DragCamera>();
		}
	}

	void EnableDragCam(bool enable)
	{
		InitDragCamera();
		if (enable) dragCam_.enable(); else dragCam_.disable();
	}

	void DragCam(bool drag, Vector2 delta)
	{
		InitDragCamera();
		if (drag) {
			totalCameraDragDelta += delta;
			// Nothing reaches the camera until the accumulated drag is at least 40 units. From
			// then on, every drag sends it a press.
			if (totalCameraDragDelta.magnitude < 40f) {
				return;
			}
			cameraDragging = true;
		}
		// On release, the camera gets a release only if a drag actually reached it.
		if (drag || (!drag && cameraDragging)) {
			dragCam_.SendMessage("OnPress", drag, SendMessageOptions.DontRequireReceiver);
		}
	}

	
	
}
