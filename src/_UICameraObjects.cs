using UnityEngine;

/// <summary>
/// The NGUI camera object: dialogs and panels are added as its children.
/// </summary>
public class _UICameraObjects
{
	public GameObject	mainObject;
	public UICamera		uiCamera;

	public _UICameraObjects(GameObject _object)
	{
		mainObject = _object;
		uiCamera = _object.GetComponent<UICamera>();
	}
}
