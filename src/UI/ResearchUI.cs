/*
 * Builds a building's research dialog. ResearchHandler sorts the building's build types into
 * category tabs, fills the product grid with one column per type, and attaches click handlers to
 * each column. _ResearchCategory switches tabs and _TooltipResearch opens a unit tooltip.
 * _ProduceResearch asks for confirmation, then starts research and offers a cash exchange when
 * resources fall short. The tab count, tab labels and sorted lists all branch on ItemKind and
 * ItemCategory, so these must stay consistent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
	public class _ResearchCategory : ClickHandler<ResearchHandler>
	{
		public int mIndex;
		
		override protected IEnumerator OnClickTarget()
		{
			// Waits one frame before switching tabs.
			yield return null;
			
			StartCoroutine( Owner.UpdateProducts( mIndex ) );
		}
	}
	
	public class _TooltipResearch : ClickTooltipHandler<ResearchHandler>
	{
		public BuildType buildType;
		
		override protected IEnumerator OnClickTarget()
		{
			// Only unit types get a tooltip; other kinds just log a warning when logging is
			// enabled.
			if (buildType.kind_ == "UnitType")
			{
				// An open tooltip of another kind is closed first so the unit tooltip can replace
				// it.
				if (Owner.tooltip != null && Owner.tooltip.GetComponent<_tooltip_unit_info>() == null)
					Owner.CloseTooltip();
				
				_tooltip_unit_info comp = Owner.AddUnitTooltip( gameObject );
				if( buildType != null )
				{
					comp.UpdateInfoResearch( buildType.UnitType.jvalue_ );
				}
			}
			else
			{
				if (DebugHelper.enableLog)
					UnityEngine.Debug.LogWarning("Not Implemented: _TooltipResearch for " + buildType.kind_);
			}
			
			yield return null;
		}
	}

	public class _ProduceResearch : ClickHandler<ResearchHandler>
	{
		public _dialog_column	column = null;
		public BuildType		buildType;
		
		override protected IEnumerator OnClickTarget()
		{
			// If the type is already unlocked, needs a higher building level, or fails its unlock
			// requirements, clicking opens the tooltip instead of the research prompt.
			bool IsUnlockState = buildType.UnitType.unlocked;
			if(IsUnlockState||

			   buildType.req_building_level_ > Owner.Owner.building.jvalue_.level ||
			   !ExchangePurchase.CheckReq( buildType.UnitType.UnlockReqs ))
			{
				column.ClickTooltip();
				yield break;
			}
			
			string text = string.Format( LangConf.GetText( "text_start_research_ask" ), buildType.name );
			// Research starts only from the confirm callback; cancel does nothing.
			Helper.View.Modal.ShowSimpleAsk(text, string.Empty, string.Empty , ()=>{
				Produce();
            }, ()=>{
				return;
			});

			yield return null;
		}

		public void Produce()
		{
			JsonBuildCost requirement = null;

			// Only unit types get a requirement, so for any other kind Produce does nothing.
			if ("UnitType" == buildType.kind_) {
				requirement = buildType.UnitType.UnlockReqs;
			}

			if (requirement != null) {
				if (!ExchangePurchase.CheckReq (requirement)) {
					return;
				}

				BuildingControl building = Util.GetBuildingControl (Owner.Owner.building.gameObject);
				// If resources are short, the cash covering the shortfall is computed up front and
				// sent with the start request once the exchange is accepted; otherwise the request
				// carries zero extra cash.
				if (!Util.CheckReq (requirement))
				{
					int ex_cash = ExchangePurchase.CalCash( requirement );
					ExchangePurchase.Show ( requirement, delegate() {
						building.Request_StartProduction( buildType, ex_cash );
					});
                }
                else
                {
                    building.Request_StartProduction(buildType, 0);
				}

				// Closes the dialog in both branches.
				Owner.Owner.CloseDialog();
			}
		}
	}
	
	public class ResearchHandler : BuildDialogHandlerBase
	{
		/// <summary>
		/// One list per tab, indexed like the tab buttons and the mIndex values.
		/// </summary>
		List<BuildType>[]	SortedBuildTypes;
		public string		ItemKind = "UnitType";
		public string		ItemCategory = string.Empty;
		
		string[] unitInfantryCategorySprite = { "category_infantry" };
		string[] unitOtherCategorySprite = { "category_artillery", "category_tank" };
		
		public override int	categoryCount
		{
			get
			{
				// Infantry gives one tab; other unit research gives two (artillery, tank); any
				// other kind gives one.
				if (this.ItemKind == "UnitType")
				{
					if (this.ItemCategory == "infantry")
						return 1;
					else
						return 2;
				}
				else
					return 1;
			}
		}
		
		protected override string GetCategoryText(int _idx)
		{
			string text = string.Empty;
			
			if (this.ItemKind == "UnitType")
			{
				if (this.ItemCategory =="infantry")
					text = "text_category_infantry";
				else
				{
					// Indices past 1 leave the label empty.
					switch (_idx)
					{
					case 0:
						text = "text_category_artillery";
						break;
					case 1:
						text = "text_category_tank";
						break;
					}
				}
			}
			
			return text;
		}

		void InitSortedBuildTypes()
		{
			SortedBuildTypes = new List<BuildType>[categoryCount];
			for (int i = 0; i < categoryCount; ++i)
				SortedBuildTypes[i] = new List<BuildType>();
			
			if (this.ItemKind == "UnitType")
			{
				for (int i = 0; i < categoryCount; ++i)
				{
					string target = string.Empty;
					if (this.ItemCategory == "infantry")
						target = "infantry";
					else
					{
						// Tab 0 keeps "artillery" units and tab 1 keeps "armor" units, which
						// appear under the tank label.
						switch (i)
						{
						case 0:
							target = "artillery";
							break;
						case 1:
							target = "armor";
							break;
						}
					}
					
					// Each tab scans every build type of the building and keeps those whose unit
					// category matches.
					foreach (BuildType buildType in Owner.building.Type.BuildTypes)
					{
						string category = buildType.UnitType.jvalue_.category;
						if (category == target)
						SortedBuildTypes[i].Add(buildType);
					}
					
					SortedBuildTypes[i].Sort(SortUnitType);
				}
			}
			else
			{
				// Non-unit kinds put every build type into the single tab, unsorted.
				foreach (BuildType buildType in Owner.building.Type.BuildTypes)
					SortedBuildTypes[0].Add(buildType);
			}
		}
		
		protected override void PrepareCategory()
		{
			InitSortedBuildTypes();

			if (this.ItemKind == "UnitType")
			{
				if (this.ItemCategory != "infantry")
				{
					// This branch excludes infantry, so the artillery/tank sprites are always used
					// here.
					string[] sprites = (this.ItemCategory == "infantry") ? unitInfantryCategorySprite : unitOtherCategorySprite;
					
					for (int i = 0; i < categoryCount; ++i)
					{
						_ResearchCategory com = Owner.Category_Buttons[i].AddComponent<_ResearchCategory>();
						com.SetOwner(this);
						com.mIndex = i;
						// Each tab button gets a handler carrying its index.
						SetIcon(Owner.Category_Buttons[i], sprites[i]);
					}
				}
				else
					Owner.HideCategoryMenu();
			}
			else
				Owner.HideCategoryMenu();
		}

		void Update()
		{
		}	
		
		protected override IEnumerable GetProduct(int _idx)
		{
			foreach (BuildType bt in SortedBuildTypes[_idx])
				yield return bt;
		}
		
		/// <summary>
		/// Sorts by required building level, then unlock time, both ascending. Example: level 2
		/// time 60 comes before level 2 time 120, which comes before level 3 time 10.
		/// </summary>
		int SortUnitType(BuildType bt1, BuildType bt2)
		{
			int bt1Level = bt1.req_building_level_;
			int bt1Time = bt1.UnitType.jvalue_.unlock_cost.time;
			int bt2Level = bt2.req_building_level_;
			int bt2Time = bt2.UnitType.jvalue_.unlock_cost.time;
			
			if (bt1Level < bt2Level)
				return -1;
			else if (bt1Level > bt2Level)
				return 1;
			
			if (bt1Time < bt2Time)
				return -1;
			else if (bt1Time > bt2Time)
				return 1;
			
			return 0;
		}

		protected override void	AddColumn(int _idx, object _pt)
		{
			// The building counts as busy if it has a current item or a construction timer;
			// ResetItem uses this to render the column.
			bool has_item = (Owner.building.jvalue_.current_item != null || Owner.building.jvalue_.construct_remain_time != null);
			
			BuildType bt = (BuildType)_pt;
			_dialog_column col = AddColumn(Owner.Products_Grid);
			ResearchTypes.ResetItem(col, bt, Owner.building, has_item, false);
			
			// The tooltip handler goes on the product icon; the research handler goes on the
			// column's normal button.
			_TooltipResearch tooltip = col.Product.Button.AddComponent<_TooltipResearch>();
			tooltip.buildType = bt;
			tooltip.SetOwner(this);
			
			_ProduceResearch reseach = col.Normal.Button.AddComponent<_ProduceResearch>();
			reseach.column = col;
			reseach.buildType = bt;
			reseach.SetOwner(this);
			
			ObjectTag.Tagging(col.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, bt.id_));
		}

		void RefreshAll()
		{
			bool has_item = (Owner.building.jvalue_.current_item != null || Owner.building.jvalue_.construct_remain_time != null);
			foreach (_dialog_column col in Owner.columns_)
			{
				if(null != col)
				{
					// Redraws each column from the build type kept in its ownerData; null entries
					// are skipped.
					ResearchTypes.ResetItem(col, (BuildType)col.ownerData, Owner.building, has_item, true);
				}
			}
		}
	}
}
