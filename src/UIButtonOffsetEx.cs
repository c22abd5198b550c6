using UnityEngine;

/// <summary>
/// Moves its target by an offset while the button is hovered or pressed, and back to where the
/// target stood at Init. Init again after the button has been moved, so that it returns to the
/// new place.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Button Offset Ex")]
public class UIButtonOffsetEx : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = Vector3.zero;
	public Vector3 pressed = new Vector3(2f, -2f, 0f);
	public float duration = 0.2f;

	Vector3 mPos;
	bool mInitDone = false;
	bool mStarted = false;
	bool mHighlighted = false;

	void Start()
	{
		mStarted = true;
		if (!mInitDone) Init();
	}

	void OnEnable()
	{
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}

	/// <summary>
	/// A turned off button goes back to its place at once.
	/// </summary>
	void OnDisable()
	{
		if (mInitDone && tweenTarget != null)
		{
			TweenPosition tp = tweenTarget.GetComponent<TweenPosition>();
			if (tp != null)
			{
				tp.enabled = false;
			}
			tweenTarget.localPosition = mPos;
		}
	}

	public void Init()
	{
		mInitDone = true;
		// With no target set, the button moves itself.
		if (tweenTarget == null) tweenTarget = transform;
		mPos = tweenTarget.localPosition;
	}

	void OnPress(bool isPressed)
	{
		if (!mInitDone) Init();
		if (enabled)
		{
			Vector3 offset = isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : Vector3.zero);
			TweenPosition.Begin(tweenTarget.gameObject, duration, mPos + offset).method = UITweener.Method.EaseInOut;
		}
	}

	void OnHover(bool isOver)
	{
		if (!mInitDone) Init();
		if (enabled)
		{
			TweenPosition.Begin(tweenTarget.gameObject, duration, isOver ? mPos + hover : mPos).method = UITweener.Method.EaseInOut;
			mHighlighted = isOver;
		}
	}
}
