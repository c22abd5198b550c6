// Stands in for the NGUI toolkit: a clipped panel whose contents are dragged or scrolled.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>
	/// Axes the contents move along (1 moves, 0 stays).
	/// </summary>
	public Vector3 scale = Vector3.one;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public OnDragFinished onDragFinished;

	UIPanel mPanel;

	UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// <summary>
	/// Bounds of the contents in the panel's local space.
	/// </summary>
	Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	bool isClipped
	{
		get { Vector4 cr = panel.clipRange; return cr.z > 0f && cr.w > 0f; }
	}

	/// <summary>
	/// Moves the contents by relative, keeping the clip rectangle on the same spot on screen.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
		UpdateScrollbars();
	}

	/// <summary>
	/// Pressing stops a running spring; releasing springs the contents back inside the clip
	/// rectangle and calls onDragFinished.
	/// </summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;

		if (pressed)
		{
			DisableSpring();
		}
		else
		{
			RestrictWithinBounds(false);
			if (onDragFinished != null) onDragFinished();
		}
	}

	/// <summary>
	/// A scroll-wheel step: moves the contents by -delta along the scrolling axes.
	/// </summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;

		DisableSpring();
		MoveRelative(new Vector3(-delta * scale.x, -delta * scale.y, 0f));
		RestrictWithinBounds(false);
	}

	/// <summary>
	/// Puts the start (top-left) of the contents at the start of the clip rectangle.
	/// </summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f);
	}

	/// <summary>
	/// Scrolls to a point between the start (0) and the end (1) of the contents on each axis.
	/// </summary>
	public void SetDragAmount(float x, float y)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 cr = panel.clipRange;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);

		Vector3 pos = transform.localPosition;
		if (scale.x != 0f) { pos.x += cr.x - ox; cr.x = ox; }
		if (scale.y != 0f) { pos.y += cr.y - oy; cr.y = oy; }
		transform.localPosition = pos;
		panel.clipRange = cr;
		UpdateScrollbars();
	}

	/// <summary>
	/// Sets the scroll bars from where the clip rectangle lies over the contents.
	/// </summary>
	public void UpdateScrollbars()
	{
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		if (!isClipped) return;

		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		if (horizontalScrollBar != null && b.max.x > b.min.x)
			UpdateScrollbar(horizontalScrollBar, (cr.x - cr.z * 0.5f) - b.min.x, b.max.x - (cr.x + cr.z * 0.5f), b.max.x - b.min.x, cr.z);
		if (verticalScrollBar != null && b.max.y > b.min.y)
			UpdateScrollbar(verticalScrollBar, b.max.y - (cr.y + cr.w * 0.5f), (cr.y - cr.w * 0.5f) - b.min.y, b.max.y - b.min.y, cr.w);
	}

	/// <summary>
	/// before and after are how much of the contents lies past each end of the view.
	/// </summary>
	void UpdateScrollbar(UIScrollBar sb, float before, float after, float contentSize, float viewSize)
	{
		before = Mathf.Clamp01(before / contentSize);
		after = Mathf.Clamp01(after / contentSize);
		float hidden = before + after;
		sb.barSize = (viewSize < contentSize) ? 1f - hidden : 1f;
		sb.scrollValue = (hidden > 0.001f) ? before / hidden : 0f;
	}

	/// <summary>
	/// Springs (or, when instant, moves) the contents back so they fill as much of the clip rectangle as they can.
	/// </summary>
	bool RestrictWithinBounds(bool instant)
	{
		if (!isClipped) return false;

		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		Vector2 minArea = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f);
		Vector2 maxArea = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
		Vector3 constraint = new Vector3(
			ConstrainAxis(b.min.x, b.max.x, minArea.x, maxArea.x) * scale.x,
			ConstrainAxis(b.min.y, b.max.y, minArea.y, maxArea.y) * scale.y, 0f);

		if (constraint.magnitude <= 0.001f) return false;
		if (instant) MoveRelative(constraint);
		else SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		return true;
	}

	/// <summary>
	/// How far contents spanning min..max must move to lie inside the area; contents larger than the
	/// area only need to cover it.
	/// </summary>
	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		float diff = (max - min) - (areaMax - areaMin);
		if (diff > 0f)
		{
			areaMin -= diff;
			areaMax += diff;
		}
		float offset = 0f;
		if (min < areaMin) offset += areaMin - min;
		if (max > areaMax) offset -= max - areaMax;
		return offset;
	}

	void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}
}
