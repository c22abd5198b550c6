using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A long text shown a few lines at a time on one label and moved through with a scroll bar,
/// like a terms page or the credits.
/// </summary>
public class WCTextList : MonoBehaviour
{
	public UILabel textLabel;
	/// <summary>
	/// Lines on show at once.
	/// </summary>
	public int maxLines = 10;

	public UIScrollBar scrollBar;

	List<string> mLines = new List<string>();
	int mFirstLine = 0;

	public bool needScroll
	{
		get { return mLines.Count > maxLines; }
	}

	public void Clear()
	{
		mLines.Clear();
		mFirstLine = 0;
		UpdateVisibleText();
	}

	public void Add(string _text)
	{
		mLines.AddRange(_text.Replace("\r", string.Empty).Split('\n'));
		UpdateVisibleText();
	}

	/// <summary>
	/// The bar's size is the share of the lines on show.
	/// </summary>
	public void UpdateScrollBarHeight()
	{
		if (scrollBar != null)
		{
			scrollBar.barSize = needScroll ? (float)maxLines / mLines.Count : 1.0f;
		}
	}

	public void OnScrollBarChange(UIScrollBar _sb)
	{
		int hidden = Mathf.Max(0, mLines.Count - maxLines);
		mFirstLine = Mathf.RoundToInt(_sb.scrollValue * hidden);
		UpdateVisibleText();
	}

	void UpdateVisibleText()
	{
		int count = Mathf.Min(maxLines, mLines.Count - mFirstLine);
		textLabel.text = string.Join("\n", mLines.GetRange(mFirstLine, Mathf.Max(0, count)).ToArray());
	}
}
