using UnityEngine;

/// <summary>
/// Runs one line of text across its label from right to left, like a news ticker. When the text
/// has gone out at the left, its object and the ones above it hear OnScrollingTextFinished, so
/// that the dialog can give the next line.
/// </summary>
public class scrolling_text_component : MonoBehaviour
{
	public UILabel label;
	/// <summary>
	/// Width the text crosses, in the label's parent units, before any stretch.
	/// </summary>
	public float scrollWidth = 400f;
	/// <summary>
	/// Units per second at a rate of 1.
	/// </summary>
	public float speed = 60f;

	float mStretch = 1f;
	float mRate = 1f;
	bool mScrolling = false;

	/// <summary>
	/// Starts the text at the right edge; _rate scales the speed.
	/// </summary>
	public void BeginScroll(string _text, float _rate)
	{
		label.text = _text;
		mRate = _rate;
		Vector3 pos = label.transform.localPosition;
		pos.x = scrollWidth * mStretch * 0.5f;
		label.transform.localPosition = pos;
		mScrolling = true;
	}

	/// <summary>
	/// The strip is as wide as the stretched view makes the window.
	/// </summary>
	public void ApplyStretch(GameObject _stretchedView)
	{
		mStretch = _stretchedView.transform.localScale.x;
	}

	void Update()
	{
		if (!mScrolling)
		{
			return;
		}

		Vector3 pos = label.transform.localPosition;
		pos.x -= speed * mRate * Time.deltaTime;
		label.transform.localPosition = pos;

		float textWidth = label.relativeSize.x * label.transform.localScale.x;
		if (pos.x < -(scrollWidth * mStretch * 0.5f + textWidth))
		{
			mScrolling = false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				t.gameObject.SendMessage("OnScrollingTextFinished", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
