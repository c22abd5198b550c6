// Stands in for the NGUI toolkit: a scroll bar with a value and a bar size, calling onChange when either changes.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	/// <summary>
	/// The bar that moves, laid along the background by ForceUpdate.
	/// </summary>
	public UIWidget foreground;
	public UIWidget background;
	public OnScrollBarChange onChange;

	float mScroll = 0f;
	float mSize = 1f;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll != val)
			{
				mScroll = val;
				ForceUpdate();
				if (onChange != null) onChange(this);
			}
		}
	}

	public float barSize
	{
		get { return mSize; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mSize != val)
			{
				mSize = val;
				ForceUpdate();
				if (onChange != null) onChange(this);
			}
		}
	}

	/// <summary>
	/// Sizes the foreground to barSize of the background and moves it by scrollValue along the
	/// background's longer side (left to right, or top to bottom).
	/// </summary>
	public void ForceUpdate()
	{
		if (foreground == null || background == null) return;

		Transform bg = background.transform;
		Transform fg = foreground.transform;
		Vector3 bgs = bg.localScale;
		Vector3 bgp = bg.localPosition;
		if (bgs.x >= bgs.y)
		{
			float w = bgs.x * mSize;
			background.pivot = UIWidget.Pivot.Left;
			foreground.pivot = UIWidget.Pivot.Left;
			fg.localScale = new Vector3(w, bgs.y, 1f);
			fg.localPosition = new Vector3(bgp.x + (bgs.x - w) * mScroll, bgp.y, fg.localPosition.z);
		}
		else
		{
			float h = bgs.y * mSize;
			background.pivot = UIWidget.Pivot.Top;
			foreground.pivot = UIWidget.Pivot.Top;
			fg.localScale = new Vector3(bgs.x, h, 1f);
			fg.localPosition = new Vector3(bgp.x, bgp.y - (bgs.y - h) * mScroll, fg.localPosition.z);
		}
	}
}
