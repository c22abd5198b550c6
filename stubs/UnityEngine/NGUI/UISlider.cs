// Stands in for the NGUI toolkit: a slider whose foreground grows with its value, reporting changes.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	/// <summary>
	/// The part that shows the value: filled up to it, or stretched across by it.
	/// </summary>
	public Transform foreground;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;

	float mValue = 1f;
	// The foreground's scale at full value, taken the first time it is resized.
	Vector3 mFullSize = Vector3.zero;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			UpdateForeground();

			if (onValueChange != null) onValueChange(mValue);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	void UpdateForeground()
	{
		if (foreground == null) return;

		UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
		if (filled != null)
		{
			filled.fillAmount = mValue;
		}
		else
		{
			if (mFullSize == Vector3.zero) mFullSize = foreground.localScale;
			foreground.localScale = new Vector3(mFullSize.x * mValue, mFullSize.y, mFullSize.z);
		}
	}
}
