/*
 * Lists a VIP product's boosts in a tooltip. The product overload resets the description and
 * columns. It then appends the lines of each contained item whose kind is GameItemType, which is
 * found in the meta table and whose category is vip. Each appended item starts with a separator
 * bar.
 */
using UI;
using UnityEngine;
using System.Text.RegularExpressions;


public class _tooltip_vip_info : TooltipBase {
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
			comment.Sync();

			mSync = true;
		}
	}

	void Update()
	{

	}

	/// <summary>
	/// Each regen_accel line is "key:value". Unknown keys, empty values and lines without ':' are
	/// skipped. With reset false the lines are added to existing
	/// columns, so one product can list several items.
	/// </summary>
	public void UpdateVIPInfo( JsonGameItemType itemType, bool reset )
	{
		// A null item type adds nothing; this happens before Sync and before any reset.
		if (itemType == null)
			return;

		Sync();

		if( reset ) {
			comment.label_.text = itemType.description;
			expandPanel.ClearColumns();
		}

		UI.TooltipUtil.AddColumn_Bar( expandPanel );
		
		string[] strArray = itemType.regen_accel.Split('\n');
		for( int i = 0; i < strArray.Length; ++i ) {
			var v = strArray[i].Split(':');
			
			string columnTextKey = string.Empty;
			string improveValue = string.Empty;
			// Cooltime and combatspeed are formatted into their localized text. Every other known
			// key becomes a label with an up icon and the value beside it. For example, "coin:10"
			// gives the coin text with 10.
			bool useLabelOnly = true;
			
			switch( v[0] ) {
			case "cooltime":
				columnTextKey = "text_vip_item_tooltip_cooltime";
				break;
			case "coin":
				columnTextKey = "text_vip_item_tooltip_coin";
				useLabelOnly = false;
				break;
			case "supply":
				columnTextKey = "text_vip_item_tooltip_supply";
				useLabelOnly = false;
				break;
			case "fuel":
				columnTextKey = "text_vip_item_tooltip_fuel";
				useLabelOnly = false;
				break;
			case "heal":
				columnTextKey = "text_vip_item_tooltip_heal";
				useLabelOnly = false;
				break;
			case "defense":
				columnTextKey = "text_vip_item_tooltip_defense";
				useLabelOnly = false;
				break;
			case "repair":
				columnTextKey = "text_vip_item_tooltip_repair";
				useLabelOnly = false;
				break;
			case "combatspeed":
				columnTextKey = "text_vip_item_tooltip_combatspeed";
				break;
			}
			
			improveValue = v.Length > 1 ? Regex.Replace( v[1], "[d]", string.Empty ) : string.Empty;
			
			if( string.IsNullOrEmpty(columnTextKey) || string.IsNullOrEmpty(improveValue) ) {
				continue;
			}
			
			if( useLabelOnly ) {
				UI.TooltipUtil.AddColumn_Label(expandPanel, string.Format( LangConf.GetText(columnTextKey), improveValue ) );
			}
			else {
				UI.TooltipUtil.AddColumn_LabelWithUpIcon(expandPanel, LangConf.GetText( columnTextKey ), improveValue );
			}
		}
	}

	/// <summary>
	/// Assumes the product is not null. Items that fail any of the three checks are skipped without
	/// a column.
	/// </summary>
	public void UpdateVIPInfo( JsonProductType _productType )
	{
		Sync();
		
		expandPanel.ClearColumns();
		
		comment.label_.text = _productType.description;
		
		if (_productType.items != null && _productType.items.Length > 0) {
			for (int i = 0; i < _productType.items.Length; i++) {
				var product = _productType.items[i];
				JsonGameItemType itemType;
				if (product.kind == "GameItemType" &&
				    Mode.meta.gameItemTypes.TryGetValue(product.id, out itemType) &&
				    itemType.category == "vip") {
					UpdateVIPInfo(itemType, false);
				}
			}
		}
	}

}
