/*
 * Wraps a SmoothCameraDrag, wiring it to the shared camera group and drag camera, passing press
 * events and per-frame updates to it, and cancelling the drag whenever two or more touches are
 * down or the UI state disallows map dragging.
 */
using UnityEngine;

public class DragCamera : MonoBehaviour{
	private SmoothCameraDrag drag_ = new SmoothCameraDrag();

	GameObject cameraGroup;
	
	void Start () {
		Sync();
	}
	
	/// <summary>
	/// Must run again whenever the camera group or drag camera is replaced, because the drag helper
	/// keeps its own references to them.
	/// </summary>
	public void Sync() {
		cameraGroup = WarcloudApp.Cam.groupObject;
		drag_.cameraGroup = cameraGroup;
		drag_.camera = WarcloudApp.Cam.dragCamera;
	}
	
	public void enable() {
		drag_.enable();
	}
	public void disable() {
		drag_.disable();
	}
	public void enable2() {
		drag_.enable();
	}
	public void disable2() {
		drag_.disable();
	}
	public bool isEnable() {
		return drag_.isEnable();
	}
	public void setScrollSpring(float sp) {
		drag_.scrollSpring = sp;
	}

	public void resetDrag() {
		drag_.ResetDrag();
	}

	public bool edgeDrag { get { return drag_.edgeDrag; } set { drag_.edgeDrag = value; } }

	public void CheckBoundary() {
		drag_.CheckBoundary();
	}
	
	public Vector3 CheckBoundaryPos(Vector3 worldPos) {
		return drag_.CheckBoundaryPos(worldPos);
	}
	
	public void SetBoundary(Rect _boundary)
	{
		drag_.boundary = _boundary;
		drag_.CheckBoundary();
	}

	void OnPress (bool pressed)
	{
		if(pressed) { 
			pressCount ++; 
		}
		
		drag_.OnPress(pressed);
	}

	/// <summary>
	/// Static, so it counts presses across every DragCamera instance.
	/// </summary>
	public static int pressCount = 0;
	
	void OnDrag (Vector2 delta) {
	}

	void Update () {
		if (Input.touchCount >= 2 || !WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.DragMap))
			drag_.StopDrag();
		drag_.Update();
	}
}
