/// <summary>
/// Asks before finishing a building's construction, upgrade, production or research at once for
/// cash. The cash is worked out from the time left when the popup opens.
/// </summary>
public class _tooltip_build_instant : _tooltip_building_popup_base
{
	/// <summary>
	/// The shared panel of UI.TooltipHelper.StaticBase, null until it is first shown.
	/// </summary>
	public static _tooltip_build_instant Tooltip { get { return UI.TooltipHelper.StaticBase<_tooltip_build_instant>.Tooltip; } }

	public static void Hide()
	{
		UI.TooltipHelper.StaticBase<_tooltip_build_instant>.Hide();
	}

	enum InstantType
	{
		Construct,
		Upgrade,
		Product,
		Research,
	}

	InstantType instantType_ = InstantType.Construct;
	int cash_ = 0;

	public void SetConstuct()
	{
		instantType_ = InstantType.Construct;
		cash_ = Util_ServerValue.GetCashInstantConstruct(bc_.building_.Type.jvalue_, bc_.constructStat.RemainTime());
		ShowAsk("text_instant_construct_ask");
	}

	public void SetUpgrade()
	{
		instantType_ = InstantType.Upgrade;
		cash_ = Util_ServerValue.GetCashInstantUpgrade(bc_.building_.Type.jvalue_, bc_.constructStat.RemainTime());
		ShowAsk("text_instant_upgrade_ask");
	}

	public void SetProduct()
	{
		instantType_ = InstantType.Product;
		cash_ = Util_ServerValue.GetCashInstantBuild(bc_.building_, bc_.buildStat.prodType_, bc_.buildStat.RemainTime());
		ShowAsk("text_instant_product_ask");
	}

	public void SetResearch()
	{
		instantType_ = InstantType.Research;
		cash_ = Util_ServerValue.GetCashInstantBuild(bc_.building_, bc_.buildStat.prodType_, bc_.buildStat.RemainTime());
		ShowAsk("text_instant_research_ask");
	}

	void ShowAsk(string key)
	{
		askComment.text = string.Format(LangConf.GetText(key), cash_);
		okLabel.text = cash_.ToString();
	}

	/// <summary>
	/// Without enough cash nothing is sent.
	/// </summary>
	protected override void OnAnswerOK()
	{
		if (Mode.abs_me.force.cash < cash_)
		{
			Helper.View.Modal.ShowSimpleConfirm("TextNotEnoughCash", null);
			return;
		}

		switch (instantType_)
		{
		case InstantType.Construct:
			bc_.SendEndConstruction(true);
			break;
		case InstantType.Upgrade:
			bc_.SendEndUpgrade(true);
			break;
		case InstantType.Product:
		case InstantType.Research:
			bc_.SendEndProduction(true);
			break;
		}
	}
}
