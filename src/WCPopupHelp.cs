using UnityEngine;

/// <summary>
/// Opens the help panel of its subject when its object is clicked: the text keys are
/// "help_" + langHelpPrefix + "_title" and "_desc", and Sprite_Icon, when set, is the panel's
/// picture. A disabled or prefix-less help does nothing.
/// </summary>
public class WCPopupHelp : MonoBehaviour
{
	public string langHelpPrefix;
	public UISprite Sprite_Icon;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(langHelpPrefix))
		{
			Util.AddHelpPanel("help_" + langHelpPrefix + "_title", "help_" + langHelpPrefix + "_desc", Sprite_Icon);
		}
	}
}
