/// <summary>
/// Asks before cancelling a building's construction or upgrade. A cancelled construction removes
/// the building.
/// </summary>
public class _tooltip_construct_cancel : _tooltip_building_popup_base
{
	/// <summary>
	/// The shared panel of UI.TooltipHelper.StaticBase, null until it is first shown.
	/// </summary>
	public static _tooltip_construct_cancel Tooltip { get { return UI.TooltipHelper.StaticBase<_tooltip_construct_cancel>.Tooltip; } }

	public static void Hide()
	{
		UI.TooltipHelper.StaticBase<_tooltip_construct_cancel>.Hide();
	}

	protected override void OnSetBuilding()
	{
		string key = bc_.isUpgradeProgress ? "text_common_tooltip_upgrade_cancel" : "text_common_tooltip_construct_cancel";
		askComment.text = LangConf.GetText(key);
		okLabel.text = LangConf.GetText(key);
	}

	protected override void OnAnswerOK()
	{
		if (bc_.isUpgradeProgress)
		{
			bc_.Request_UpgradeCancelBuilding();
		}
		else
		{
			bc_.Request_DestroyBuilding(0);
		}
	}
}
