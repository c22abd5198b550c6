using System;

/// <summary>
/// The font the labels are drawn with; UIHelper.ChangeLanguage sets it with the language.
/// </summary>
[Serializable]
public class _FontObjects
{
	public enum FontType
	{
		Default,
		Chinese,
	}

	public FontType defaultFont;
}
