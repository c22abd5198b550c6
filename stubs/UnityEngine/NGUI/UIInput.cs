// Stands in for the NGUI toolkit: a text field. Typed text arrives as OnInput while it is selected; Enter submits it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public UILabel label;
	/// <summary>
	/// Most characters kept; 0 means no limit.
	/// </summary>
	public int maxChars = 0;
	/// <summary>
	/// Receives functionName with the text on submit; this object when none is given.
	/// </summary>
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	string mText = "";
	string mDefaultText = null;

	/// <summary>
	/// The text typed; the label shows it, or the label's first text while it is empty.
	/// </summary>
	public string text
	{
		get { return mText; }
		set
		{
			mText = (value == null) ? "" : value;
			UpdateLabel();
		}
	}

	void UpdateLabel()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label == null) return;
		if (mDefaultText == null) mDefaultText = label.text;
		label.text = string.IsNullOrEmpty(mText) ? mDefaultText : mText;
	}

	/// <summary>
	/// Keys typed while selected: '\b' deletes, '\n' or '\r' submits, other printable characters
	/// are added up to maxChars.
	/// </summary>
	void OnInput(string input)
	{
		if (!enabled || UICamera.selectedObject != gameObject) return;

		foreach (char c in input)
		{
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (c == '\r' || c == '\n')
			{
				UpdateLabel();
				if (onSubmit != null) onSubmit(mText);
				if (eventReceiver == null) eventReceiver = gameObject;
				eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
				UICamera.selectedObject = null;
				return;
			}
			else if (c >= ' ')
			{
				mText += c;
			}
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
		}
		UpdateLabel();
	}
}
