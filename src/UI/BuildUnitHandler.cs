/*
 * Builds the unit production dialog on top of BuildDialogHandlerBase, with infantry, artillery and
 * armor categories. PrepareCategory sends Tutorial.Event.PopupBarrackDialog with the building's
 * object, picks the opening category from the first build type's unit category and attaches a
 * _UnitCategory to each category button. GetProduct filters the building's build types by the
 * chosen category and sorts them. AddColumn fills a column per type, with a _TooltipUnit on its
 * product button and a _ProduceUnit on its normal button.
 */
namespace UI {
	public class BuildUnitHandler : BuildDialogHandlerBase
	{
		public BuildUnitHandler()
		{
		}
	
		public override int categoryCount { get { return 3; } }
		
		protected override string GetCategoryText(int _idx)
		{
			string text = string.Empty;
			switch ( _idx )
			{
				case 0:
					text = "text_category_infantry";		// 보병
					break;
				case 1:
					text = "text_category_artillery";		// 화포
					break;
				case 2:
					text = "text_category_tank";			// 전차
					break;
			}
			
			return text;
		}
		
		protected override void PrepareCategory()
		{
			Tutorial.SendEvent(Tutorial.Event.PopupBarrackDialog, Owner.building.gameObject);
			
			// Needs at least one build type; if the first one's category matches none of the
			// three, startCategoryIndex keeps its current value.
			var catalog = Owner.building.Type.BuildTypes[0].UnitType.category_;
			if ( catalog == "infantry" )
				startCategoryIndex = 0;
			else if ( catalog == "artillery" )
				startCategoryIndex = 1;
			else if ( catalog == "armor" )
				startCategoryIndex = 2;
			
			// Nationalities other than "us" get the _ger icons.
			bool isUSA = "us" == Mode.nationality;
			string[] suffix = new string[]{isUSA?"category_infantry":"category_infantry_ger", 
				isUSA?"category_artillery":"category_artillery_ger", 
					isUSA?"category_tank":"category_tank_ger"};
			
			// Needs at least three Category_Buttons; each call adds another component.
			for ( int i = 0; i < categoryCount; ++i )
			{
				var comp = Owner.Category_Buttons [i].AddComponent<_UnitCategory>();
				comp.SetOwner(this);
				comp.mIndex = i;
				
				SetIcon (Owner.Category_Buttons [i], suffix[i]);
			}
		}
		
		void Update()
		{
		}
		
		protected override System.Collections.IEnumerable GetProduct(int _idx)
		{
			string filter_string = string.Empty;
			// Indexes 0, 1 and 2 select infantry, artillery and armor; any other index logs an
			// error when logging is enabled.
			if ( _idx == 0 )
				filter_string = "infantry";
			else if ( _idx == 1 )
				filter_string = "artillery";
			else if ( _idx == 2 )
				filter_string = "armor";
				
			else
			{
				if ( DebugHelper.enableLog )
					UnityEngine.Debug.Log("Error : Catalog Not Exist !!");
			}
			
			var blist = new System.Collections.Generic.List<BuildType>();
			foreach ( var bt in Owner.building.Type.BuildTypes )
			{
				if ( bt.UnitType.category_ == filter_string )
					blist.Add(bt);
			}
			
			// 정렬 : 빌딩레벨, 제조시간, 유닛레벨, 코인, 캐쉬 ==> 모두 오름차순
			blist.Sort ((BuildType bt1, BuildType bt2) => {
				var l1 = bt1.req_building_level_;
				var l2 = bt2.req_building_level_;
				
				var el1 = bt1.UnitType.BuildReqs.time;
				var el2 = bt2.UnitType.BuildReqs.time;
				
				var ul1 = bt1.UnitType.UnlockReqs.level;
				var ul2 = bt2.UnitType.UnlockReqs.level;
				
				var c1 = bt1.UnitType.BuildReqs.coin;
				var c2 = bt2.UnitType.BuildReqs.coin;
				
				var k1 = bt1.UnitType.BuildReqs.cash;
				var k2 = bt2.UnitType.BuildReqs.cash;
				
				// A key is compared only when all earlier keys tie: two types at building level 2
				// with times 30 and 60 order by time, and unit level, coin and cash are never
				// looked at.
				if(l1 != l2) return l1.CompareTo(l2);
				if(el1 != el2) return el1.CompareTo(el2);
				if(ul1 != ul2) return ul1.CompareTo(ul2);
				if(c1 != c2) return c1.CompareTo(c2);
				return k1.CompareTo(k2);
			});
			
			foreach ( var bt in blist )
				yield return bt;
		}
		
		protected override void AddColumn (int _idx, object _pt)
		{
			// True while an item is in production or construction time remains; RefreshAll uses
			// the same test.
			bool isProd;
			if(Owner.building.jvalue_.current_item==null)
				isProd = Owner.building.jvalue_.construct_remain_time != null;
			else
				isProd = true;
			
			var bt = (BuildType)_pt;
			_dialog_column column = AddColumn(Owner.Products_Grid);
			
			// The last argument is false for a new column and true when RefreshAll resets existing
			// ones.
			BuildUnitTypes.ResetUnitItem(column, bt, Owner.building, isProd, false);
			
			var tt = column.Product.Button.AddComponent<_TooltipUnit>();
			tt.buildType = bt;
			tt.building_ = Owner.building;
			tt.SetOwner(this);
			
			var pd = column.Normal.Button.AddComponent<_ProduceUnit>();
			pd.column = column;
			pd.buildType = bt;
			pd.SetOwner(this);
			
			ObjectTag.Tagging (column.gameObject, ObjectType.ListItem, TagName.ListItemTypeName (mDialogTagName, bt.id_));
		}
		
		void RefreshAll()
		{
			bool isProd;
			if(Owner.building.jvalue_.current_item==null)
				isProd = Owner.building.jvalue_.construct_remain_time != null;
			else
				isProd = true;
			
			Owner.RefreshInProgressPanel();
			
			foreach ( var column in Owner.columns_ )
			{
				// Null columns are skipped; the cast requires each other column's ownerData to be
				// a BuildType.
				if ( column != null )
				{
					BuildUnitTypes.ResetUnitItem(column,
						(BuildType)column.ownerData, Owner.building, isProd, true);
				}
			}
		}
	}
}
