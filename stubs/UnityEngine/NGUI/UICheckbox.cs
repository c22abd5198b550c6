// Stands in for the NGUI toolkit: a checkbox (or radio button) that reports each change of state.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public bool startsChecked = true;
	/// <summary>
	/// When set, checking this box unchecks the others under the same root, and a checked box can't
	/// be unchecked by itself.
	/// </summary>
	public Transform radioButtonRoot;
	/// <summary>
	/// Receives functionName with the new state; this object when none is given.
	/// </summary>
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || !mStarted) Set(value); }
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	/// <summary>
	/// Before Start the state is only kept, to be reported when the box starts.
	/// </summary>
	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
		}
		else if (mChecked != state)
		{
			if (radioButtonRoot != null && state)
			{
				foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				{
					if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
				}
			}
			mChecked = state;

			if (onStateChange != null) onStateChange(mChecked);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}
}
