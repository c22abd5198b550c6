using UnityEngine;

/// <summary>
/// Confirms the chosen side and takes the name of the new force.
/// </summary>
public class nationality_confirm_dialog : MonoBehaviour
{
	public delegate void YesDelegate(string forceName);
	public delegate void NoDelegate();

	public YesDelegate YesHandler;
	public NoDelegate NoHandler;

	public UISprite spriteFlag;
	public UILabel labelComments;
	public UIInput inputForceName;

	/// <summary>
	/// country is "us" or "ger"; the flag sprite tells them apart.
	/// </summary>
	public void SetIcon(string icon, string country)
	{
		spriteFlag.spriteName = icon;
		spriteFlag.MakePixelPerfect();
	}

	void OnYes()
	{
		string forceName = inputForceName.text.Trim();

		Close();
		if (YesHandler != null)
		{
			YesHandler(forceName);
		}
	}

	void OnNo()
	{
		Close();
		if (NoHandler != null)
		{
			NoHandler();
		}
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
