/*
 * Shows a dialog of web-hosted ad images that the user can page through; tapping an image opens
 * its link. ShowWebImageDialog keeps only ads not hidden for today, fills the static AdList and
 * creates the dialog prefab. The dialog starts on the first entry. On OK, every ad marked "don't
 * see" is saved under a PlayerPrefs key with today's local date. Those ads are skipped until the
 * date changes, and the dialog slides off screen and is destroyed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class _modal_web_image : MonoBehaviour {
	
	private bool mInit;
	public UICheckbox checkDontSee;
	public WWWTexture WebTexture;
	public UISprite BlackBG;

	//Event用遷移ボタン
	public GameObject prevBtn;
	public GameObject nextBtn;

	public class AdInfo
	{
		public string imageUrl;
		public string openUrl;
		/// <summary>
		/// Index in the array passed to ShowWebImageDialog; the PlayerPrefs key uses it so the flag
		/// stays tied to the same ad across days.
		/// </summary>
		public int org_index;				// 元データ中の番号
		public bool dontSeeFlag;			// 今日はもう見ない用のフラグ
	}

	public static bool IsShowed = false;									// このUIが表示されているか？
	/// <summary>
	/// Static; each ShowWebImageDialog call that creates a dialog replaces it with that call's
	/// items.
	/// </summary>
	static List<AdInfo> AdList = new List<AdInfo>();
	int current = 0;												// 現在表示している情報
	
	// Use this for initialization
	void Start () {
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Init()
	{
		if (!mInit)
		{
			IsShowed = true;
			
			RefreshImage ();
			
			mInit = true;

			// Both buttons are forced active first, then CheckMoveButtonActive hides the one that
			// has no page in its direction.
			Util.SetActiveRecursively(prevBtn, true);
			Util.SetActiveRecursively(nextBtn, true);
			CheckMoveButtonActive ();
		}
	}
	
	private void RefreshImage()
	{
		if( DebugHelper.enableLog )
			Debug.Log("RefreshImage");
		
		// Puts current back to 0 when it is out of range, so a changed AdList cannot cause a stale
		// index.
		if( current < 0 || AdList.Count <= current){
			current = 0;
		}
		
		AdInfo ai = AdList[current];
		
		WebTexture.SetWebImageURL(ai.imageUrl);
		checkDontSee.isChecked = ai.dontSeeFlag;
	}

	void OnClick()
	{
		if( current < 0 || AdList.Count <= current )
			current = 0;
		
		string url = AdList[current].openUrl;
		if (String.IsNullOrEmpty(url))
			return;
		
		// セキュリティ対策
		if( url.StartsWith("http://") || url.StartsWith("https://") )
			Application.OpenURL(url);
	}

	private void CheckMoveButtonActive()
	{
		if (prevBtn != null)
		{
			Util.SetActiveRecursively(prevBtn, (current > 0));
		}
		
		if (nextBtn != null)
		{
			Util.SetActiveRecursively(nextBtn, (current < AdList.Count - 1));
		}
	}

	void OnClickPrev()
	{
		--current;
		if (current < 0){
			 // Wraps around: with 3 ads, Prev from 0 goes to 2, and Next from 2 goes to 0.
			 current = AdList.Count - 1;
		}
		CheckMoveButtonActive ();
		RefreshImage ();
	}

	void OnClickNext()
	{
		++current;
		if (AdList.Count <= current){
			current = 0;
		}
		CheckMoveButtonActive ();
		RefreshImage ();
	}

	/// <summary>
	/// True only when every item's key holds today's date, so true for an empty array and false as
	/// soon as one ad is still due.
	/// </summary>
	public static bool CheckAllDisabled( GetAd.AdItem[] items )
	{
		string dateString = System.DateTime.Now.ToString("yyyy-MM-dd");

		for (int i = 0; i < items.Length; i++)
		{
			// Keys are built from the array index, so this check matches ShowWebImageDialog only
			// while the ad order stays the same.
			string key = "WEB_EVENT_FLAG_" + i;
			string value = PlayerPrefs.GetString(key);			
			if (dateString != value)
			{
				return false;
			}
		}
		return true;
	}

	public static _modal_web_image ShowWebImageDialog (GetAd.AdItem[] items)
	{	
		string dateString = System.DateTime.Now.ToString("yyyy-MM-dd");
		List<AdInfo> list = new List<AdInfo>();
		
		for (int i = 0; i < items.Length; i++)
		{
			string key = "WEB_EVENT_FLAG_" + i;
			string value = PlayerPrefs.GetString(key);			
			if (dateString != value)
			{
				GetAd.AdItem ad = items[i];
				AdInfo info = new AdInfo();
				info.imageUrl = ad.image;
				info.openUrl = ad.url;
				info.org_index = i;
				info.dontSeeFlag = false;
				list.Add(info);
			}
		}
		
		// The list is built before these checks; AdList is replaced only when a new dialog is created.
		ObjectTag objTag = ObjectTag.Find(ObjectType.Dialog, "ErrorDialog");
		if (null != objTag)
		{
			return null;
		}
		
		GameObject dialogNameObj = GameObject.Find("EventWebImageDialog");
		if (null != dialogNameObj)
		{
			return null;
		}
		
		AdList = list;
		GameObject godialog = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.Common.WebImageDialogPrefab, "EventWebImageDialog");
		_modal_web_image dialog = godialog.GetComponent<_modal_web_image>();
		
		return dialog;
	}

	void OnDontSee( bool value )
	{
		if( current < 0 || AdList.Count <= current )
			return;
		
		AdInfo ai = AdList[current];
		// Only stored on the entry here; PlayerPrefs is written later in OnClickOK.
		ai.dontSeeFlag = value;
	}

	void OnClickOK()
	{
		string dateString = System.DateTime.Now.ToString("yyyy-MM-dd");
		
		foreach(AdInfo ai in AdList)
		{
			if (ai.dontSeeFlag)
			{
				string key = "WEB_EVENT_FLAG_" + ai.org_index;
				PlayerPrefs.SetString( key, dateString );
			}
		}
		
		UIHelper.SetActive(this.BlackBG.gameObject, false );
		
		StartCoroutine( CO_DestroySlideDown() );

	}

	private IEnumerator CO_DestroySlideDown()
	{
		// Anchors are turned off so they do not pull the panel back while the tween moves it.
		UIAnchor[] uiAnchors = GetComponentsInChildren<UIAnchor>();
		foreach( UIAnchor ua in uiAnchors )
			ua.enabled = false;
		
		Vector3 targetPos = transform.localPosition;
		// Moves the dialog down by one screen height over 0.25 s, and destroys it once the wait
		// has passed.
		targetPos.y -= Screen.height;
		float delayTime = 0.25f;
		TweenPosition.Begin( gameObject, delayTime, targetPos );
		
		yield return new WaitForSeconds( delayTime );
		
		Destroy (gameObject);
	}
}
