using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Slides a window down out of sight while another window covers it, and back up when the cover
/// goes (see WCWindowMessage). The window hears OnSlideDown and OnSlideUp, with true as the slide
/// begins and false when it is done.
/// </summary>
public class WCSlideWindow : MonoBehaviour
{
	public enum HideStyle
	{
		/// <summary>
		/// Out of sight on the "null" layer, with its scripts still running (UIHelper.ShowByLayer).
		/// </summary>
		LayerNull,
	}

	const float slideTime = 0.25f;

	HideStyle mStyle;
	Vector3 mOrgPos;
	List<UIAnchor> mAnchors = new List<UIAnchor>();
	bool mDown = false;

	public static void SlideDown(GameObject _window, GameObject _cover)
	{
		SlideDown(_window, _cover, HideStyle.LayerNull, WCWindowMessage.Event.Destroy);
	}

	public static void SlideDown(GameObject _window, GameObject _cover, HideStyle _style, WCWindowMessage.Event _event)
	{
		WCSlideWindow slide = _window.GetComponent<WCSlideWindow>();
		if (slide == null)
		{
			slide = _window.AddComponent<WCSlideWindow>();
		}

		WCWindowMessage message = _cover.GetComponent<WCWindowMessage>();
		if (message == null)
		{
			message = _cover.AddComponent<WCWindowMessage>();
		}
		message.Listen(_event, slide);

		slide.mStyle = _style;
		slide.StartCoroutine(slide.CO_SlideDown());
	}

	IEnumerator CO_SlideDown()
	{
		if (mDown)
		{
			yield break;
		}
		mDown = true;
		mOrgPos = transform.localPosition;
		SendMessage("OnSlideDown", true, SendMessageOptions.DontRequireReceiver);

		// Anchors would pull the window back while it slides; they are on again once it is back.
		foreach (UIAnchor anchor in GetComponentsInChildren<UIAnchor>())
		{
			if (anchor.enabled)
			{
				anchor.enabled = false;
				mAnchors.Add(anchor);
			}
		}

		Vector3 pos = mOrgPos;
		pos.y -= Screen.height;
		TweenPosition.Begin(gameObject, slideTime, pos).method = UITweener.Method.EaseInOut;
		yield return new WaitForSeconds(slideTime);

		// The cover may have gone while the window slid.
		if (mDown)
		{
			if (mStyle == HideStyle.LayerNull)
			{
				UIHelper.ShowByLayer(gameObject, false);
			}
			SendMessage("OnSlideDown", false, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SlideUp()
	{
		if (this != null && mDown && gameObject.activeInHierarchy)
		{
			StartCoroutine(CO_SlideUp());
		}
	}

	IEnumerator CO_SlideUp()
	{
		mDown = false;
		UIHelper.ShowByLayer(gameObject, true);
		SendMessage("OnSlideUp", true, SendMessageOptions.DontRequireReceiver);

		TweenPosition.Begin(gameObject, slideTime, mOrgPos).method = UITweener.Method.EaseInOut;
		yield return new WaitForSeconds(slideTime);

		foreach (UIAnchor anchor in mAnchors)
		{
			if (anchor != null)
			{
				anchor.enabled = true;
			}
		}
		mAnchors.Clear();
		SendMessage("OnSlideUp", false, SendMessageOptions.DontRequireReceiver);
	}
}
