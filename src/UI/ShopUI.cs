/*
 * Click handlers for the shop dialog: tab switching, tooltips for products, units, obstacles and
 * VIP items, and _BuyProduct, which makes purchases. Buy asks for confirmation on an active
 * column. On an inactive column it may offer a coin-to-cash exchange for obstacles, mine detectors
 * and dynamite; otherwise it opens the tooltip. BuyConfirm checks cash, coin capacity and
 * leadership, reserves leadership on the ShopHandler's shared counter, and sends a BuyProduct RPC.
 * On reply it updates the force, posts a notification and fires statistics. The reservation is
 * released on both success and error, so pending purchases count against the leadership cap.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
	public class _ShopCategory : ClickHandler<ShopHandler>
	{
		public int		mIndex;
		
		override protected IEnumerator OnClickTarget()
		{
			// Waits one frame before switching tabs.
			yield return null;
			
			StartCoroutine( Owner.UpdateProducts( mIndex ) );
		}
	}
	
	public class _TooltipShopProduct : ClickTooltipHandler<ShopHandler>
	{
		public JsonProductType	productType;
		
		override protected IEnumerator OnClickTarget()
		{
			_tooltip_hq_info comp = Owner.AddProductTooltip( gameObject );
			if( productType != null && null != comp )
			{
				comp.UpdateInfoCash( productType );
			}
			yield return null;
		}
	}

	public class _TooltipShopUnit : ClickTooltipHandler<ShopHandler>
	{
		public JsonProductType	productType;
		
		override protected IEnumerator OnClickTarget()
		{
			_tooltip_unit_info comp = Owner.AddUnitTooltip( gameObject );
			if( productType != null )
			{
				// Only the first item is used, because the loop breaks after one pass; if its unit
				// is not in meta.unitTypes, the tooltip stays unfilled.
				foreach( JsonGenericItem jgi in productType.items )
				{
					if (DebugHelper.enableLog)
						UnityEngine.Debug.Log(  jgi.kind +  " : " + jgi.id );
					
					// Cash is -1 when the product has no cash price.
					int cash = (productType.cash.HasValue && productType.cash != null) ? productType.cash.Value : -1;
					
					JsonUnitType jut;
					if( Mode.meta.unitTypes.TryGetValue( jgi.id, out jut ) )
					{
						comp.UpdateInfoCash( productType, jut, cash );
					}
					
					break;
				}
			}
			yield return null;
		}
	}
	
	public class _TooltipShopObstacle : ClickTooltipHandler<ShopHandler>
	{
		public JsonProductType	productType;
		
		override protected IEnumerator OnClickTarget()
		{
			_tooltip_hq_info comp = Owner.AddProductTooltip( gameObject );
			if( productType != null )
			{
				comp.UpdateInfoCash( productType );
			}
			yield return null;
		}
	}
	public class _TooltipShopVIP : ClickTooltipHandler<ShopHandler>
	{
		public JsonProductType	productType;
		
		override protected IEnumerator OnClickTarget()
		{
			// Closes any current tooltip before opening the VIP one.
			Owner.CloseTooltip();
			_tooltip_vip_info comp = Owner.AddVIPTooltip( gameObject );
			if( productType != null )
			{
				comp.UpdateVIPInfo( productType );
			}
			yield return null;
		}
	}

	public class _BuyProduct : ClickHandler<ShopHandler>
	{	
		public _dialog_column	column = null;
		public ProductType		productType;
		
		override protected IEnumerator OnClickTarget()
		{
			yield return null;
			
			Buy();
		}

		public void Buy()
		{
			if( productType == null)
			{
				if (DebugHelper.enableLog) UnityEngine.Debug.Log( "[Error] Product is null");
				return;
			}

			// Inactive column: only coin-priced items can go through the exchange below;
			// everything else falls through to the tooltip.
			if( !this.column.buttonActive) 
			{
				if( productType.coin_ != null && productType.coin_.HasValue && 0 < productType.coin_.Value )
				{
					// Owned count of the first item, 0 when it is not in the inventory.
					string itemid = productType.Items[0].id;
					int itemcount = 0;	//	have count
					JsonGameItem gitem;
					if (Mode.abs_me.items.TryGetValue(itemid, out gitem))
					{
						itemcount = gitem.count;
					}

					JsonGameItemType gitype;
					if (Mode.meta.gameItemTypes.TryGetValue(itemid, out gitype))
					{
						string category = gitype.category;
						
						bool enableBuyCoin = false;
						bool adjustMinerDynnmite = true;
                        
                        // False for mine detectors and dynamite; these skip the count cap, while
                        // obstacles are capped.
                        adjustMinerDynnmite = (category != "mine-detector");// detector pass to adjust
                        adjustMinerDynnmite = adjustMinerDynnmite && (category != "dynamite");// dynamite pass to adjust
						
						bool isObstacle = (category == "obstacle");
						
						// Only obstacles, detectors and dynamite go on; other categories fall
						// through to the tooltip.
						if( isObstacle || !adjustMinerDynnmite )
						{
							// adjust miner and dynamite
							if( adjustMinerDynnmite )
							{
								JsonCombatObstacleType obsType;
								// Obstacles missing from combatObstacleTypes stay blocked; a
								// "mine" obstacle uses the enemy cap, others use the player's own
								// cap.
								if(Mode.meta.combatObstacleTypes.TryGetValue( itemid, out obsType ) || !adjustMinerDynnmite )
								{
									//	max count check
									bool is_enemy_obstacle = ( obsType != null ) ?( obsType.category == "mine" ) : false;
									int max_count = is_enemy_obstacle ? Util_ServerValue.PVP.GetMaxEnemyObstacleCount( obsType ) : Util_ServerValue.PVP.GetMaxMyObstacleCount( obsType );
									// Example: with a cap of 3 and 3 owned, buying stays blocked.
									enableBuyCoin = ( itemcount < max_count );
								}
							}
							else
							{
								enableBuyCoin = true;
							}
							
							// A force level below the product's required level blocks the
							// purchase.
							if( productType.reqlevel_ != null && productType.reqlevel_.HasValue && Mode.abs_me.force.level < productType.reqlevel_.Value )
							{
								enableBuyCoin = false;
							}
							
							if( enableBuyCoin )
							{
								// Player coin minus price. Example: 100 coins and a price of 150
								// give -50. The exchange cash is worked out from that and passed
								// to BuyConfirm once the exchange is accepted.
								int buyCoin = Mode.abs_me.force.coin - productType.coin_.Value;
								ExchangeResource resource = new ExchangeResource(buyCoin, 0, 0);
                                int ex_cash = ExchangePurchase.CalCash(resource);
								ExchangePurchase.Show( resource, delegate() {
									BuyConfirm(ex_cash);
								});
								return;
							}
						}
					}
				}
				
				column.ClickTooltip();
				return;
			}
			
			// Skips the prompt if a SimpleAskDialog is already open.
			if( !ObjectTag.IsActive( ObjectType.Dialog, "SimpleAskDialog" ) )
			{
				Helper.View.Modal.ShowProductBuyAsk(productType, delegate() {
					BuyConfirm( 0 );
				}, null);
			}
		}


		void BuyConfirm( int ex_cash)
		{
			// A failed cash check stops here; it is only logged.
			bool check = ProductList.CheckCashReq( productType, null );
			if( !check )
			{
				if (DebugHelper.enableLog)
					UnityEngine.Debug.Log( "not enough cash or leadership" );
				return;
			}

			// Coin products are refused when CanBuyCoin reports that a coin item can't be applied.
			if( CheckCategory("coin", productType ) && !CanBuyCoin() )
			{
				Helper.View.Modal.ShowSimpleConfirm( "text_unable_buy_coin_max", null );
				return;
			}

			// Disables the column's button before the request is sent.
			if( productType.isCashItem )
			{
				column.SetCashButton( false );
			}
			else
			{
				column.SetDisableButton();
				UIHelper.SetActive( column.CostIcon.gameObject, true);
			}

			//	leadership management
			bool forceWaiting = false;
			int  leadership = 0;
			bool isCheckPopulation = false;
			JsonUnitType jut;
			JsonGameItemType jgit;
			// Unit products reserve their leadership; in map editor mode a dummy unit is created
			// locally and nothing is sent.
			if( Mode.meta.unitTypes.TryGetValue( productType.id_, out jut) )
			{
				// map editor check
				if( DebugConfig.isMapEditor )
				{
					int level = 1;
					JsonUnit unit;
					MapEditorUtil.CreateDummyUnit( level, jut, out unit );
					column.SetCashButton( true );
					return;
				}
				
				isCheckPopulation = true;
				leadership = jut.leadership;
				Owner.reserveBuyLeadership += leadership;
			}
			else if (productType.Items != null && productType.Items.Count > 0 
			    && Mode.meta.gameItemTypes.TryGetValue(productType.Items[0].id, out jgit) && jgit.category == "mystery-box")
			{
				// Mystery boxes reserve 1 leadership and show a loading wait until the reply
				// arrives.
				isCheckPopulation = true;
				leadership = 1;
				Owner.reserveBuyLeadership += leadership;

				// check waiting time for mystery box
				forceWaiting = true;
			}
			// Current leadership plus all pending reservations, this one included. Example: 18
			// used, max 20, a pending 2 and this 1 make 21, so it is rejected and this reservation
			// is undone.
			if( isCheckPopulation && Mode.abs_me.force.leadership + Owner.reserveBuyLeadership > Mode.abs_me.force.leadership_max )
			{
				SFXTable.Play( SFX.TOO_BAD_2 );
				Helper.View.Modal.ShowSimpleConfirm( "text_dont_have_enough_leadership_max", null);
				Owner.reserveBuyLeadership -= leadership;
				return;
			}
			
			if( forceWaiting ) Util.ShowLoadingWait( true );

			// Buys a quantity of 1, sending the exchange cash.
			BuyProduct bp = new BuyProduct( productType.id_, 1, ex_cash);
			bp._target = productType;
			Util.RPC_Send( bp, new RPCHandlers( delegate(object req, RPCClient client) {
				BuyProduct ris = (BuyProduct)req;

				if( forceWaiting ) Util.ShowLoadingWait( false );
				
				Helper.Net.update_force(ris.response.force);
				
				//	show notification
				string title = LangConf.GetText( "text_notification_buy" );
				string desc = string.Empty;
				
				bool detailText = false;	// general item	
				// Coin products and items that ApplyCheck handled get the detailed text; other
				// purchases get the inventory text, and the inventory button twinkles.
				if( CheckCategory( "coin", productType ) )
				{
					detailText = true;
				}
				else if( ApplyCheck( ris.response.events ) )
				{
					detailText = true;
				}
				
				if( detailText )
				{
					string productName = productType.name_;
					JsonProductType pt;
					if( Mode.meta.productTypes.TryGetValue( productType.id_, out pt ) )
					{
						productName = ProductList.GetBonusProductName(pt);
					}
					desc = string.Format( LangConf.GetText("text_notification_buy_desc"), productName );
				}
				else
				{
					desc = string.Format( LangConf.GetText("text_notification_buy_inven_desc"), productType.name_);
					Util.Twinkle( ObjectType.Button, "inventory" );
				}
				Util.AddNotification( title, desc );
				
				SFXTable.Play( SFX.CASH_UP );
				
				if( productType.kind_ == "UnitType")
				{
					UnitSoundTable.GetHappySound( jut.is_female ).PlaySFX( null );
				}

				if (DebugHelper.enableLog) UnityEngine.Debug.Log("BuyProduct OK");

				// Releases this purchase's reservation after success.
				Owner.reserveBuyLeadership -= leadership;
			
				if(productType.isCashItem) {
					// Analytics errors are swallowed so they can't break the rest of the reply
					// handling.
					try {				
						Dictionary<string,string> flurryParams = new Dictionary<string, string>();
						flurryParams["Product"] = this.productType.id_;
						flurryParams["Cash"] = this.productType.finalCash.ToString();

						flurryParams["right_before_charged"] = ContentsConfig.purchase_this_time.ToString();
					
						BaseExternalAPICaller.CallFlurryEvent ("BuyProduct", flurryParams, false);

					} catch (Exception) { }
				}
			
				if (productType.isCashItem) 
				{
					StatisticsHelper.FireEvent_WarBonds_Spend(productType.name_, productType.finalCash);
				} 
				else 
				{
					StatisticsHelper.FireEvent_Gold_Spend(productType.name_, productType.coin_.Value);
				}
            
			},
			new Delegate.MyErrorHandler( delegate(object req, RPCClient client) {
				// On error the reservation is released and all columns are refreshed.
				if( forceWaiting ) Util.ShowLoadingWait( false );
				
				Owner.reserveBuyLeadership -= leadership;
				Owner.RefreshAll();
			})));
		}

		bool CanBuyCoin()
		{
			// Returns false if any coin item fails _UseItem.CanApply; true when there are no
			// items.
			if( productType.Items != null && productType.Items.Count > 0 )
			{
                foreach (JsonGenericItem jgi in productType.Items)
				{
					if (jgi.kind == "GameItemType")
					{
						JsonGameItemType gitype;
                       
						if( Mode.meta.gameItemTypes.TryGetValue( jgi.id, out gitype ) )
						{
							if( gitype.category == "coin")
							{
								bool fullStack;
                                if (!_UseItem.CanApply(gitype, jgi.count, out fullStack))
								{
									return false;
								}
							}
						}
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// True when any item's game item type has the given category; items not in gameItemTypes
		/// are ignored.
		/// </summary>
		static public bool CheckCategory( string _category, ProductType _ptype )
		{
			bool category_nomal = false;

			foreach(JsonGenericItem jgi in _ptype.Items)
			{
				JsonGameItemType gitype;
				if( Mode.meta.gameItemTypes.TryGetValue( jgi.id, out gitype) )
				{
					if( _category == gitype.category )
					{
						category_nomal = true;
					}
				}
			}
			
			return category_nomal;
		}

		static public bool ApplyCheck( JsonEvent[] events )
		{
			bool normal_apply = false;
			// Only "update" events of kind GameItem are parsed and applied. Each one overwrites
			// normal_apply, so the result reflects the last such event.
			foreach (JsonEvent e in events)
			{
				Hashtable ht = (Hashtable)e.data;
				
				if(e.type == "update")
				{
					string kind = (string)ht["kind"];
					if (kind == "GameItem")
					{
						JsonGameItem item;
						UT.JSON.Loader.Parse(ht, out item);
						
						normal_apply = _UseItem.CheckCapacityAndUse( item );
                        JsonGameItemType git;
                        // A mystery box that couldn't be applied opens its dialog instead and
                        // counts as handled.
                        if(!normal_apply && Mode.meta.gameItemTypes.TryGetValue(item.id, out git) && git.category=="mystery-box" ){
                            Helper.View.PopupMysteryBoxDialog( git.id, false, MysteryBoxDialog.RepeatMode.OpenAgainAndBuy );
                            normal_apply = true;
                        }

					}
				}
			}
			
			return normal_apply;
		}
	}
}
