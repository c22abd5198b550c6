/*
 * Drives the shop, NPC and inventory columns of a popup dialog. ProductList keeps a category's
 * products sorted by required level then coin price and filters them by kind. Its static helpers
 * fill one column per product, deciding lock, sale label and cash or coin button from the player's
 * level, cash, coin and item counts. NPCList fills a column for one NPC type. InventoryList keeps
 * the player's items with a positive count, filters them by kind and fills item or unit columns.
 * Each column fill calls Sync first and stores the shown data in ownerData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	//-------------------------------------------------------------------------------
	public class ProductList
	{
		private ProductCategory category_;
		/// <summary>
		/// fullProduct_ holds every resolved product of the current category in sorted order, while
		/// filteredProduct_ is what List and CalculateCatalogCount expose, rebuilt by DoFilter.
		/// </summary>
		private List<ProductType> fullProduct_;
		private List<ProductType> filteredProduct_;

		public ProductList()
		{
			fullProduct_		= new List<ProductType>();
			filteredProduct_	= new List<ProductType>();
		}

		//--------------------------------
		public List<ProductType> List
		{
			get{
				return filteredProduct_;
			}
		}

		//--------------------------------
		public void ResetList(ProductCategory _pc)
		{
			category_ = _pc;

			if (DebugHelper.enableLog) Debug.Log("ProductList(ProductCategory = " + category_ + " )");

			fullProduct_.Clear();
			filteredProduct_.Clear();

			if (category_ != null)
			{
				// Ids the product table cannot resolve are skipped, so both lists can be shorter
				// than the category's Products. A null category leaves both empty.
				foreach( var id in category_.Products)
				{
					var pt = ProductTypes.Instance.GetById(id );
					if( pt == null)
					{
						if (DebugHelper.enableLog) Debug.LogError("Product not found: " + id);
						continue;
					}

					fullProduct_.Add(pt);
					filteredProduct_.Add(pt);
				}
			}

			// Sorting
			fullProduct_.Sort(   delegate(ProductType pt1, ProductType pt2) { 
				// Orders by required level, and by coin price only when levels tie: level 2 at 900
				// coins comes before level 3 at 200, and two level-3 items at 500 and 200 coins
				// end up 200 then 500. The sort runs after both lists are filled, so List keeps
				// category order until DoFilter rebuilds it from the sorted list.
				var coin1 = Util.NInt( pt1.coin_ );
				var coin2 = Util.NInt( pt2.coin_ );
				var level1 = Util.NInt( pt1.reqlevel_ );
				var level2 = Util.NInt( pt2.reqlevel_ );

				if (level1 == level2)
					return coin1.CompareTo(coin2);
				else
					return level1.CompareTo(level2);
			} );
		}

		//--------------------------------
		public List<ProductType> DoFilter(string _filter)
		{
			filteredProduct_.Clear();

			// An empty filter leaves the list empty rather than showing everything. Otherwise only
			// products whose kind_ equals the filter exactly are kept, in sorted order, in the
			// same list instance List exposes.
			if (string.Empty != _filter)
			{
				foreach (var p in fullProduct_)
				{
					if (DebugHelper.enableLog) Debug.Log("**** " +  p.name_ + " - " + p.kind_ + " / " + p.Items.Count);

					if (_filter == p.kind_)
						filteredProduct_.Add(p);
				}
			}

			return filteredProduct_;
		}

		public int CalculateCatalogCount()
		{
			return filteredProduct_.Count;
		}

		/// <summary>
		/// Decides whether the product can be bought now, starting from true. A unit product whose
		/// IsEnableAddLeadership check returns false is refused. A required level above the force
		/// level also refuses it and, when a column is given, shows the need-level lock. Cash is
		/// compared with finalCash only when the level check passes.
		/// </summary>
		public static bool CheckCashReq(ProductType _pt, _dialog_column _col)
		{
			bool isReq = true;

			JsonUnitType unitType;
			if (_pt.kind_ == "UnitType" && Mode.meta.unitTypes.TryGetValue(_pt.id_, out unitType))
			{
				if (Util.IsEnableAddLeadership(unitType) == false)
					isReq = false;
			}

			if (_pt.reqlevel_ != null && Mode.me.force.level < (int)_pt.reqlevel_)
			{
				if ( _col != null )
				{
					_col.Lock.SetActiveEx( true, _col.Lock.NeedLevel );
					_col.Lock.NeedLevel.SetActive(true);
					_col.Lock.NeedLevel.label_.SetReqLevelText((int)_pt.reqlevel_);
				}
				isReq = false;
			}
			else if (_pt.cash_ != null)
			{
				if (Mode.abs_me.force.cash < _pt.finalCash)
					isReq = false;
			}

			return isReq;
		}

		//-------------------------------------------------------------------------------

		public static string GetBonusProductName(JsonProductType ptype)
		{
			// For the "bonus(100%)" option, doubles the number inside the name's first brackets,
			// so "Gold (500)" becomes "Gold (1000)". Other options, or a name without "(", keep
			// the name unchanged, and int.Parse throws if the bracketed text is not an integer.
			string name = ptype.name;

			if( ptype.option == "bonus(100%)" )
			{
				var index = ptype.name.IndexOf("(");
				if ( index >= 0) 
				{
					var index2 = ptype.name.IndexOf(")");
					var svalue = ptype.name.Substring(index + 1, index2 - index - 1);
					var value = int.Parse( svalue);

					name = ptype.name.Substring(0, index) + "(" + (value * 2) + ")";
				}
			}

			return name;
		}

		/// <summary>
		/// Returns the cash price as text unless the option starts with "sale" and the sale date is
		/// active. In that case it returns the raw text inside the option's first brackets, so
		/// "sale(300)" yields "300" unparsed.
		/// </summary>
		public static string GetBonusProductCash(JsonProductType ptype)
		{
			string ret = ptype.cash.ToString();
			if ( ptype.option.StartsWith("sale") && ptype.onSaleDate )
			{
				var index = ptype.option.IndexOf("(");
				if ( index >= 0) 
				{
					var index2 = ptype.option.IndexOf(")");
					var svalue = ptype.option.Substring(index + 1, index2 - index - 1);
					ret = svalue;
				}
			}

			return ret;
		}

		/// <summary>
		/// For coin and cash types, multiplies the number in the name's brackets by the item count,
		/// so "Coin (100)" with count 3 becomes "Coin (300)". Other types go to TooltipUtil, and an
		/// unknown id gives an empty string.
		/// </summary>
		public static string GetResourceItemName(JsonGenericItem item)
		{
			JsonGameItemType jgit;
			if (Mode.meta.gameItemTypes.TryGetValue(item.id, out jgit))
			{
				if (jgit.category == "coin" || jgit.category == "cash")
				{
					var name = jgit.name;

					int index = name.IndexOf("(");
					if (index >= 0)
					{
						int index2 = name.IndexOf(")");
						var svalue = name.Substring(index + 1, index2 - index - 1);
						int value = int.Parse(svalue);

						name = name.Substring(0, index) + "(" + (value * item.count) + ")";
					}

					return name;
				}

				return TooltipUtil.GetGenericItemName(jgit.name, item.count);
			}

			return string.Empty;
		}

		/// <summary>
		/// Fills a shop column from a product: image and name by kind, an owned-count line for
		/// obstacle-like items, then the sale label and price button. With isRefresh the button is
		/// not reset first.
		/// </summary>
		public static void ResetShopProduct(_dialog_column _col, ProductType _pt, bool isRefresh = false)
		{
			_col.Sync();

			_col.ownerData = _pt;

			if (!isRefresh) {
				ProductHelper.ResetButton(_col);
			}
			UIHelper.SetActive(_col.Product.Button, true);
			UIHelper.SetActive(_col.NeighborImage.spriteObject, false);

			string name = _pt.jvalue_.name;

			if (_pt.isPackage)
			{
				name = "[" + Util.ColorGameOrangeStr + "]" + name;
			}
			bool isMaxPerBattle = false;
			bool isReachable = true;
			if ("GameItemType" == _pt.kind_)
			{
				_col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBasecamp;
				_col.ProductImage.SetBuildingSprite(_pt.image_);
				// Only the first granted item decides the obstacle info and the count shown.
				if (_pt.Items != null && _pt.Items.Count > 0)
				{
					var itemId = _pt.Items[0].id;
					JsonGameItemType gameItemType;
					if (Mode.meta.gameItemTypes.TryGetValue(itemId, out gameItemType))
					{
						var isMineDetector = "mine-detector" == gameItemType.category;
						var isDynamite = "dynamite" == gameItemType.category;

						bool isObstacle = !isMineDetector && !isDynamite;

						if ( gameItemType.category == "obstacle" || !isObstacle )
						{
							JsonCombatObstacleType obstacleType ;
							// Mine detectors and dynamite get in even without an obstacle entry,
							// so obstacleType can be null further down.
							if (Mode.meta.combatObstacleTypes.TryGetValue(gameItemType.id, out obstacleType) || !isObstacle)
							{								
								// A mine appends its attack damage to the name and any other
								// obstacle appends its HP. Detectors and dynamite without an
								// obstacle entry append nothing.
								var isMine = ( obstacleType != null && obstacleType.category == "mine" );
								if ( obstacleType != null)
								{
									if (!isMine && isObstacle)
									{

										// 장애물 HP
										name += "\n[" + Util.ColorGameOrangeStr + "]" + LangConf.GetText("text_hp") + " " + obstacleType.hp;
									}
									else if( isMine )
									{
										// 지뢰
										name += "\n[" + Util.ColorGameOrangeStr + "]" + LangConf.GetText("text_ability_attack") + " " + obstacleType.damage;

									}
								}

								// An obstacle item with no combat obstacle entry never reaches
								// here, so its Have line stays hidden.
								isMaxPerBattle = true;
								int count = 0;

								JsonGameItem jitem;
								if (Mode.abs_me.items.TryGetValue(itemId, out jitem))
								{
									count = jitem.count;
								}

								// Obstacles show their count against a cap: the own-obstacle cap
								// for ordinary obstacles and the enemy cap for mines. Once the
								// owned count reaches the cap, isReachable turns false and
								// disables buying, while detectors and dynamite show the plain
								// count.
								if(isObstacle)
								{
									int maxCount = !isMine ? Util_ServerValue.PVP.GetMaxMyObstacleCount(obstacleType) : Util_ServerValue.PVP.GetMaxEnemyObstacleCount( obstacleType);
									isReachable = count < maxCount;
									_col.Have.Count.label_.text = TooltipUtil.GetMinMaxValueString( count, maxCount);
								}
								else
								{
									_col.Have.Count.label_.text = count.ToString();
								}
							}
						}
					}
				}
			}
			else if ("UnitType" == _pt.kind_)
			{
				_col.ProductImage.SetUnitSprite(_pt.Items[0].id);
				// When the name has brackets after its first character, the bracket text moves to
				// a new coloured line, so "Tank (Elite)" becomes "Tank " and then a coloured
				// "Elite". Replace swaps every bracket, not just the first pair.
				if (name.IndexOf("(") > 0 && name.IndexOf(")") > 0)
				{
					name = name.Replace("(", "\n[" + Util.ColorGameOrangeStr + "]");
					name = name.Replace(")", string.Empty);
				}
			}
			else
			{
				_col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBuilding;
				_col.ProductImage.SetSprite(_pt.image_);
			}

			_col.Product.Label.label_.text = name;

			_col.Have.SetActive(isMaxPerBattle);
			if (Version.isOneWorld())
			{
				UILabel label = _col.Product.Label.label_;
				if ("GameItemType" == _pt.kind_ && label.lineWidth > 0)
				{
					// Measures the text with the width limit lifted. If it would overflow, a line
					// break goes before the last " x " or, failing that, the last "(", unless that
					// is the first character, and the original lineWidth is restored either way.
					int width = label.lineWidth;
					label.lineWidth = 0;//넓이 제한을 잠시 없앰
					Vector2 realSize = UIHelper.GetTextDimension(label);
					if (realSize.x > width)
					{
						string text = name;
						int idx = text.LastIndexOf(" x ");
						if (idx < 0)//숫자표기법이 다를경우 대응
						{
							idx = text.LastIndexOf("(");
						}
						if (idx > 0)
						{
							text = text.Insert(idx, "\n");
						}
						label.text = text;
					}

					label.lineWidth = width;
				}
			}

			// Because && short-circuits, CheckCashReq, and the level lock it may draw, runs only
			// for products that are reachable and purchasable.
			bool isReq = isReachable && _pt.jvalue_.canPurchase && CheckCashReq(_pt, _col);
			// -1 marks a product with no cash price, which sends it to the coin branch below.
			int cashPrice = _pt.cash_ != null && _pt.cash_ != null ? (int)_pt.cash_ : -1 ;

			// 할인 표시
			JsonProductType jptype;
			if (Mode.meta.productTypes.TryGetValue(_pt.id_, out jptype) && jptype.onSaleDate)
			{
				// The sale price comes from the option text, or 0 when that is empty, and is
				// compared with the regular cash price to build the discount text.
				var saleCash = GetBonusProductCash(jptype);
				var saleValue = !string.IsNullOrEmpty(saleCash) ? int.Parse(saleCash) : 0;
				var discount = TooltipUtil.GetDiscountString(cashPrice, saleValue);

				CheckSaleColumn(_col, saleCash, jptype.option, jptype.salesStartDate, jptype.salesEndDate, discount);

			}
			// A product with neither a positive cash price nor a coin price gets no SetButton call
			// here.
			if (cashPrice > 0)
			{
				_col.SetCashButton(isReq, cashPrice);
			}
			else if (_pt.coin_ != null && _pt.coin_ != null)
			{
				var cost = new JsonBuildCost(){ coin = (int)_pt.coin_ };
				// The coin button needs only an unreached cap and enough coin; the level and cash
				// checks behind isReq are not applied to it.
				var isEnough = isReachable && cost.coin <= Mode.abs_me.force.coin;
				_col.SetButton(isEnough, string.Empty);
				ProductHelper.SetButtonCost( _col, cost);
			}
		}

		/// <summary>
		/// Adds an event label prefab under the product label's parent, only for "bonus(100%)",
		/// "once" or options starting with "sale(". "once" uses the once label and "bonus(100%)"
		/// the plain event label. A sale uses the sale label, plus a once label at the column root
		/// when the option also contains "once". Each call adds new children.
		/// </summary>
		public static void CheckSaleColumn(_dialog_column _col, string saleCash, string saleOption, string saleStartDate, string salesEndDate, string discount)
		{
			if (saleOption == "bonus(100%)" || saleOption == "once" || saleOption.StartsWith("sale("))
			{
				string prefabPath = null;
				bool isSale = false;

				if (saleOption == "once")
				{
					prefabPath = "Prefabs_UI/event_once_label";
				}
				else if (saleOption.StartsWith("sale"))
				{
					isSale = true;
					prefabPath = "Prefabs_UI/event_sale_label";

					if (saleOption.IndexOf("once") >= 0)
					{
						var onceLabelPrefab = (GameObject)Resources.Load("Prefabs_UI/event_once_shop_label");
						var onceLabel = NGUITools.AddChild(_col.gameObject, onceLabelPrefab);
						onceLabel.transform.localPosition = onceLabelPrefab.transform.localPosition;
					}
				}
				else
				{
					prefabPath = "Prefabs_UI/event_label";
				}

				var labelPrefab = (GameObject)Resources.Load(prefabPath);
				var labelObject = NGUITools.AddChild(_col.Product.Label.label_.transform.parent.gameObject, labelPrefab);
				if (labelObject != null)
				{
					var eventLabel = labelObject.GetComponent<event_label>();
					if (eventLabel != null)
					{
						if (eventLabel.Label_Date != null)
						{
							var datePos = eventLabel.Label_Date.transform.localPosition;
							datePos.x += 6f;
							eventLabel.Label_Date.transform.localPosition = datePos;
						}

						string remainTime = cash_item_button.GetRemainDateTime(salesEndDate);
						string saleText = saleCash;

						// For sales, the cash and normal price labels move 7 units below the
						// column's stored original cash label position, and the date label sits 6
						// units right of its prefab place.
						if (isSale)
						{
							var cashPos = _col.orgCashLabelPos;
							cashPos.y -= 7f;
							_col.Cash.Label.label_.transform.localPosition = cashPos;
							_col.Normal.Label.label_.transform.localPosition = cashPos;
						}

						eventLabel.Label_Text.text = saleText;
						// The date line puts the remaining time until salesEndDate into the
						// localized limit text. The discount ratio is written only when both the
						// text and its label exist.
						eventLabel.Label_Date.text = string.Format(LangConf.GetText("text_product_sales_limit_date"), remainTime);

						if (!string.IsNullOrEmpty(discount) && eventLabel.Label_DiscountRatio != null)
						{
							eventLabel.Label_DiscountRatio.text = discount;
						}
					}
				}
			}
		}
	}

	//-------------------------------------------------------------------------------
	public class NPCList
	{
		/// <summary>
		/// Fills a column for one NPC type. It shows the sprite on a full reset, the name with the
		/// owned NPC's level, and an in-use tag when this NPC is the one selected for the player's
		/// side. It ends with a have, cash or coin button.
		/// </summary>
		public static void ResetNPCInfo(_dialog_column _col, JsonAideType _jn, bool isRefresh)
		{
			_col.Sync();

			_col.ownerData = _jn;

			if(!isRefresh) {
				ProductHelper.ResetButton(_col);
			}
			UIHelper.SetActive(_col.Product.Button, true);
			UIHelper.SetActive(_col.NeighborImage.spriteObject, false);
			bool isActived = Mode.HasNPC(_jn);

			// Sprite setup runs only on a full reset because the 12-unit lift is added to the
			// current position, so repeating it on refresh would move the sprite up again each
			// time.
			if ( !isRefresh )
			{
				var scale = new Vector3(200, 130, 1);
				_col.ProductImage.tsprite.Collection = WarcloudApp.Main.Script.collectionNPC;
				_col.ProductImage.orgNSpriteScale = scale;
				_col.ProductImage.SetTSprite(_jn.sprite);

				var pos = _col.ProductImage.tsprite.transform.localPosition;
				pos.y += 12;
				_col.ProductImage.tsprite.transform.localPosition = pos;
			}

			var name = _jn.name;
			JsonAide jsonAide;
			// Default NPCs and NPCs missing from the player's aides keep the plain name.
			if ( isActived && !_jn.isDefault && Mode.abs_me.aides.TryGetValue( _jn.id, out jsonAide ) ) {
				name = string.Format( LangConf.GetText("NPCNameLevelFormat"), name, jsonAide.level );
			}



			_col.Product.Label.label_.text = name;

			var isUsing = (Mode.GetNPCType(Util.IsUS()) == _jn.id);
			_col.Have.SetActive( isUsing );

			// N 펑션 이용중 표시
			if(isUsing) {
				UIHelper.SetActive(_col.Have.CountTitle, false);
				_col.Have.Count.label_.text = LangConf.GetText( "NpcActivatedTag" );

				// The count label takes the hidden count title's place, 12 units lower.
				var pos = _col.Have.CountTitle.transform.localPosition;
				pos.y -= 12;
				_col.Have.Count.labelObject.transform.localPosition = pos;
			}

			var npcCashPrice = _jn.cash;
			var npcCoinPrice = _jn.coin;

			// An owned NPC gets the enabled have button whatever its price. Otherwise cash takes
			// priority over coin, each enabled only when the balance covers the price, and with no
			// positive price SetButton is not called.
			if(isActived) {
				_col.SetButton( true, LangConf.GetText( "text_subbutton_have" ));
			} else if(npcCashPrice > 0) {
				bool isRequired = npcCashPrice > 0 && !(Mode.abs_me.force.cash < npcCashPrice);
				_col.SetCashButton( isRequired, npcCashPrice );
			} else if( npcCoinPrice > 0) {
				bool isRequired = npcCoinPrice > 0 && !(Mode.abs_me.force.coin < npcCoinPrice);
				_col.SetButton( isRequired, string.Empty );
				ProductHelper.SetButtonCost (_col, CostValue.Coin, npcCoinPrice);
			}

		}

	}
	//-------------------------------------------------------------------------------
	public class InventoryList
	{
		/// <summary>
		/// fullProduct_ holds every item with a positive count and filteredProduct_ is its
		/// kind-filtered view. filter_ remembers the last filter so ResetList can reapply it.
		/// </summary>
		private List<JsonGameItem> fullProduct_;
		private List<JsonGameItem> filteredProduct_;
		private string filter_;

		public InventoryList ()
		{
			filter_ = string.Empty;
			fullProduct_ = new List<JsonGameItem>();
			filteredProduct_ = new List<JsonGameItem>();
		}
		
		//--------------------------------
		public List<JsonGameItem> List
		{
			get{
				return filteredProduct_;
			}
		}

		//--------------------------------
		public void ResetList(Dictionary<string, JsonGameItem> _dict)
		{
			fullProduct_.Clear();

			// me.items 에서 개수가 1개 이상일 경우만 추가
			var item_dict = _dict;

			foreach (JsonGameItem gameItem in item_dict.Values)
			{
				if (0 < gameItem.count)
				{
					fullProduct_.Add(gameItem);
				}
			}

			// Reapplies the last filter, which starts empty, so the visible list stays empty until
			// DoFilter is called with a kind.
			DoFilter();
		}

		//--------------------------------
		public List<JsonGameItem> DoFilter()
		{
			return DoFilter(filter_);
		}

		/// <summary>
		/// Stores the filter for later ResetList calls. An empty filter yields an empty list;
		/// otherwise items whose kind equals it exactly are kept.
		/// </summary>
		public List<JsonGameItem> DoFilter(string _filter)
		{
			filter_ = _filter;

			filteredProduct_.Clear();

			if (string.Empty != _filter)
			{
				foreach (var p in fullProduct_)
				{
					if (_filter == p.kind)
						filteredProduct_.Add(p);
				}
			}

			return filteredProduct_;
		}

		//--------------------------------
		public int CalculateCatalogCount()
		{
			return filteredProduct_.Count;
		}

		//--------------------------------
		public static void ResetInventoryItem(
			_dialog_column		_col,
			JsonGameItem		_jitem,
			JsonGameItemType	_gt)
		{
			//--
			_col.Sync();

			// Unlike the other fills, this always resets the button; the item goes to ownerData
			// and its type to ownerData2.
			_col.ownerData = _jitem;
			_col.ownerData2 = _gt;


			ProductHelper.ResetButton(_col);
			UIHelper.SetActive(_col.Product.Button, true);
			UIHelper.SetActive(_col.NeighborImage.spriteObject, false);


			// Have.SetCount gets -1 for every category except obstacle, whose cap comes from the
			// PVP server values.
			int maxCount = -1;

			//--
			if( "obstacle" == _gt.category )
			{
				_col.ProductImage.SetBuildingSprite(_gt.sprite);

				maxCount = Util_ServerValue.PVP.GetMaxObstacleCount(_gt.id);
			}
			else if ("badge" == _gt.category)
			{
				_col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasRank;
				_col.ProductImage.SetSprite(_gt.sprite);

				// 아이콘 기본값을 제거
				_col.NormalBG.color = new Color(0.36078432f, 0.5372549f, 0.40392157f);
			}
			else if ("unit-coupon" == _gt.category )
			{
				// Each target line is expected to read as two words with a unit type id second.
				// The first unit of the player's nationality is shown. If none matches, jut stays
				// null and no unit sprite is set.
				string[] lines = _gt.target.Split('\n');
				JsonUnitType jut = null;

				int i;

				for (i = 0; i < lines.Length; i++)
				{
					string[] words = lines[i].Split(' ');

					if (2 == words.Length && Mode.meta.unitTypes[words[1]].nationality == Mode.abs_me.force.nationality)
					{
						jut = Mode.meta.unitTypes[words[1]];
						break;
					}
				}

				_col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBuilding;
				if (jut != null)
				{
					_col.ProductImage.SetUnitSprite( jut.id );
				}
			}
			else
			{
				_col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBasecamp;
				_col.ProductImage.SetSprite( _gt.sprite );
			}

			// 프로덕트 텍스트
			_col.Product.Label.label_.text = _gt.name;
			if (Version.isOneWorld())
			{
				// Supply, energy, fuel and coin names get the same width-measuring line break as
				// ResetShopProduct, based on the type name.
				if( "supply" == _gt.category || "energy" == _gt.category || "fuel" == _gt.category || "coin" == _gt.category)
				{
					UILabel label = _col.Product.Label.label_;
					if (label.lineWidth > 0)
					{
						int width = label.lineWidth;
						label.lineWidth = 0;//넓이 제한을 잠시 없앰
						Vector2 realSize = UIHelper.GetTextDimension(label);
						if (realSize.x > width)
						{
							string text = _gt.name;
							int idx = text.LastIndexOf(" x ");
							if (idx < 0)//숫자표기법이 다를경우 대응
							{
								idx = text.LastIndexOf("(");
							}
							if (idx > 0)
							{
								text = text.Insert(idx, "\n");
							}
							label.text = text;
						}

						label.lineWidth = width;
					}
				}

			}
			// Have
			_col.Have.SetActive( true );
			_col.Have.SetCount( _jitem.count, maxCount );

			// 캐쉬 응용
			_col.Cash.SetActive( false );

			// 사용 가능 표시(s)
			var isUse = true;

			var force = Mode.abs_me.force;
			// Fuel, supply and energy items count as usable only while the force is below its
			// maximum for that resource; shield and other categories stay usable.
			if ( "fuel" == _gt.category )
			{
				isUse = force.fuel < force.fuel_max;
			}
			else if ( "supply" == _gt.category )
			{
				isUse = force.supply < force.supply_max;
			}
			else if ( "energy" == _gt.category )
			{
				isUse = force.energy.current < force.energy.max;
			}
			else if ( "shield" == _gt.category )
			{
				isUse = true;
			}

			bool special		= false;
			bool isEnable		= true;
			string txtButton	= LangConf.GetText( "text_subbutton_use" );
			// Items that are neither usable resources nor usable inventory items get a special
			// action instead, checked in this order: mixing when a mix feature is on and the item
			// is mixable, the medal shop for "victory-medal", then exchange for blueprints.
			// Anything else is disabled with the unable-to-use text. A usable item at its resource
			// maximum keeps the use text but is disabled.
			if ( !Util.IsUsableResourceItem (_jitem) && !Util.IsUsableInventoryItem (_jitem) ) {
				if( ( ContentsConfig.enable_obstacle_mix || ContentsConfig.enable_item_mix ) && Util.IsMixableInventoryItem (_jitem) )
				{
					txtButton = LangConf.GetText ("text_subbutton_mix");
					special	= true;
				}
				else if ( _jitem.id == "victory-medal" )
				{
					txtButton = LangConf.GetText( "text_subbutton_medal_shop" );
					special	= true;
				}
				else if(Util.IsBlueprint(_jitem.id))
				{
					txtButton = LangConf.GetText( "text_subbutton_medal_exchange" );
					special = true;
				}
				else {
					isEnable = false;
					txtButton = LangConf.GetText( "text_subbutton_unable_use" );
				}
			} else if ( !isUse) {
				isEnable = false;
			}

			// Only enabled special actions get the yellow button; every other case goes through
			// SetButton.
			if (isEnable && special) {
				_col.SetNormalYellowButton(txtButton);
			} else {
				_col.SetButton(isEnable, txtButton);
			}


		}
		
		//
		public void ResetInventoryUnit(
			_dialog_column	_col,
			JsonUnit		_ju,
			JsonUnitType	_jut
			)
		{
			//--
			_col.Sync();

			// Unique units get the unique tint, and the name shows nickname and level. A unit with
			// a requested placement is always disabled with the requested text; otherwise the
			// button is enabled when the unit can be deployed.
			_col.ownerData = _ju;
			_col.ownerData2 = _jut;


			ProductHelper.ResetButton(_col);
			UIHelper.SetActive(_col.Product.Button, true);
			UIHelper.SetActive(_col.NeighborImage.spriteObject, false);



			_col.ProductImage.nsprite.atlas	= WarcloudApp.Main.Script.atlasBuilding;
			_col.ProductImage.SetUnitSprite( _jut.id );

			if( _ju.isUnique )
			{
				_col.ProductImage.color = Util.ColorUniqueUnit;
			}

			//
			var name = _ju.nameColorStr + UIHelper.LocalizeUnitNickname( _ju, _jut );
			_col.Product.Label.label_.text = string.Format( LangConf.GetText( "text_unit_name_level_inven" ), name, _ju.level );

				
			// Have
			_col.Have.SetActive( false );

			// 캐쉬 응용
			_col.Cash.SetActive( false );

			// 사용 가능 표시(s)
			var isUse = true;

			if ( !Util.GetUnitCanDeploy(_ju) )
			{
				isUse = false;
			}

			//
			var requestedPlace	= UnitControl.IsRequestedPlaceUnit( _ju.id );
			var txtButton		= LangConf.GetText( requestedPlace ? "text_subbutton_set_requested" : "text_subbutton_set");
			_col.SetButton( requestedPlace ? false: isUse, txtButton );
		}
	}
}
