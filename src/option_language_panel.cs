/*
 * Shows and cycles the UI language. Start applies the language saved in PConf, if any, before
 * setting the label. OnChangeLanguage steps to the next language in Localization's list, applies
 * it, updates the label and saves it.
 */
using UnityEngine;

public class option_language_panel : MonoBehaviour
{
	public UILabel Label_Language;
	
	void Start()
	{
		// 어플이 구 언어설정프로그램에서 넘어왔는데, 새 언어설정프로그램에서 값이 없을 시 첫 언어로 설정되는 것 치료
		if( 	string.IsNullOrEmpty( PConf.Ins.Value.language ) == false )
		{

			Localization.instance.currentLanguage = PConf.Ins.Value.language;
		}
		
		SetLanguageLabel( Localization.instance.currentLanguage );
	}
	
	void Update()
	{
		
	}
	
	void OnChangeLanguage()
	{
		string sCurrentLanguage = Localization.instance.currentLanguage;
		
		// The first language is the fallback: if the current language is last in the list, or not
		// in it, no next entry is found. With languages A, B, C, B gives C and C gives A.
		string sChangeLanguage = Localization.instance.languages[0].name;
		
		// 언어 설정 값을 현재에서 미리 등록된 언어 설정 값으로 바꾸기
		bool bFindNextLang = false;
		foreach( TextAsset textTemp in Localization.instance.languages )
		{
			string sTempLang = textTemp.name;
			
			if(bFindNextLang == true )
			{
				sChangeLanguage = sTempLang;
				break;
			}
			
			if( sCurrentLanguage == sTempLang )
				bFindNextLang = true;
		}
		
		if( sCurrentLanguage != sChangeLanguage )
		{
			Debug.Log( "change language " + sChangeLanguage );
			UIHelper.ChangeLanguage( sChangeLanguage );
			SetLanguageLabel(sChangeLanguage);
			PConf.Ins.SaveLanguage( sChangeLanguage );
		}
	}
	
	void SetLanguageLabel( string newLang )
	{
		// Shows the three characters after a two-character prefix, so "L_Vietnam" gives "Vie", and
		// that one name is then replaced with "Key".
		Label_Language.text = newLang.Substring(2, 3);
		if (newLang == "L_Vietnam") {
						Label_Language.text = "Key";
				}
	}
}
