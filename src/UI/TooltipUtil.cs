/*
 * Static helpers that fill the game's tooltip panels and the small lookups behind them. Lookup
 * methods turn cost kinds, ability category/target pairs, regen categories and nationalities into
 * sprite names or help-text key prefixes; an unknown input gives an empty string or
 * CostValue.NONE. Affordability checks compare a cost against the player's force in Mode.abs_me at
 * call time. Each AddColumn_ method adds one prefab row from WarcloudApp.BC.TT to a UIExpandPanel,
 * fills the row's column script if it has one, and returns the row. Composite builders such as
 * AddColumn_BuildCost combine several rows, using the lookups for icons and the checks for the
 * unable mark.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI{
	/// <summary>
	/// Holds no fields; every member is static and reads shared game state (Mode, LangConf,
	/// Localization) at each call, so results follow the player's current resources and language.
	/// </summary>
	public class TooltipUtil
	{
		public TooltipUtil (){}

		/// <summary>
		/// Hides each known tooltip type only when its static Tooltip instance exists, so tooltips
		/// never shown are skipped; the common anchor tooltip is hidden only when
		/// includeCommonTooltip is true, which lets a caller keep it open while the build and unit
		/// tooltips are closed.
		/// </summary>
		public static void HideAllTooltips(bool includeCommonTooltip){
			if(null != TooltipHelper.StaticBase<_tooltip_build_sell>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_build_sell>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_tooltip_build_upgrade>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_build_upgrade>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_tooltip_build_arsenal>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_build_arsenal>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_tooltip_build_unit>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_build_unit>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_tooltip_build_instant>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_build_instant>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_dialog_map_expand>.Tooltip){
				TooltipHelper.StaticBase<_dialog_map_expand>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_tooltip_product_cancel>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_product_cancel>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_tooltip_construct_cancel>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_construct_cancel>.Hide();
			}
			if(null != TooltipHelper.StaticBase<_tooltip_unit_command>.Tooltip){
				TooltipHelper.StaticBase<_tooltip_unit_command>.Hide();
			}
			if(includeCommonTooltip){
				if(null != TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip){
					TooltipHelper.StaticBase<_tooltip_common_anchor>.Hide();
				}
			}
		}

		/// <summary>
		/// Maps a cost kind to a sprite name. Fame and FameLevel share one icon, Leadership uses
		/// Util.GetUnitIcon(), and LeadershipMax takes the "us" icon only when the player's
		/// nationality is exactly "us", otherwise the "ger" one. Kinds not listed, such as Level,
		/// return an empty string, so callers that need those pass an icon name directly.
		/// </summary>
		public static string GetCostIcon(CostValue _cost){
			
			string iconName = string.Empty;
			if(_cost == CostValue.Cash){
				iconName = "img_icon_money";
			}
			else if(_cost == CostValue.Coin){
				iconName = "img_icon_gold";
			}
			else if(_cost == CostValue.Supply){
				iconName = "img_icon_supply";
			}
			else if(_cost == CostValue.Fuel){
				iconName = "img_icon_fuel";
			}
			else if(_cost == CostValue.Item){
				iconName = "icon_research";
			}
			else if(_cost == CostValue.Energy){
				iconName = "icon_energy";
			}
			else if(_cost == CostValue.Exp){
				iconName = "img_main_icon_exp";
			}
			else if(_cost == CostValue.Fame || _cost == CostValue.FameLevel){
				iconName = "icon_fame";
			}
			else if(_cost == CostValue.SupplyMax){
				iconName = "img_icon_supply_max";
			}
			else if(_cost == CostValue.EnergyMax){
				iconName = "icon_energy_max";
			}
			else if(_cost == CostValue.FuelMax){
				iconName = "img_icon_fuel_max";
			}
			else if(_cost == CostValue.Leadership){
				iconName = Util.GetUnitIcon();
			}
			else if(_cost == CostValue.LeadershipMax){
				iconName = Mode.abs_me.force.nationality == "us" ? "unit_icon_us_max" : "unit_icon_ger_max";
			}
			else if(_cost == CostValue.Heal){
				iconName = "icon_hospital";
			}
			else if(_cost == CostValue.Repair){
				iconName = "icon_repair";
			}
			else if(_cost == CostValue.Defense){
				iconName = "icon_tower";
			}
			return iconName;
		}

		/// <summary>
		/// Returns true only for Cash, Coin, Supply, Fuel and Energy when the player's current
		/// amount is at least the cost; equal counts as enough, e.g. 50 supply against a cost of 50
		/// gives true. Any other kind returns false and logs a warning only when
		/// DebugHelper.enableLog is set.
		/// </summary>
		public static bool HasEnoughCost(CostValue costValue, int cost){

			if(costValue == CostValue.Cash){
				return Mode.abs_me.force.cash >= cost;
			}
			else if(costValue == CostValue.Coin){
				return Mode.abs_me.force.coin >= cost;
			}
			else if(costValue == CostValue.Supply){
				return Mode.abs_me.force.supply >= cost;
			}
			else if(costValue == CostValue.Fuel){
				return Mode.abs_me.force.fuel >= cost;
			}
			else if(costValue == CostValue.Energy){
				return Mode.abs_me.force.energy.current >= cost;
			}
			else{
				if( DebugHelper.enableLog ){
					Debug.LogWarning("Not Supported CostValue:" + costValue);
				}
			}
			return false;
		}

		/// <summary>
		/// An item counts as buyable exactly when its id is on sale in ProductCategories;
		/// AddColumn_BuildCost uses this to choose between the row with a button and the one
		/// without.
		/// </summary>
		public static bool CanBuy(JsonGameItemType itemType){
			if(ProductCategories.Instance.IsOnSale(itemType.id)){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns empty unless both prices are positive and the sale price is lower. Integer
		/// division truncates, so a price of 1000 on sale at 110 gives 890*100/1000 = 89, which is
		/// bumped to 90. A rate of 50 stays 50. The value is formatted as negative, e.g. -90.
		/// </summary>
		public static string GetDiscountString(int orgCash, int saleCash){
			if(orgCash > 0 && saleCash > 0){
				int discountValue = (orgCash - saleCash)*100 / orgCash;
				if(discountValue > 0){
					// 90% => 89%
					// 80% => 80%, 70% => 70%, ...
					if( (discountValue % 10) == 9){
						++discountValue;
					}
					return string.Format(LangConf.GetText("SaleDiscountRatioFormat"), -discountValue);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Any nationality other than exactly "us", including null, gets the enemy icon;
		/// GetNationalityMainIcon below follows the same rule.
		/// </summary>
		public static string GetNationalityIcon(string nationality){
			return nationality == "us" ? "img_icon_allies" : "img_icon_enemy";
		}

		public static string GetNationalityMainIcon(string nationality){
			return nationality == "us" ? "img_main_mark_allies" : "img_main_mark_enemy";
		}

		/// <summary>
		/// Picks a sprite from the ability's category and target. A target the code does not list
		/// leaves the result empty, except that an empty target gives the category's default icon.
		/// For "attack" against "biological" or "armored", the "_ger" variant is chosen when
		/// Util.IsUS() is true. Under "evade", the "armored" target and the empty target share one
		/// icon.
		/// </summary>
		public static string GetAbilityIcon(JsonAbility ja){
			string iconName = string.Empty;
			if(ja.category == "attack"){
				if(ja.target == "biological"){
					iconName = Util.IsUS() ? "icon_infantry_ger": "icon_infantry";
				}
				else if(ja.target == "armored"){
					iconName = Util.IsUS() ? "icon_tank_ger" : "icon_tank";
				}
				else if(ja.target == "obstacle"){
					iconName = "icon_obstacle";
				}
				else{
					if(string.IsNullOrEmpty(ja.target)){
						iconName = "icon_attack";
					}
				}
			}
			else if(ja.category == "armor"){
				if(ja.target == "direct fire"){
					iconName = "icon_armor_direct";
				}
				else if(ja.target == "rifle"){
					iconName = "icon_armor_infantry";
				}
				else{
					if(string.IsNullOrEmpty(ja.target)){
						iconName = "icon_armor";
					}
				}
			}
			else if(ja.category == "evade"){
				if(ja.target == "sniper rifle"){
					iconName = "icon_evade_sniper";
				}
				else if(ja.target == "direct fire"){
					iconName = "icon_evade_direct_fire";
				}
				else if(ja.target == "armored"){
					iconName = "icon_evade";
				}
				else if(string.IsNullOrEmpty(ja.target)){
					iconName = "icon_evade";
				}
			}
			else if(ja.category == "speed"){
				if(string.IsNullOrEmpty(ja.target)){
					iconName = "icon_speed";
				}
			}
			else if(ja.category == "fury"){
				if(string.IsNullOrEmpty(ja.target)){
					iconName = "icon_fury";
				}
			}
			else if(ja.category == "critical"){
				if(ja.target == "biological"){
					iconName = "icon_critical_biological";
				}
				else if(ja.target == "armored"){
					iconName = "icon_critical_armored";
				}
				else if(string.IsNullOrEmpty( ja.target)){
					iconName = "icon_critical";
				}
			}
			else if(ja.category == "hp"){
				if(string.IsNullOrEmpty(ja.target)){
					iconName = "icon_battle_buff_dot_up";
				}
			}
			return iconName;
		}

		/// <summary>
		/// Builds the help-text key prefix for an ability, with branches parallel to
		/// GetAbilityIcon. Under "attack", every target that is not listed, empty or not, falls
		/// back to "attack". Under "armor", only "direct fire" and the empty target have a prefix,
		/// so "rifle" gives an empty string here.
		/// </summary>
		public static string GetAbilityHelpPrefix(JsonAbility ja){
			string helpPrefix = string.Empty;
			if(ja.category == "attack"){
				if(ja.target == "biological"){
					helpPrefix = "attack_biological";
				}
				else if(ja.target == "armored"){
					helpPrefix = "attack_armored";
				}
				else if(ja.target == "obstacle"){
					helpPrefix = "attack_obstacle";
				}
				else{
					helpPrefix = "attack";
				}
			}
			else if(ja.category == "armor"){
				if(ja.target == "direct fire"){
					helpPrefix = "armor_direct";
				}
				else{
					if(string.IsNullOrEmpty(ja.target)){
						helpPrefix = "armor";
					}
				}
			}
			else if(ja.category == "evade"){
				if(ja.target == "sniper rifle"){
					helpPrefix = "evade_sniper_rifle";
				}
				else if(ja.target == "direct fire"){
					helpPrefix = "evade_direct";
				}
				else{
					if(string.IsNullOrEmpty(ja.target)){
						helpPrefix = "evade";
					}
				}
			}
			else if(ja.category == "speed"){
				if(string.IsNullOrEmpty(ja.target)){
					helpPrefix = "speed";
				}
			}
			else if(ja.category == "fury"){
				if(string.IsNullOrEmpty(ja.target)){
					helpPrefix = "fury";
				}
			}
			else if(ja.category == "critical"){
				if(ja.target == "biological"){
					helpPrefix = "critical_biological";
				}
				else if(ja.target == "armored"){
					helpPrefix = "critical_armored";
				}
				else{
					if(string.IsNullOrEmpty(ja.target)){
						helpPrefix = "critical";
					}
				}
			}
			else if(ja.category == "hp"){
				if(string.IsNullOrEmpty(ja.target)){
					helpPrefix = "hp";
				}
			}
			return helpPrefix;
		}

		/// <summary>
		/// Maps a cost kind to a help-text prefix. Each Max kind shares the prefix of its base
		/// resource, e.g. SupplyMax and Supply both give "supply", and Coin gives "gold". Cash,
		/// Item, Heal, Repair, Defense and Level return an empty string.
		/// </summary>
		public static string GetHelpLangPrefix(CostValue _cost){
			string helpPrefix = string.Empty;
			if(_cost == CostValue.Coin){
				helpPrefix = "gold";
			}
			else if(_cost == CostValue.Supply){
				helpPrefix = "supply";
			}
			else if(_cost == CostValue.Fuel){
				helpPrefix = "fuel";
			}
			else if(_cost == CostValue.Energy){
				helpPrefix = "energy";
			}
			else if(_cost == CostValue.Exp){
				helpPrefix = "exp";
			}
			else if(_cost == CostValue.Fame){
				helpPrefix = "fame";
			}
			else if(_cost == CostValue.FameLevel){
				helpPrefix = "fame_level";
			}
			else if(_cost == CostValue.SupplyMax){
				helpPrefix = "supply";
			}
			else if(_cost == CostValue.EnergyMax){
				helpPrefix = "energy";
			}
			else if(_cost == CostValue.FuelMax){
				helpPrefix = "fuel";
			}
			else if(_cost == CostValue.Leadership){
				helpPrefix = "leadership";
			}
			else if(_cost == CostValue.LeadershipMax){
				helpPrefix = "leadership";
			}
			return helpPrefix;
		}

		/// <summary>
		/// Does nothing when the item id is missing from the game item meta, so the icon and label
		/// keep whatever they showed before.
		/// </summary>
		public static void ShowGenericItem(JsonGenericItem item, UISprite icon, UILabel label){
			JsonGameItemType itemType;
			if(Mode.meta.gameItemTypes.TryGetValue(item.id, out itemType )){


				// Unit coupons switch the sprite to the units atlas; other items keep the icon's
				// current atlas and only change the sprite name.
				if(itemType.category == "unit-coupon"){	// GameItemCategory.UnitCoupon

					icon.atlas = WarcloudApp.Main.Script.atlasUIUnits;
					icon.spriteName = itemType.sprite;
					label.text = GetGenericItemName(itemType.name, item.count);

					// localPosition is a Vector3 struct, so it is copied, its z is set to -10, and
					// the copy is assigned back, keeping x and y unchanged.
					Vector3 l = icon.transform.localPosition;
					l.z = -10;
					icon.transform.localPosition = l;

				}else{
					icon.spriteName = itemType.sprite;
					label.text = GetGenericItemName(itemType.name, item.count);
				}
			}
		}

		public static string GetGenericItemName(string _itemName, int _itemCount){
			return GetGenericItemName(_itemName, _itemCount, false);
		}

		/// <summary>
		/// Appends " x count" when the count is above 1 or when forced: ("Tank", 3) gives "Tank x
		/// 3", while ("Tank", 1) gives "Tank" unless forceShowCount is true.
		/// </summary>
		public static string GetGenericItemName(string _itemName, int _itemCount, bool forceShowCount){
			string name = _itemName;
			if(_itemCount > 1 || forceShowCount){
				name += " x " + _itemCount;
			}
			return name;
		}

		/// <summary>
		/// Starts from the count in the player's inventory, or 0 if the player has none. For
		/// resource-category items with a non-empty arg, the inventory count is discarded.
		/// </summary>
		public static int GetItemCount(string itemID){
			int count = 0;
			JsonGameItem value;
			if(Mode.abs_me.items.TryGetValue(itemID, out value)){
				count = value.count;
			}
			// 資源系のアイテムの場合、現在持っている資源に置き換える
			JsonGameItemType typeValue;
			if(Mode.meta.gameItemTypes.TryGetValue(itemID, out typeValue)){
				List<string> resourceCategories =  new List<string> {  "cash", "coin", "supply", "fuel", "energy" };
				bool exist = resourceCategories.Exists(delegate(string x){ return x == typeValue.category; });
				if(exist && !string.IsNullOrEmpty(typeValue.arg)){
					JsonForce force = Mode.abs_me.force;
					int arg = 1;
					// If the parse fails, TryParse leaves arg at 0, and the check below raises it
					// to 1 just as it does for negative values, so the division never divides by
					// zero.
					int.TryParse(typeValue.arg, out arg);
					if(arg <= 0){
						arg = 1;
					}
					// Float division, then truncation toward zero: 2500 cash with arg "1000" gives
					// 2.5, stored as 2.
					if("cash" == typeValue.category){
						count = (int)((float)force.cash / arg);
					}
					else if("coin" == typeValue.category){
						count = (int)((float)force.coin / arg);
					}
					else if("supply" == typeValue.category){
						count = (int)((float)force.supply / arg);
					}
					else if("fuel" == typeValue.category){
						count = (int)((float)force.fuel / arg);
					}
					else if("energy" == typeValue.category){
						count = (int)((float)force.energy.current / arg);
					}				
				}
			}
			return count;
		}

		public static string GetMaxValueString(int num){
			return string.Format(LangConf.GetText("text_max_value"), num);
		}

		public static string GetMinMaxValueString(int min, int max){
			return string.Format(LangConf.GetText("text_min_max_value"),min,max);
		}

		public static string GetMinMaxWideValueString(int min, int max){
			return string.Format(LangConf.GetText("text_min_max_wide_value"),min,max);
		}

		public static string GetLevelString(int level){
			return string.Format(LangConf.GetText("text_tooltip_column_cost_level"), level);
		}

		public static string GetTacticCooltimeString(int cooltime){
			return string.Format(LangConf.GetText("text_tactic_cooltime_turn"), cooltime);
		}

		public static string GetTacticPrepareCooltimeString(int cooltime){
			return string.Format(LangConf.GetText("text_tactic_prepare_cooltime"), cooltime);
		}

		/// <summary>
		/// Looks up the localization key "terrain_" plus the raw terrain id, so the id must match
		/// the key suffix exactly.
		/// </summary>
		public static string GetTerrainText(string terrain){
			return Localization.instance.Get("terrain_" + terrain);
		}

		/// <summary>
		/// Loads the prefab from Resources on every call and returns null when the path does not
		/// resolve. Otherwise it parents a new instance under the given object and returns its
		/// npc_face_panel component, which is null if the prefab lacks one.
		/// </summary>
		public static npc_face_panel AddFacePanel(GameObject parent){
			GameObject prefab = (GameObject)Resources.Load("Prefabs_UI/npc_face_panel");
			if(prefab != null){
				GameObject panel = NGUITools.AddChild(parent, prefab);
				return panel.GetComponent<npc_face_panel>();
			}
			return null;
		}		

		/// <summary>
		/// Like the other single-row builders below, it adds the row at the height shown, then
		/// configures its column script only if the prefab carries one, and returns the row either
		/// way.
		/// </summary>
		public static GameObject AddColumn_BuildTime(UIExpandPanel panel, int sec){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnBuildTimePrefab, 26);
			_column_tooltip_build_time script = column.GetComponent<_column_tooltip_build_time>();
			if(script != null){
				script.SetColumn(sec);
			}
			return column;
		}

		public static GameObject AddColumn_Item(UIExpandPanel panel, string iconName, string itemName){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnItemPrefab, 26);
			_column_tooltip_item script = column.GetComponent<_column_tooltip_item>();
			if(script != null){
				script.SetColumn(iconName, itemName);
			}
			return column;
		}

		/// <summary>
		/// The bar row has no script to configure; only the prefab and its height are applied.
		/// </summary>
		public static GameObject AddColumn_Bar(UIExpandPanel panel){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnBarPrefab, 10);
			return column;
		}

		public static GameObject AddColumn_Label(UIExpandPanel panel, string txtLabel){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnLabelPrefab, 22);
			_column_tooltip_label script = column.GetComponent<_column_tooltip_label>();
			if(script != null){
				script.SetColumn(txtLabel);
			}
			return column;
		}

		public static GameObject AddColumn_LabelWithUpIcon(UIExpandPanel panel, string txtLabel, string txtValue){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnUpIconLabelPrefab, 22);
			_column_tooltip_label_up_icon script = column.GetComponent<_column_tooltip_label_up_icon>();
			if(script != null){
				script.SetColumn(txtLabel, txtValue);
			}
			return column;
		}

		/// <summary>
		/// Defaults to a height of 20; the overload lets callers with longer text ask for a taller
		/// row.
		/// </summary>
		public static GameObject AddColumn_DetailLabel(UIExpandPanel panel, string txtLabel){
			return AddColumn_DetailLabel(panel, txtLabel, 20);
		}

		public static GameObject AddColumn_DetailLabel(UIExpandPanel panel, string txtLabel, float height){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnDetailLabelPrefab, height);
			_column_tooltip_label script = column.GetComponent<_column_tooltip_label>();
			if(script != null){
				script.SetColumn(txtLabel);
			}
			return column;
		}

		/// <summary>
		/// Defaults to a height of 46.
		/// </summary>
		public static GameObject AddColumn_Notice(UIExpandPanel panel, string txtLabel){
			return AddColumn_Notice(panel, txtLabel,46);
		}

		public static GameObject AddColumn_Notice(UIExpandPanel panel, string txtLabel, float columnHeight){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnNoticePrefab, columnHeight);
			_column_tooltip_label script = column.GetComponent<_column_tooltip_label>();
			if(script != null){
				script.SetColumn(txtLabel);
			}
			return column;
		}

		public static GameObject AddColumn_Text(UIExpandPanel panel, string txtLabel){
			return AddColumn_Notice(panel, txtLabel, 20);
		}

		public static GameObject AddColumn_Text(UIExpandPanel panel, string txtLabel, float columnHeight){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnTextPrefab, columnHeight);
			_column_tooltip_label script = column.GetComponent<_column_tooltip_label>();
			if(script != null){
				script.SetColumn(txtLabel);
			}
			return column;
		}

		/// <summary>
		/// A zero amount is shown as the localized free text instead of "0"; any other value,
		/// including a negative one, is shown as the number.
		/// </summary>
		public static GameObject AddColumn_NeedCost(UIExpandPanel panel, CostValue costValue, string iconName, int number, bool unableMark){
			string labelNumber = number != 0 ? number.ToString() : LangConf.GetText("text_subbutton_free");
			return AddColumn_NeedCost(panel, costValue, iconName, labelNumber, unableMark);
		}

		/// <summary>
		/// Coin, Supply, Fuel and Energy are always routed to the variant without a button,
		/// whatever the caller's intent, while other kinds, including Cash, Item, Leadership and
		/// Level, use the button prefab. The final false passed to SetColumn is the same in both
		/// variants.
		/// </summary>
		public static GameObject AddColumn_NeedCost(UIExpandPanel panel, CostValue costValue, string iconName, string itemName, bool unableMark){

			if(costValue == CostValue.Coin ||
				costValue == CostValue.Supply ||
				costValue == CostValue.Fuel ||
				costValue == CostValue.Energy){

				return AddColumn_NeedCostNoButton(panel, costValue, iconName, itemName, unableMark);
			}

			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnNeedCostPrefab, 26);
			_column_tooltip_need_cost script = column.GetComponent<_column_tooltip_need_cost>();
			if(script != null){
				script.SetColumn(costValue, iconName, itemName, unableMark, false);
			}
			return column;
		}

		public static GameObject AddColumn_NeedCostNoButton(UIExpandPanel panel, CostValue costValue, string iconName, string itemName, bool unableMark){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnNeedCostNoButtonPrefab, 26);
			_column_tooltip_need_cost script = column.GetComponent<_column_tooltip_need_cost>();
			if(script != null){
				script.SetColumn(costValue, iconName, itemName, unableMark, false);
			}
			return column;
		}

		/// <summary>
		/// Does nothing when the row has no _column_tooltip_need_cost script, so it is safe to call
		/// on a row built by any need-cost builder.
		/// </summary>
		public static void AddPopupHelpToNeedCostColumn(GameObject column, string helpPrefix){
			_column_tooltip_need_cost script = column.GetComponent<_column_tooltip_need_cost>();
			if(script != null){
				script.AddPopupHelp(helpPrefix);
			}
		}

		/// <summary>
		/// The cost header label is always added, even when the cash is 0 and no cost row follows
		/// it; AddColumn_BuildGold below behaves the same for coin.
		/// </summary>
		public static void AddColumn_BuildCash(UIExpandPanel expandPanel, int _cash){
			AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_cost"));
			if(_cash > 0){
				JsonForce force = Mode.abs_me.force;
				AddColumn_NeedCost(expandPanel, CostValue.Cash, "img_icon_money", _cash, force.cash < _cash);
			}
		}

		public static void AddColumn_BuildGold(UIExpandPanel expandPanel, int _coin){
			AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_cost"));
			if(_coin > 0){
				JsonForce force = Mode.abs_me.force;
				AddColumn_NeedCost(expandPanel, CostValue.Coin, "img_icon_gold", _coin, force.coin < _coin);
			}
		}

		public static GameObject AddColumn_LeadershipCost(UIExpandPanel expandPanel, JsonUnitType _jut){
			return AddColumn_LeadershipCost(expandPanel, _jut, false);
		}

		/// <summary>
		/// forceEnable suppresses the unable mark; otherwise the mark is shown when
		/// Util.IsEnableAddLeadership rejects the unit type.
		/// </summary>
		public static GameObject AddColumn_LeadershipCost(UIExpandPanel expandPanel, JsonUnitType _jut, bool forceEnable){
			string iconName = Util.GetUnitIcon();
			string labelNumber = _jut.leadership.ToString();
			bool unableMark = !forceEnable && !Util.IsEnableAddLeadership(_jut);
			return AddColumn_NeedCost(expandPanel, CostValue.Leadership, iconName, labelNumber, unableMark);
		}

		/// <summary>
		/// The icon comes from GetCostIcon. Passing forceEnable true means no unable mark, which is
		/// how the reward rows below display positive gains.
		/// </summary>
		public static void AddColumn_SimpleCost(UIExpandPanel expandPanel, CostValue _costValue, string costText, bool forceEnable) {
			bool unableMark = !forceEnable;
			AddColumn_NeedCost(expandPanel, _costValue, GetCostIcon(_costValue), costText, unableMark);
		}

		/// <summary>
		/// The mark is set when the current energy is strictly below the need, so an exact match
		/// shows as affordable; the supply variant below uses the same rule.
		/// </summary>
		public static void AddColumn_NeedCostEnergy(UIExpandPanel expandPanel, int energy){
			bool unableMark = Mode.abs_me.force.energy.current < energy;
			AddColumn_NeedCost(expandPanel, CostValue.Energy, "icon_energy", energy, unableMark);
		}

		public static void AddColumn_NeedCostSupply(UIExpandPanel expandPanel, int supply){
			bool unableMark = Mode.abs_me.force.supply < supply;
			AddColumn_NeedCost(expandPanel, CostValue.Supply, "img_icon_supply", supply, unableMark);
		}

		/// <summary>
		/// Checks landmark counts 1 to 8 and adds a row only when the bonus is positive and differs
		/// from the last bonus shown, so runs of the same value collapse. Bonuses of 0, 5, 5, 10
		/// for n=1..4 give rows for n=2 (5) and n=4 (10).
		/// </summary>
		public static void AddColumn_LandmarkBonus(UIExpandPanel expandPanel){
			float lastBonus = 0f;
			for(int n=1; n<=8; ++n){
				float bonus = Util_ServerValue.GetLandmarkCombatBonus(n);
				if(bonus > 0f && bonus != lastBonus){
					string bonusLabel = string.Format(LangConf.GetText("landmark_bonus_format"), n, bonus);
					AddColumn_DetailLabel(expandPanel, bonusLabel);
					lastBonus = bonus;
				}
			}
		}

		/// <summary>
		/// A null reward adds nothing. The header is added only if at least one max value is
		/// positive, and rows follow in the order leadership, energy, supply, fuel.
		/// </summary>
		public static void AddColumn_ConstructReward(UIExpandPanel expandPanel, JsonRewardType _reward){
			if(_reward == null){
				return ;
			}

			int energy = _reward.energy_max;
			int supply = _reward.supply_max;
			int fuel = _reward.fuel_max;
			int leadership = _reward.leadership_max;

			if(energy > 0 || supply > 0 || fuel > 0 || leadership > 0){
				AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_construct_reward"));
				string formatText = LangConf.GetText("text_tooltip_column_max_increase");
				if(leadership > 0){
					AddColumn_SimpleCost(expandPanel, CostValue.LeadershipMax, string.Format(formatText, leadership), true);
				}
				if(energy > 0){
					AddColumn_SimpleCost(expandPanel, CostValue.EnergyMax, string.Format(formatText, energy), true);
				}
				if(supply > 0){
					AddColumn_SimpleCost(expandPanel, CostValue.SupplyMax, string.Format(formatText, supply), true);
				}
				if(fuel > 0){
					AddColumn_SimpleCost(expandPanel, CostValue.FuelMax, string.Format(formatText, fuel), true);
				}
			}
		}
		

		/// <summary>
		/// Adds one row per requirement in a fixed order: items, level, fame level, cash, coin,
		/// supply, fuel, build time. If none applied, a single "no cost" text row is added instead.
		/// </summary>
		public static void AddColumn_BuildCost(UIExpandPanel expandPanel, JsonBuildCost _cost){
			JsonForce force = Mode.abs_me.force;
			bool hasCost = false;
			if(_cost.items != null){
				foreach( JsonGenericItem item in _cost.items ){
					JsonGameItemType itemType;
					// Item ids missing from the game item meta are skipped entirely and do not
					// count toward hasCost.
					if(Mode.meta.gameItemTypes.TryGetValue(item.id, out itemType)){
						// The mark starts set, so an item the player has never owned is shown as
						// unaffordable; it clears only when the owned count reaches the required
						// count.
						bool unableMark = true;
						JsonGameItem meItem;
						if(Mode.abs_me.items.TryGetValue(item.id, out meItem)){
							unableMark = meItem.count < item.count;
						}
						// Buyable items get the button row. CostValue.Item is not in the list
						// AddColumn_NeedCost sends to the variant without a button.
						if(CanBuy(itemType)){
							AddColumn_NeedCost(expandPanel, CostValue.Item, itemType.sprite, itemType.name, unableMark);
						}else{
							
							GameObject column = AddColumn_NeedCostNoButton(expandPanel, CostValue.Item, itemType.sprite, itemType.name, unableMark);
							if(column != null){
								// Non-buyable items get popup help only for the victory medal
								// (keyed by its id) or for blueprints (keyed by their own item
								// id); other such items get no help.
								if(item.id == "victory-medal"){		// UnitQualificationMedal
									AddPopupHelpToNeedCostColumn(column, "victory-medal");
								}else if(itemType.category == "blueprint"){
									AddPopupHelpToNeedCostColumn(column, item.id);
								}
							}
						}
						hasCost = true;
					}
				}
			}
			// Levels of 1 or below count as no requirement, so no row is added for them; fame
			// level follows the same rule.
			if(_cost.level > 1){
				string levelLabel = string.Format(LangConf.GetText("text_tooltip_column_cost_level"), _cost.level);
				AddColumn_NeedCost(expandPanel, CostValue.Level, "img_main_icon_exp", levelLabel, force.level < _cost.level);
				hasCost = true;
			}
			if(_cost.fame_level > 1){
				string fameLabel = string.Format(LangConf.GetText("text_tooltip_column_cost_level"), _cost.fame_level);
				AddColumn_NeedCost(expandPanel, CostValue.FameLevel, "icon_fame", fameLabel, force.fame_level < _cost.fame_level);
				hasCost = true;
			}
			if(_cost.cash > 0){
				AddColumn_NeedCost(expandPanel, CostValue.Cash, "img_icon_money", _cost.cash, force.cash < _cost.cash);
				hasCost = true;
			}
			if(_cost.coin > 0){
				AddColumn_NeedCost(expandPanel, CostValue.Coin, "img_icon_gold", _cost.coin, force.coin < _cost.coin);
				hasCost = true;
			}
			if(_cost.supply > 0){
				AddColumn_NeedCost(expandPanel, CostValue.Supply, "img_icon_supply", _cost.supply, force.supply < _cost.supply);
				hasCost = true;
			}
			if(_cost.fuel > 0){
				AddColumn_NeedCost(expandPanel, CostValue.Fuel, "img_icon_fuel", _cost.fuel, force.fuel < _cost.fuel);
				hasCost = true;
			}
			if(_cost.time > 0){
				AddColumn_BuildTime(expandPanel, _cost.time);
				hasCost = true;
			}
			if(!hasCost){
				AddColumn_Text(expandPanel, LangConf.GetText("text_no_cost"));
			}
		}

		/// <summary>
		/// A destroy cost of zero or less adds nothing.
		/// </summary>
		public static void AddColumn_DestroyCash(UIExpandPanel expandPanel, int destroy_cash){
			JsonForce force = Mode.abs_me.force;
			if(destroy_cash > 0){
				AddColumn_NeedCost(expandPanel, CostValue.Cash, "img_icon_money", destroy_cash, force.cash < destroy_cash);
			}
		}

		/// <summary>
		/// Looks up the upgraded building type through jbt.id_up and uses only the count of its
		/// first build option in the label; if the lookup fails or there are no options, nothing is
		/// added. The mark follows whether BuildingControl allows the mix upgrade for this
		/// building.
		/// </summary>
		public static void AddColumn_BuildUpCost(UIExpandPanel expandPanel, JsonBuilding jb, JsonBuildingType jbt){
			JsonBuildingType jbtUp;
			if(Mode.meta.buildingTypes.TryGetValue(jbt.id_up, out jbtUp)){
				if(jbtUp.build_options != null && jbtUp.build_options.Length > 0){
					JsonGenericItem item = jbtUp.build_options[0];
					string upItemName = string.Format(LangConf.GetText("BuildingUpCostNameFormat"), Util.GetBuildingName(jb), item.count);
					bool unableMark = BuildingControl.IsEnableMixUpgrade(jb) ? false : true;
					AddColumn_NeedCostNoButton(expandPanel, CostValue.Item, "category_building", upItemName, unableMark);
				}
			}
		}

		/// <summary>
		/// Works only while a dialog tagged "combatCapacity" exists with a
		/// _B_Capacity_unit_PC_Anchor on it; otherwise no row is added at all, not even leadership.
		/// </summary>
		public static void AddColumn_CombatCost(UIExpandPanel expandPanel, JsonUnitType _jut){
			JsonBuildCost _cost = _jut.combat_cost;
			JsonForce force = Mode.abs_me.force;
			ObjectTag tag = ObjectTag.Find (ObjectType.Dialog, "combatCapacity");
			if (tag != null) {
				_B_Capacity_unit_PC_Anchor script = tag.gameObject.GetComponent<_B_Capacity_unit_PC_Anchor> ();
				if (script != null) {
					string iconName = Util.GetUnitIcon ();
					string labelNumber = _jut.leadership.ToString ();
					// Counts what is already committed in that dialog: the unit is marked when its
					// leadership plus the dialog total is above the dialog maximum, so reaching
					// the maximum exactly is allowed.
					bool unableMark = (_jut.leadership + script.totalLeadership) > script.maxLeadership;
					AddColumn_NeedCost (expandPanel, CostValue.Leadership, iconName, labelNumber, unableMark);
					if (_cost.supply > 0) {
						// Supply is checked against what remains after the dialog's committed
						// total: 100 supply with 70 committed leaves 30, so a cost of 40 is
						// marked. Fuel below works the same way.
						AddColumn_NeedCost (expandPanel, CostValue.Supply, "img_icon_supply", _cost.supply, (force.supply - script.totalSupply) < _cost.supply);
					}
					if (_cost.fuel > 0) {
						AddColumn_NeedCost (expandPanel, CostValue.Fuel, "img_icon_fuel", _cost.fuel, (force.fuel - script.totalFuel) < _cost.fuel);
					}
				}
			}
		}

		/// <summary>
		/// Rows show each positive max increase through GetMaxValueString, in the order supply,
		/// fuel, leadership, energy. This differs from the order used by AddColumn_ConstructReward.
		/// </summary>
		public static void AddColumn_UpgradeReward(UIExpandPanel expandPanel, JsonRewardType jrt){
			int supply = jrt.supply_max;
			int fuel = jrt.fuel_max;
			int leadership = jrt.leadership_max;
			int energy = jrt.energy_max;

			if(supply > 0){
				string upValue = GetMaxValueString(supply);
				AddColumn_SimpleCost(expandPanel, CostValue.SupplyMax, upValue, true);
			}
			if(fuel > 0){
				string upValue = GetMaxValueString(fuel);
				AddColumn_SimpleCost(expandPanel, CostValue.FuelMax, upValue, true);
			}
			if(leadership > 0){
				string upValue = GetMaxValueString(leadership);
				AddColumn_SimpleCost(expandPanel, CostValue.LeadershipMax, upValue, true);
			}

			if(energy > 0 ){
				string upValue = GetMaxValueString(energy);
				AddColumn_SimpleCost(expandPanel, CostValue.EnergyMax, upValue, true);
			}
		}

		/// <summary>
		/// Maps a regen category to its cost kind; an unknown category returns CostValue.NONE,
		/// which AddColumn_UpgradeRegen treats as "add no row".
		/// </summary>
		public static CostValue GetRegenCost(string regen_category){
			CostValue costValue = CostValue.NONE;
			if(regen_category == "coin"){
				costValue = CostValue.Coin;
			}else if(regen_category == "supply"){	// Resource.CATEGORY_SUPPLY だと unit.xml の補給と被る
			costValue = CostValue.Supply;
			}else if(regen_category == "fuel"){
				costValue = CostValue.Fuel;
			}else if(regen_category == "heal"){
				costValue = CostValue.Heal;
			}else if(regen_category == "repair"){
				costValue = CostValue.Repair;
			}else if(regen_category == "defense"){
				costValue = CostValue.Defense;
			}
			return costValue;
		}

		/// <summary>
		/// The row's label comes from the next level's regen. Defense amounts get a "%" suffix, and
		/// the cooltime is formatted by Util.GetTimeString.
		/// </summary>
		public static void AddColumn_UpgradeRegen(UIExpandPanel expandPanel, JsonRegenType curRegen, JsonRegenType nextRegen){
			string regen_category = nextRegen.category;
			string unitDefense = regen_category == "defense" ? "%" : string.Empty;
			string value = string.Format(LangConf.GetText("text_regen_value"), nextRegen.amount + unitDefense, Util.GetTimeString(nextRegen.cooltime) );

			// The increase is appended only when both levels share the same cooltime: amounts of
			// 10 and 15 give "  (+5)". When the cooltimes differ, only the new amount and time are
			// shown.
			if(curRegen.cooltime == nextRegen.cooltime){
				value += string.Format("  (+{0})", nextRegen.amount - curRegen.amount);
			}

			CostValue costValue = GetRegenCost(regen_category);
			if(costValue != CostValue.NONE){
				AddColumn_NeedCostNoButton(expandPanel, costValue, GetCostIcon(costValue), value ,false);
			}
		}

		public static GameObject AddColumn_AttackStyle(UIExpandPanel panel, JsonUnitType jut){
			return AddColumn_AttackStyle(panel, jut, null);
		}

		/// <summary>
		/// The target-weight text comes from the unit instance when one is given, otherwise from
		/// the unit type. The icon and damage pattern always come from the type, with heal units
		/// getting the cure icon.
		/// </summary>
		public static GameObject AddColumn_AttackStyle(UIExpandPanel panel, JsonUnitType jut, JsonUnit ju){
			string anyTwd = ju == null ? jut.GetAnyTargetWeight() : ju.GetAnyTargetWeight();
			string attackStyle = Util.GetUnitTargetWeightString(anyTwd);
			
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnAttackStylePrefab, 22);
			_column_tooltip_attack_style script = column.GetComponent<_column_tooltip_attack_style>();
			if(script != null){
				string iconName = jut.buff_category == "heal" ? "icon_unit_cure" : "icon_unit_in_combat"; 
				script.SetAttackTargetWeightColumn(iconName, anyTwd, attackStyle, jut.damage_pattern);
			}
			return column;
		}

		/// <summary>
		/// Tactics use a fixed area label and pick the cure, repair or default combat icon from the
		/// tactic category.
		/// </summary>
		public static GameObject AddColumn_AttackStyle(UIExpandPanel panel, JsonTacticType jtt){
			string attackStyle = LangConf.GetText("text_tactic_damage_area");
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnAttackStylePrefab, 26);
			_column_tooltip_attack_style script = column.GetComponent<_column_tooltip_attack_style>();
			if(script != null){
				string iconName = string.Empty;
				if(jtt.category == "heal"){
					iconName = "icon_unit_cure";
				}else if(jtt.category == "repair"){
					iconName = "icon_repair";
				}else{
					iconName = "icon_unit_in_combat";
				}
				script.SetAttackAreaColumn(iconName, attackStyle, jtt.damage_pattern);
			}
			return column;
		}

		/// <summary>
		/// Passes both the type and the instance to the column script unchanged, so any handling of
		/// a null instance happens in SetAttackAbility.
		/// </summary>
		public static GameObject AddColumn_AttackAbility(UIExpandPanel panel, JsonUnitType jut, JsonUnit ju){
			GameObject column = panel.AddColumn(WarcloudApp.BC.TT.ColumnAttackAbilityPrefab, 28);
			_column_tooltip_attack_ability script = column.GetComponent<_column_tooltip_attack_ability>();
			if(script != null){
				script.SetAttackAbility(jut, ju);
			}
			return column;
		}
	}
}
