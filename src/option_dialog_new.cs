/*
 * Switches an options dialog between three tabs, each made of a button and a content object.
 * OnMyInfo, OnOption and OnGame each raise one button with TabGotoFront, lower the other two with
 * TabGotoBack, and activate only the matching content object, so one tab shows at a time. Start
 * opens the dialog on the my-info tab. CloseDialog destroys the whole dialog object.
 */
using UnityEngine;

public class option_dialog_new : MonoBehaviour {
	public GameObject TabMyInfo;
	public GameObject TabOption;
	public GameObject TabGame;

	public GameObject ButtonMyInfo;
	public GameObject ButtonOption;
	public GameObject ButtonGame;
	
	void Start () {
		Debug.Log("=== option_dialog_new ===");
		OnMyInfo ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	void OnEnable(){

	}
	void OnDestroy(){

	}

	/// <summary>
	/// Any exception from Destroy is caught and logged as a warning, and only when
	/// DebugHelper.enableLog is set.
	/// </summary>
	void CloseDialog(){
		try{
			Destroy( gameObject );
		}catch(System.Exception e ){
			if( DebugHelper.enableLog ) Debug.LogWarning( e ); 
		}
	}
	
	void OnMyInfo() {
		Debug.Log ("=== OnMyInfo ===");
		TabGotoFront (ButtonMyInfo);
		TabGotoBack (ButtonOption);
		TabGotoBack (ButtonGame);

		NGUITools.SetActive (TabMyInfo, true);
		NGUITools.SetActive (TabOption, false);
		NGUITools.SetActive (TabGame, false);
	}
	void OnOption() {
		Debug.Log ("=== OnOption ===");
		TabGotoBack (ButtonMyInfo);
		TabGotoFront (ButtonOption);
		TabGotoBack (ButtonGame);
		
		NGUITools.SetActive (TabMyInfo, false);
		NGUITools.SetActive (TabOption, true);
		NGUITools.SetActive (TabGame, false);
	}
	void OnGame() {
		Debug.Log ("=== OnGame ===");		
		TabGotoBack (ButtonMyInfo);
		TabGotoBack (ButtonOption);
		TabGotoFront (ButtonGame);

		NGUITools.SetActive (TabMyInfo, false);
		NGUITools.SetActive (TabOption, false);
		NGUITools.SetActive (TabGame, true);
	}

	/// <summary>
	/// Every UISlicedSprite on the object or its children gets local y 0, y scale 34 and the normal
	/// sprite, inactive ones included because of the true argument. TabGotoFront uses -9, 44 and
	/// the on sprite, so the active tab looks taller and shifted down. Both methods must keep
	/// matching values so that switching tabs restores the same layout.
	/// </summary>
	void TabGotoBack(GameObject go) {
		UISlicedSprite[] sprites = go.GetComponentsInChildren<UISlicedSprite> (true);
		foreach (UISlicedSprite sprite in sprites) {
			if (null != sprite) {
				Vector3 vLocalPositin = sprite.transform.localPosition;
				vLocalPositin.y = 0f;
				sprite.transform.localPosition = vLocalPositin;

				Vector3 vLocalScale = sprite.transform.localScale;
				vLocalScale.y = 34f;
				sprite.transform.localScale = vLocalScale;	
				sprite.spriteName = "btn_main_category_Normal";
			}
		}
	}


	void TabGotoFront(GameObject go) {
		UISlicedSprite[] sprites = go.GetComponentsInChildren<UISlicedSprite> (true);
		foreach (UISlicedSprite sprite in sprites) {
			if (null != sprite)
			{
				Vector3 vLocalPositin = sprite.transform.localPosition;
				vLocalPositin.y = -9f;
				sprite.transform.localPosition = vLocalPositin;
				
				Vector3 vLocalScale = sprite.transform.localScale;
				vLocalScale.y = 44f;
				sprite.transform.localScale = vLocalScale;
				sprite.spriteName = "btn_main_category_on";
			}
		}
	}
}
