using UnityEngine;

/// <summary>
/// Login dialog that signs in through the phone's social account. _Main builds it once and calls
/// Init on every show; ExternalAPIModule reaches its login button through mLoginFB.
/// </summary>
public class _modal_login_facebook : MonoBehaviour
{
	public GameObject Panel_Login;
	public GameObject Button_Login;
	/// <summary>
	/// Optional id input, as the plain login dialog has; with it the button logs in with the typed
	/// id instead of asking the phone.
	/// </summary>
	public GameObject Login_Input;

	public UILabel VersionLabel;

	public GameObject FX_Prefab;

	/// <summary>
	/// False while a sign-in is asked for; ExternalAPIModule sets it back when the sign-in fails.
	/// </summary>
	[HideInInspector]
	public bool mEnableClick = true;

	bool mInit = false;

	void Start ()
	{
		Init();
	}

	public void Init()
	{
		ExternalAPIModule.mLoginFB = this;
		mEnableClick = true;

		if ( mInit == false )
		{
			_LoginButtonHandler handler = Button_Login.AddComponent<_LoginButtonHandler >();
			handler.Owner = gameObject;
			handler.Login_Anchor = gameObject;
			handler.Login_Input = Login_Input;
			handler.Login_Button = Button_Login;
			handler.FX_Prefab = FX_Prefab;

			mInit = true;

			ShowLoginPanel(false);
			SFXTable.Play( SFX.BGM_LOGIN );

			if ( VersionLabel != null )
			{
				VersionLabel.text = "Version : " + Version.version;
			}
		}
	}

	/// <summary>
	/// Shows or hides the login panel; showing it lets the button be clicked again.
	/// </summary>
	public void ShowLoginPanel(bool show)
	{
		if ( show )
		{
			mEnableClick = true;
		}
		if ( gameObject.activeInHierarchy )
		{
			UIHelper.SetActive( Panel_Login , show );
		}
	}
}
