// Stands in for the NGUI toolkit: the UI event camera. No input is read here; it keeps the selected and hovered objects and the last touch.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Where the last touch or click happened, in screen pixels.
	/// </summary>
	public static Vector2 lastTouchPosition = Vector2.zero;
	/// <summary>
	/// What the last touch or click hit.
	/// </summary>
	public static RaycastHit lastHit;

	static GameObject mSel = null;
	static GameObject mHover = null;

	/// <summary>
	/// The object that has focus; the old one gets OnSelect(false) and the new one OnSelect(true).
	/// </summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			if (mSel != null) mSel.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			mSel = value;
			if (mSel != null) mSel.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The object under the pointer; the old one gets OnHover(false) and the new one OnHover(true).
	/// </summary>
	public static GameObject hoveredObject
	{
		get { return mHover; }
		set
		{
			if (mHover == value) return;
			if (mHover != null) mHover.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
			mHover = value;
			if (mHover != null) mHover.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static bool IsHighlighted(GameObject go)
	{
		return go != null && mHover == go;
	}
}
