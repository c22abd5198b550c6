// Stands in for the NGUI toolkit: a text widget. Nothing is drawn; every character counts as one unit wide and one line high.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	static Regex sColorCode = new Regex(@"\[([0-9A-Fa-f]{6}|-)\]");

	UIFont mFont;
	string mText = "";
	int mLineWidth = 0;
	int mMaxLineCount = 0;

	public UIFont font
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; mChanged = true; } }
	}

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText != value) { mText = value; mChanged = true; }
		}
	}

	/// <summary>
	/// Width in pixels past which lines wrap; 0 means no wrapping.
	/// </summary>
	public int lineWidth
	{
		get { return mLineWidth; }
		set { if (mLineWidth != value) { mLineWidth = value; mChanged = true; } }
	}

	/// <summary>
	/// Most lines shown; 0 means no limit.
	/// </summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = value; mChanged = true; } }
	}

	/// <summary>
	/// Size of the printed text relative to the font size: x is the widest line, y the line count.
	/// Colour codes such as [FF0000] and [-] take no room.
	/// </summary>
	public override Vector2 relativeSize
	{
		get
		{
			string plain = sColorCode.Replace(mText, "");
			float scaleX = transform.localScale.x;
			int wrapAt = (mLineWidth > 0 && scaleX > 0f) ? Mathf.Max(1, Mathf.FloorToInt(mLineWidth / scaleX)) : 0;

			int lines = 0;
			int widest = 0;
			foreach (string line in plain.Split('\n'))
			{
				int len = line.TrimEnd('\r').Length;
				int count = (wrapAt > 0 && len > wrapAt) ? (len + wrapAt - 1) / wrapAt : 1;
				lines += count;
				widest = Mathf.Max(widest, (wrapAt > 0) ? Mathf.Min(len, wrapAt) : len);
			}
			if (mMaxLineCount > 0) lines = Mathf.Min(lines, mMaxLineCount);
			return new Vector2(widest, lines);
		}
	}
}
