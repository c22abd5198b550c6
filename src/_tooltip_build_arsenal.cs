using UnityEngine;

/// <summary>
/// Balloon over a selected building with its name and level.
/// </summary>
public class _tooltip_build_arsenal : UI.GameObjectTooltipBase
{
	/// <summary>
	/// The shared panel of UI.TooltipHelper.StaticBase, null until it is first shown.
	/// </summary>
	public static _tooltip_build_arsenal Tooltip { get { return UI.TooltipHelper.StaticBase<_tooltip_build_arsenal>.Tooltip; } }

	public static void Hide()
	{
		UI.TooltipHelper.StaticBase<_tooltip_build_arsenal>.Hide();
	}

	public UILabel Label_Name;
	public UILabel Label_Level;

	public void UpdateInfo(Building _bldg)
	{
		Label_Name.text = Util.GetBuildingName(_bldg);
		Label_Level.text = LangConf.GetText("text_level") + " " + _bldg.jvalue_.level;
	}
}
