/*
 * Shows a building's tactic research options in three tabs and lets the player start researching
 * one. PrepareCategory first sorts the building's build types into per-tab lists, then wires each
 * tab button so a click asks the handler to refill the product grid for that tab index. Each
 * product column gets two click handlers: one opens a tactic info tooltip, the other checks
 * whether research can start, asks for confirmation, then requests production from the building
 * and closes the dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
	public class _TacticResearchCategory : ClickHandler<TacticResearchHandler>
{
		public int mIndex;

		protected override IEnumerator OnClickTarget()
		{
			yield return null;
			
			StartCoroutine(
				Owner.UpdateProducts(mIndex));
		}
	}

	public class _TooltipTacticResearch : ClickTooltipHandler<TacticResearchHandler>
    {
		public BuildType buildType;

		protected override IEnumerator OnClickTarget()
        {
			// A tooltip of any other kind is closed first; an open tactic info tooltip is left as
			// it is.
			if( Owner.tooltip != null && Owner.tooltip.GetComponent< _tooltip_tactic_info >() == null )
				Owner.CloseTooltip();

			var comp = Owner.AddTacticTooltip(gameObject);

			if (buildType != null)
			{
				comp.UpdateInfoResearch( buildType.TacticType );
			}

			yield return null;
		}
	}
	
	public class _ResearchTactic : ClickHandler<TacticResearchHandler>
    {
		public _dialog_column column;
		public BuildType buildType;
		
		protected override IEnumerator OnClickTarget()
		{
			TacticType tt = TacticTypes.Instance.GetById(buildType.TacticType.id);
			
			// The research prompt appears only for a locked, non-default tactic when the building
			// level is high enough and the unlock cost passes ExchangePurchase.CheckReq; otherwise
			// the column's tooltip opens. Example: required level 5 with a level 3 building sets
			// underlevel, so the tooltip opens.
			bool unlocked = tt.unlocked || TacticHandler.IsDefaultTactic(buildType.TacticType);
			bool underlevel = buildType.req_building_level_ > Owner.Owner.building.jvalue_.level;
			bool LackResOnly = ExchangePurchase.CheckReq(buildType.TacticType.unlock_cost);
			if (unlocked || underlevel || !LackResOnly ) {
				column.ClickTooltip();
				yield break;
			}
			
			string text = string.Format(LangConf.GetText("text_start_research_ask"), buildType.name_);
			// Produce runs only when the player confirms; the cancel delegate does nothing.
			Helper.View.Modal.ShowSimpleAsk(text, string.Empty, string.Empty, delegate {
				Produce();
			},
			delegate {});
			yield return null;
		}

		public void Produce()
		{
			JsonBuildCost cost = this.buildType.TacticType.unlock_cost;
			if (cost == null) return;
			if (!ExchangePurchase.CheckReq(cost)) return;



			BuildingControl sb = Util.GetBuildingControl(Owner.Owner.building.gameObject);
			// If Util.CheckReq fails, the request waits for the exchange dialog and then carries
			// the cash from CalCash; otherwise it goes out at once with zero extra cash.
			if (!Util.CheckReq(cost))
			{
				int ex_cash = ExchangePurchase.CalCash(cost);
				ExchangePurchase.Show(cost,
				                      delegate()
				{
					sb.Request_StartProduction (buildType, ex_cash);
				},
				                      null);
			}
			else
			{
				sb.Request_StartProduction(buildType, 0);
			}
			// The dialog closes in both branches, even while the exchange dialog is still waiting
			// for an answer.
			Owner.Owner.CloseDialog();
		}
	}
	
	public class TacticResearchHandler : BuildDialogHandlerBase
	{
		/// <summary>
		/// Slot 0 holds basic, 1 combat and 2 help tactics, matching categoryCount and the
		/// GetCategoryText keys.
		/// </summary>
		List<BuildType>[] tacticTypes = new List<BuildType>[3] ;
		
		public override int categoryCount
		{
			get
			{
				return 3;
			}
		}
		
		protected override string GetCategoryText (int _idx)
		{
			string r = string.Empty;
			if (_idx == 0)
				r = "text_category_tactic_basic";
			else if (_idx == 1)
				r = "text_category_tactic_combat";
			else
				r = "text_category_tactic_help";
			
			return r;
		}
		
		protected override void PrepareCategory ()
		{
			InitSortedTacticTypes();
			
			
			string[] icons = new string[] { "binoculars", "Granatwerfer-34", "first-aid" };
			for (int i = 0; i < categoryCount; ++i)
			{
				var comp = Owner.Category_Buttons[i].AddComponent<_TacticResearchCategory>();
				comp.SetOwner(this);
				comp.mIndex = i;
				
                var us = SetIcon( Owner.Category_Buttons[i], icons[i] );

                // 24 -> 48 -> 24, We requested 48 from UI but UI group convert it to 24 by itself.
                if(us != null)
                Util.ResizeFixedSizeSprite( us, Vector3.one * 48 );
            }
		}
		
		void Update()
		{
			
		}
		
		void InitSortedTacticTypes()
		{
			int i;
			for (i = 0; i < categoryCount; ++i) {
				tacticTypes[ i ] = new List< BuildType >();
			}
			
			// Default tactics and category "auto" go to basic; "repair", "heal" and "buff" go to
			// help; every other category goes to combat.
			foreach( BuildType bt in Owner.building.Type.BuildTypes ) {
				JsonTacticType jtt = bt.TacticType;
				
				if ( TacticHandler.IsDefaultTactic(jtt) || jtt.category == "auto" ) {
					tacticTypes[ 0 ].Add( bt );
				} else if ( jtt.category == "repair" || jtt.category == "heal" || jtt.category == "buff") {
					tacticTypes[ 2 ].Add( bt );
				} else {
					tacticTypes[ 1 ].Add( bt );
				}
			}
			
			for ( i = 0; i < categoryCount; ++i ) {
				tacticTypes[ i ].Sort( SortTactic );
			}
		}
		
		/// <summary>
		/// Sorts ascending by required building level, then by unlock time. Example: levels 2 and 3
		/// give -1; equal levels with times 60 and 30 give 1.
		/// </summary>
		public static int SortTactic( BuildType a, BuildType b )
		{
			int useA =  a.req_building_level_;
			int useB =  b.req_building_level_;
			
			int usetimeA = a.TacticType.unlock_cost.time;
			int usetimeB = b.TacticType.unlock_cost.time;
			
            if ( useA < useB ) return -1;
			if ( useA > useB ) return 1;

			if ( usetimeA < usetimeB ) return -1;
			if ( usetimeA > usetimeB ) return 1;
			
            return 0;
		}

		protected override IEnumerable GetProduct (int _idx)
		{
			foreach ( BuildType bt in tacticTypes[ _idx ] ) {
				yield return bt;
			}
		}

		protected override void AddColumn (int _idx, object _pt)
		{
			BuildType buildtype = (BuildType)_pt;
			// The building counts as busy while it has a current item or any construction time
			// remaining.
			bool isBusy = Owner.building.jvalue_.current_item != null || Owner.building.jvalue_.construct_remain_time != null ;

			_dialog_column comp = AddColumn (Owner.Products_Grid);
			ResearchTypes.ResetItem(comp, buildtype, Owner.building, isBusy, false);

			// The product button opens the tooltip, while the normal button tries to start
			// research.
			var compTooltip = comp.Product.Button.AddComponent<_TooltipTacticResearch>();
			compTooltip.buildType = buildtype;
			compTooltip.SetOwner(this);

			var compProduct = comp.Normal.Button.AddComponent<_ResearchTactic>();
			compProduct.column = comp;
			compProduct.buildType = buildtype;
			compProduct.SetOwner(this);
		}
		
		private void RefreshAll()
		{
			bool isBusy = Owner.building.jvalue_.current_item != null || Owner.building.jvalue_.construct_remain_time != null ;

			foreach (_dialog_column comp in Owner.columns_)
			{
				if (comp != null)
				{
					// Rebuilds each existing column from its stored BuildType with the last flag
					// set to true, skipping null entries.
					ResearchTypes.ResetItem(comp, (BuildType)comp.ownerData, Owner.building, isBusy, true);
				}
			}
		}
	}
}
