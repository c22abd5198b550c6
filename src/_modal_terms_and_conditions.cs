/*
 * Shows the end-user license texts and, on first run, makes the player tick two checkboxes before
 * accepting. AtFirst picks the mode: it is true only for the Korean locale with EULA agreement
 * enabled, and then only when the stored agreed version differs from the server's or the stored
 * flag is not YES. In that mode Start fills two text lists and keeps the confirm button disabled
 * until both OnActivate callbacks report true, and OnConfirm saves the agreement. Otherwise
 * eula_mode picks the texts and confirm just closes the dialog.
 */
using UnityEngine;

public class _modal_terms_and_conditions : MonoBehaviour
{
	/// <summary>
	/// Read only when AtFirst is false: 4 shows two texts in textlist1 and textlist2, 1 to 3 show
	/// one text in textlist3, and any other value destroys the dialog.
	/// </summary>
	public int eula_mode = 0;
	
	public UILabel title;
	
	public GameObject confirm_button;
	public UICheckbox check1;
	public UICheckbox check2;
	
	private bool activate1 = false;
	private bool activate2 = false;
	
	public WCTextList textlist1;
	public WCTextList textlist2;
	public WCTextList textlist3;
	
	public UIScrollBar Scroll_TextList1;
	public UIScrollBar Scroll_TextList2;
	public UIScrollBar Scroll_TextList3;
	
	public static bool AtFirst
	{
		get
		{
			if(UIHelper.isKorean() && ContentsConfig.enableEulaAgree)
			{
				string storedVersion = PlayerPrefs.GetString("WARSTORY-EULA-AGREE_VERSION", "0");
				// A new server version asks again even after an earlier YES; for example, stored
				// version 3 with server version 4 gives true.
				if (Util_ServerValue.GetEULAVersion() != storedVersion)
				{
					return true;
				}
				else
				{
					string EULA_AGREE = PlayerPrefs.GetString("WARSTORY-EULA-AGREE", "NO");
					if (EULA_AGREE.CompareTo("YES") == 0)
						return false;	
					else
						return true;
				}
			}
			
			return false;
		}
	}
	
	// 상태는 AtFirst로 구분한다.
	void Start () 
	{
		
		if (AtFirst)
		{
			title.text = LangConf.GetText("text_eula_first");
			textlist1.Add(Mode.meta.eulas["EULA1"].text);
			textlist2.Add(Mode.meta.eulas["EULA2"].text);
			NGUITools.SetActive(textlist3.gameObject, false);
			// Both flags start false, so this call disables the button until both boxes are
			// ticked.
			CheckConfirmEnable();
			
			Scroll_TextList1.onChange = OnScrollChange1;
			textlist1.scrollBar = Scroll_TextList1;
			Scroll_TextList2.onChange = OnScrollChange2;
			textlist2.scrollBar = Scroll_TextList2;

			textlist1.UpdateScrollBarHeight();
			textlist2.UpdateScrollBarHeight();
		}
		else
		{

			
			if ( eula_mode == 4)
			{
				NGUITools.SetActive(check1.gameObject, false);
				NGUITools.SetActive(check2.gameObject, false);
				NGUITools.SetActive(textlist3.gameObject, false);

				Scroll_TextList1.onChange = OnScrollChange1;
				textlist1.scrollBar = Scroll_TextList1;
				Scroll_TextList2.onChange = OnScrollChange2;
				textlist2.scrollBar = Scroll_TextList2;

				title.text = LangConf.GetText("text_eula_3");
				textlist1.Add(Mode.meta.eulas["EULA3"].text);
				textlist2.Add(Mode.meta.eulas["flurry"].text);


				textlist1.UpdateScrollBarHeight();
				textlist2.UpdateScrollBarHeight();
			}
			else
			{
				NGUITools.SetActive(textlist1.gameObject, false);
				NGUITools.SetActive(textlist2.gameObject, false);
				NGUITools.SetActive(check1.gameObject, false);
				NGUITools.SetActive(check2.gameObject, false);
				

				
				if (eula_mode == 1)
				{
					title.text = LangConf.GetText("text_eula_1");
					textlist3.Add(Mode.meta.eulas["EULA1"].text);
				}
				else if (eula_mode == 2)
				{
					title.text = LangConf.GetText("text_eula_2");
					textlist3.Add(Mode.meta.eulas["EULA2"].text);
				}
				else if (eula_mode == 3)
				{
					title.text = LangConf.GetText("text_eula_3");
					textlist3.Add(Mode.meta.eulas["EULA3"].text);
				}
				else
				{
					// Destroy is deferred, so the lines after this block still run in this frame.
					UnityEngine.GameObject.Destroy(this.gameObject);
				}
			}
			// Outside the first-run mode there is nothing to tick, so confirm is enabled at once.
			UIImageButton imageButton = this.confirm_button.GetComponent<UIImageButton>();
			imageButton.enabled = true;

			Scroll_TextList3.onChange = OnScrollChange3;
			textlist3.scrollBar = Scroll_TextList3;

			textlist3.UpdateScrollBarHeight();
		}
	}

	void Update () 
	{

	}
	
	void OnActivate1(bool value)
	{
		this.activate1 = value;
		
		CheckConfirmEnable();
	}
	
	void OnActivate2(bool value)
	{
		this.activate2 = value;
		
		CheckConfirmEnable();
	}
	
	void CheckConfirmEnable()
	{
		UIImageButton imageButton = this.confirm_button.GetComponent<UIImageButton>();
		if (this.activate1 == true && this.activate2 == true)
		{
			imageButton.enabled = true;
		}
		else
		{
			imageButton.enabled = false;
			imageButton.target.spriteName = "btn_sub_Disable";
			imageButton.target.MarkAsChanged();
		}
	}
	
	void OnConfirm()
	{
		if (AtFirst)
		{
			// The checkbox test is repeated here, so a press while the button is disabled saves
			// nothing.
			if (this.activate1 == true && this.activate2 == true)
			{
				PlayerPrefs.SetString("WARSTORY-EULA-AGREE", "YES");
				// Storing the server version keeps AtFirst false until that version changes.
				PlayerPrefs.SetString("WARSTORY-EULA-AGREE_VERSION", Util_ServerValue.GetEULAVersion());
				UnityEngine.GameObject.Destroy(this.gameObject);
			}
		}
		else
		{
			UnityEngine.GameObject.Destroy(this.gameObject);
		}
	}
	
	void OnScrollChange1(UIScrollBar sb)
	{
		textlist1.OnScrollBarChange(sb);
	}
	
	void OnScrollChange2(UIScrollBar sb)
	{
		textlist2.OnScrollBarChange(sb);
	}
	
	void OnScrollChange3(UIScrollBar sb)
	{
		textlist3.OnScrollBarChange(sb);
	}
}
