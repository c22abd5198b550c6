/// <summary>
/// Asks before cancelling what a building is producing or researching.
/// </summary>
public class _tooltip_product_cancel : _tooltip_building_popup_base
{
	/// <summary>
	/// The shared panel of UI.TooltipHelper.StaticBase, null until it is first shown.
	/// </summary>
	public static _tooltip_product_cancel Tooltip { get { return UI.TooltipHelper.StaticBase<_tooltip_product_cancel>.Tooltip; } }

	public static void Hide()
	{
		UI.TooltipHelper.StaticBase<_tooltip_product_cancel>.Hide();
	}

	protected override void OnSetBuilding()
	{
		string key = bc_.isResearch ? "text_common_tooltip_research_cancel" : "text_common_tooltip_product_cancel";
		askComment.text = LangConf.GetText(key);
		okLabel.text = LangConf.GetText(key);
	}

	protected override void OnAnswerOK()
	{
		bc_.Request_CancelProduct();
	}
}
