using UI;
using UnityEngine;

/// <summary>
/// Tooltip for one entry of a list dialog: a shop or gift product, an inventory item or a bombing
/// ammo type, with its name, description and the cost columns that apply.
/// </summary>
public class _tooltip_hq_info : TooltipBase {
	public LabelObject productName;
	public LabelObject comment;
	public UIExpandPanel expandPanel;

	bool mSync;

	void Start()
	{
		Sync();
	}

	void Sync()
	{
		if( !mSync ) {
			productName.Sync();
			comment.Sync();

			mSync = true;
		}
	}

	void SetHeader( string name, string description )
	{
		Sync();

		productName.label_.text = name;
		comment.label_.text = description;
		expandPanel.ClearColumns();
	}

	/// <summary>
	/// The price is the sale cash when the product sells for cash, else its coin price.
	/// </summary>
	public void UpdateInfoCash( JsonProductType productType )
	{
		SetHeader( productType.name, productType.description );

		JsonForce force = Mode.abs_me.force;
		int cash = productType.saleCash;
		if( cash > 0 ) {
			TooltipUtil.AddColumn_Label( expandPanel, LangConf.GetText("text_tooltip_column_cost") );
			TooltipUtil.AddColumn_NeedCost( expandPanel, CostValue.Cash, TooltipUtil.GetCostIcon(CostValue.Cash), cash, force.cash < cash );
		}
		else if( productType.coin != null && productType.coin.Value > 0 ) {
			int coin = productType.coin.Value;
			TooltipUtil.AddColumn_Label( expandPanel, LangConf.GetText("text_tooltip_column_cost") );
			TooltipUtil.AddColumn_NeedCost( expandPanel, CostValue.Coin, TooltipUtil.GetCostIcon(CostValue.Coin), coin, force.coin < coin );
		}
	}

	public void UpdateInfoInven( JsonGameItemType itemType )
	{
		SetHeader( itemType.name, itemType.description );
	}

	/// <summary>
	/// A gift above the player's fame level shows the level it needs.
	/// </summary>
	public void UpdateGiftProduct( JsonProductType productType, int fame_level )
	{
		SetHeader( productType.name, productType.description );

		if( Mode.abs_me.force.fame_level < fame_level ) {
			TooltipUtil.AddColumn_Notice( expandPanel, string.Format(LangConf.GetText("text_item_require_famelevel"), fame_level) );
		}
	}

	public void UpdateAmmoType( JsonAmmoType ammoType )
	{
		SetHeader( ammoType.name, ammoType.desc );

		if( ammoType.build_cost != null ) {
			TooltipUtil.AddColumn_Label( expandPanel, LangConf.GetText("text_tooltip_column_cost") );
			TooltipUtil.AddColumn_BuildCost( expandPanel, ammoType.build_cost );
		}
	}
}
