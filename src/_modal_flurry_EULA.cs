/*
 * Fills a scrolling text list with the "flurry" EULA text from metadata. Closing stores the
 * current DateTime ticks as a string under PREFS_KEY_FLURRY_COOLTIME, while confirming calls
 * Util.SendAllowFlurry instead. Both then destroy the dialog.
 */
using UnityEngine;

public class _modal_flurry_eula : MonoBehaviour {

	public WCTextList textList;
	public UIScrollBar Scroll_TextList;
	public const string PREFS_KEY_FLURRY_COOLTIME = "FLURRY_HIDE_DATE";
	// Use this for initialization
	void Start () 
	{
		Debug.Log( Mode.meta.eulas["flurry"].text );
		
		Scroll_TextList.onChange = OnScrollChange;
		textList.Add( Mode.meta.eulas["flurry"].text );
		textList.UpdateScrollBarHeight();
		textList.scrollBar = Scroll_TextList;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnClose()
	{
		string sElapsedDate = System.DateTime.Now.Ticks.ToString();
		PlayerPrefs.SetString(PREFS_KEY_FLURRY_COOLTIME, sElapsedDate);
		Destroy(gameObject);
	}
	
	void OnConfirm()
	{
		Util.SendAllowFlurry();
		Destroy(gameObject);		
	}
	
	void OnScrollChange(UIScrollBar sb)
	{
		textList.OnScrollBarChange( sb );
	}
}
