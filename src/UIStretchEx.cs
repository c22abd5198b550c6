using UnityEngine;

/// <summary>
/// Stretches its object sideways so that a window laid out for the 800x480 screen fills a screen
/// of another shape: the x scale follows the screen's width to height ratio against 800:480, and
/// the y scale is left alone.
/// </summary>
public class UIStretchEx : MonoBehaviour
{
	public Vector2 designSize = new Vector2(800f, 480f);

	Vector3 mOrgScale;

	void Start()
	{
		mOrgScale = transform.localScale;
	}

	void Update()
	{
		float ratio = ((float)Screen.width / Screen.height) / (designSize.x / designSize.y);
		// Only x is written, so other scripts may set the rest (ScaleZSynchronizerWithX sets z).
		Vector3 scale = transform.localScale;
		float x = mOrgScale.x * ratio;
		if (scale.x != x)
		{
			scale.x = x;
			transform.localScale = scale;
		}
	}
}
