/*
 * Logs the system language on Start and destroys the dialog when OnScrollingTextFinished is
 * received.
 */
using UnityEngine;

public class credit_dialog : MonoBehaviour {
	
	public scrolling_text_component scrollText;
	public UILabel labelScrollText;
	
	void Start () 
	{
		SystemLanguage lang = Application.systemLanguage;
		Debug.Log(lang);
		
	}
	
	
	void Update () {
		
	}
	
	void OnScrollingTextFinished()
	{
		Destroy(gameObject);
	}
	
}
