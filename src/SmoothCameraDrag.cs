/*
 * Moves a camera group by mouse drag. OnPress anchors the world point under the pointer. Each
 * frame, Update springs the group toward its position minus the pointer's offset from that anchor,
 * clamped to a boundary rectangle. After release it keeps sliding for extraDraggingTime, using the
 * position where the pointer was released. The owner must set cameraGroup and camera before any
 * press or update.
 */
using UnityEngine;


public class SmoothCameraDrag
{
	public GameObject cameraGroup;
	public Camera camera;
	
	float remainExtraDraggingTime = 0;
	bool dragging = false;
	bool dragMoving = false;
	
	bool bEnableDrag = true;
	
	Vector3 draggingStartWorldPos = Vector3.zero;
	Vector3 extraDragingMousePos = Vector3.zero;

	public float extraDraggingTime = 0.2f;
	public bool BoundaryLimit = true;
	
	public Rect boundary;
	
	public void enable() {
		bEnableDrag = true;
	}

	public void disable() {
		bEnableDrag = false;
	}
	
	public bool isEnable() {
		return bEnableDrag;
	}
	
	public void OnPress (bool pressed)
	{
		if(pressed) {
			if(bEnableDrag) {
				if(!dragging) {
					//each object's z-coordinates are the same;
					//we use this information to calculate precise world coordinates of the mouse pointer
					Vector3 cameraScreenPos = camera.WorldToScreenPoint(Vector3.zero);
					Vector3 msPos = Input.mousePosition;
					// Uses the screen depth of the world origin, so ScreenToWorldPoint maps the
					// pointer onto that plane.
					msPos.z = cameraScreenPos.z;
					Vector3 mouseWorldPos = camera.ScreenToWorldPoint(msPos);
					dragging = true;
					draggingStartWorldPos = mouseWorldPos;
				}
				dragMoving = true;
				remainExtraDraggingTime = 0;
			}else {
				dragging = false;
				dragMoving = false;			
			}
		}else {
			if(dragging) {
				// Only a live drag gets the glide; the mouse position is frozen here, and Update
				// reuses it until the timer runs out.
				remainExtraDraggingTime = extraDraggingTime;
				extraDragingMousePos = Input.mousePosition;
			}
			dragging = false;
		}
	}
	
	public void StopDrag() {
		dragging = false;
		dragMoving = false;
	}
	
	
	public void ResetDrag() {
		if(dragging) {
			StopDrag();
			remainExtraDraggingTime = 0;
			SpringPanel sp = cameraGroup.GetComponent<SpringPanel>();
			if(sp != null && sp.enabled) {
				sp.enabled = false;
			}
			// Pressing again re-anchors the start point under the current pointer, so the offset
			// on the next frame begins at zero.
			OnPress(true);
		}
	}

	public float scrollSpring = 18f;

	public bool edgeDrag = false;
	
	public void Update() {
		if(!bEnableDrag) {
			StopDrag();
		}
		
		if(dragMoving) {
			Vector3 cameraScreenPos = camera.WorldToScreenPoint(Vector3.zero);
			Vector3 msPos = remainExtraDraggingTime > 0 ? extraDragingMousePos : Input.mousePosition;
			
			msPos.z = cameraScreenPos.z;
			Vector3 mouseWorldPos = camera.ScreenToWorldPoint(msPos);
			Vector3 delta = mouseWorldPos - draggingStartWorldPos;
			if(edgeDrag)
			{
				// Edge scrolling replaces the pointer offset outright rather than adding to it.
				Vector2 val = Util.GetScreenEdgeScrollValue(Time.deltaTime);
				delta.x = val.x;
				delta.y = val.y;
			}
			delta.z = 0;
			if(delta.magnitude > 0) {
				// Subtracting moves the group against the drag; with an anchor at x 5 and the
				// pointer at x 7, the target lies 2 units left of the group.
				Vector3 pos = cameraGroup.transform.position - delta;
				pos = CheckBoundaryPos(pos);
				SpringPanel.Begin(cameraGroup, pos, scrollSpring);
			}
			if(remainExtraDraggingTime > 0) {
				remainExtraDraggingTime -= Time.deltaTime;
				if(remainExtraDraggingTime <= 0) {
					dragMoving = false;					
				}
			}
		}
	}
	
	public Vector3 CheckBoundaryPos(Vector3 worldPos)
	{
		if(BoundaryLimit) {
			// With xMin 0 and xMax 10, an x of 12 becomes 10 and an x of -3 becomes 0.
			worldPos.x = Mathf.Max(boundary.xMin, Mathf.Min(worldPos.x, boundary.xMax));
			worldPos.y = Mathf.Max(boundary.yMin, Mathf.Min(worldPos.y, boundary.yMax));
		}
		return worldPos;
	}
	
	public void CheckBoundary()
	{
		if(BoundaryLimit) {
			Vector3 pos = cameraGroup.transform.position;
			Vector3 newPos = CheckBoundaryPos(pos);
			
			if(pos != newPos) {
				SpringPanel.Begin(cameraGroup, newPos, scrollSpring);
			}	
		}
	}
}
