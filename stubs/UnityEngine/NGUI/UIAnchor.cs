// Stands in for the NGUI toolkit: keeps its object at a side or corner of the UI camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera = null;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
	/// <summary>
	/// Distance from the camera at which the object is placed; negative values bring it forward.
	/// </summary>
	public float depthOffset = 0f;

	void Update()
	{
		if (uiCamera == null) return;

		Rect rect = uiCamera.pixelRect;
		Vector3 v = new Vector3((rect.xMin + rect.xMax) * 0.5f, (rect.yMin + rect.yMax) * 0.5f, depthOffset);

		if (side == Side.Left || side == Side.TopLeft || side == Side.BottomLeft) v.x = rect.xMin;
		else if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) v.x = rect.xMax;

		if (side == Side.Top || side == Side.TopLeft || side == Side.TopRight) v.y = rect.yMax;
		else if (side == Side.Bottom || side == Side.BottomLeft || side == Side.BottomRight) v.y = rect.yMin;

		v.x += relativeOffset.x * rect.width;
		v.y += relativeOffset.y * rect.height;
		v.x = Mathf.Round(v.x);
		v.y = Mathf.Round(v.y);

		v = uiCamera.ScreenToWorldPoint(v);
		if (transform.position != v) transform.position = v;
	}
}
