/*
 * A button that routes its message to its own PopupDialog, which adds the prefab as a child of
 * parentObject under dialogName.
 */
using UnityEngine;

public class UIDialogPopup : UIButtonMessage {

	public GameObject parentObject = null;						
	public GameObject popupDialogPrefab = null;					
	public string dialogName = "NewPopupDialog";

	void Start() {

		if (parentObject == null) {
			parentObject = WarcloudApp.UICam.uiCamera.gameObject;
		}

		this.target = this.gameObject;
		this.functionName = "PopupDialog";
	}

	void Update()
	{
	}

	void PopupDialog ()
	{
		// With no prefab assigned, a click does nothing.
		if (popupDialogPrefab != null) {
			GameObject obj = NGUITools.AddChild(parentObject, popupDialogPrefab);
			obj.name = dialogName;
		}
	}
}
