/*
 * On click, sends methodName with value to targetObject while enabled.
 */
using UnityEngine;

public class UIButtonHandler : MonoBehaviour {

	public GameObject targetObject;
	public string methodName;
	public string value;

	void OnClick()
	{
		if (enabled)
		{
			targetObject.SendMessage(methodName, value);
		}
	}
}
