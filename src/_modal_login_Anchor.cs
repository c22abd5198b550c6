/*
 * Sets up the login screen. Init runs once: it adds a _LoginButtonHandler to the login button,
 * wires it to this anchor's objects, hides the login panel, starts the login music and fills the
 * version label. OnSubmit forwards input submission to that handler's OnClick as a coroutine.
 */
using UnityEngine;

public class _modal_login_Anchor : MonoBehaviour
{
	
	public GameObject Login_Input;
	public GameObject Login_Button;
	public GameObject Panel_Login;
	
	public UILabel VersionLabel;
	
	public GameObject FX_Prefab;
	
	bool mInit = false;
	
	void Start ()
	{	
        Init();
    }

	public void Init()
	{
		if( mInit == false )
		{
			_LoginButtonHandler handler = Login_Button.AddComponent<_LoginButtonHandler >();
			handler.Owner = gameObject;
			handler.Login_Anchor = gameObject;
			handler.Login_Input = Login_Input;
			handler.Login_Button = Login_Button;
			handler.FX_Prefab = FX_Prefab;

			mInit = true;

			ShowLoginPanel(false);
			SFXTable.Play( SFX.BGM_LOGIN );

			//버전정보는 숨기지말고 그대로 표시한다.
			if ( Util.RPC.host_key == "kakao" )
			{
				// The "kakao" host shows only the version.
				VersionLabel.text = "Version : " + Version.version;
			}
			else
			{ 
				UIInput input = Login_Input.GetComponent<UIInput>();
				input.maxChars = 30;

				// Other hosts cap the id at 30 characters and prefix the label with a colour tag
				// chosen by host key, followed by the host key and version.
				string color_text = "[FFF209]";
				if (Util.RPC.host_key == "pmang") color_text = "[E51937]";
				else if(Util.RPC.host_key.Contains("_qa")) color_text = "[FF99FF]";
					
				VersionLabel.text = color_text + "Version : " + Util.RPC.host_key + "." + Version.version;
			}
		}
	}
	
	void Update ()
	{
	}
    
    /// <summary>
    /// 로그인 판넬 보여줌
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public void ShowLoginPanel(bool show )
    {
        if ( gameObject.active )
        {
            UIHelper.SetActive( Panel_Login , show );
        }
    }
	
	void OnSubmit()
	{
		_LoginButtonHandler handler = Login_Button.GetComponent<_LoginButtonHandler >();
		if ( handler != null )
		{
			StartCoroutine( handler.OnClick( false , false ) );
		}
	}
	


}
