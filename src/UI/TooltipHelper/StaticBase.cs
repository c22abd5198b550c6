/*
 * Holds one shared tooltip component per tooltip kind in a static field, so every building or unit
 * showing that kind reuses the same object. Each Show binds the component from a scene holder on
 * first use, activates it, records the owner's GameObject as Parent, usually positions it with the
 * main camera, and then fills it from the owner. Hide deactivates it and clears Parent, and does
 * nothing before the first Show. Static fields belong to each closed generic type, so classes with
 * different T get separate slots.
 */
using UnityEngine;

namespace UI.TooltipHelper
{
	public class StaticBase<T> where T : GameObjectTooltipBase
	{
		/// <summary>
		/// Null until a derived Initialize runs. Every class deriving from StaticBase with the same
		/// T shares this one field.
		/// </summary>
		protected static T tooltip_ = null;
		/// <summary>
		/// Dereferences tooltip_ without checking Enabled, so read it only after a Show or
		/// Initialize.
		/// </summary>
		public static GameObject Parent { get { return tooltip_.Parent;	} }
		public static T   Tooltip { get { return tooltip_; } }
		
		/// <summary>
		/// True once the component is bound, whether or not it is currently visible.
		/// </summary>
		public static bool Enabled   { get{ return null != tooltip_; } }
		public static void Hide()
		{
			if( Enabled )
			{
				UIHelper.SetActive( tooltip_.gameObject, false );
				// Clearing Parent makes IsOwner return false for every building until the next
				// Show.
				tooltip_.Parent = null;
			}
		}
	}

	public class Arsenal: StaticBase<_tooltip_build_arsenal>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.Arsenal.GetComponent<_tooltip_build_arsenal>();
		}

		/// <summary>
		/// Compares GameObjects, so it is true only for the building passed to the most recent
		/// Show, and false before any Show.
		/// </summary>
		public static bool IsOwner( BuildingControl _owner )
		{
			if( tooltip_ != null && tooltip_.Parent == _owner.gameObject )
			{
				return true;
			}
			return false;
		}
		
		public static void Show( BuildingControl _owner )
		{
			// Lazy binding: the first Show fetches the component, and later calls reuse it.
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			// Raises the tooltip by half of WarcloudApp.TileHeight; for example, a TileHeight of
			// 64 gives an offset of 32.
			tooltip_.AdjustPositionSpriteTopEx( WarcloudApp.BC.Cameras.mainCamera,WarcloudApp.TileHeight * 0.5f );
			tooltip_.UpdateInfo( _owner.building_ );
			// Only Arsenal and UnitCount register their tooltip with ControlCenter. The other
			// kinds skip this step.
			ControlCenter.RegisterTooltip( tooltip_.gameObject );
		}
	}
	
	public class UnitCount: StaticBase<_tooltip_build_unit>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.UnitCount.GetComponent<_tooltip_build_unit>();
		}
		
		public static void Show( BuildingControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.UpdateInfo( _owner.building_ );
			ControlCenter.RegisterTooltip( tooltip_.gameObject );
		}
	}
	
	public class BuildSell : StaticBase<_tooltip_build_sell>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.BuildSell.GetComponent<_tooltip_build_sell>();
		}
		
		public static void Show( BuildingControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.SetDestroyBuilding( _owner.building_ );
		}
	}
	
	public class BuildSellUnit : StaticBase<_tooltip_build_sell_unit>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.BuildSellUnit.GetComponent<_tooltip_build_sell_unit>();
		}
		
		public static void Show( UnitControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.SetDestroyUnit( _owner );
		}
	}
	
	public class BuildUpgrade : StaticBase<_tooltip_build_upgrade>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.BuildUpgrade.GetComponent<_tooltip_build_upgrade>();
		}
		
		public static void Show( BuildingControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.SetUpgradeBuilding( _owner );
		}
	}
	
	public class BuildInstant : StaticBase<_tooltip_build_instant>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.BuildInstant.GetComponent<_tooltip_build_instant>();
		}
		
		/// <summary>
		/// Shared setup for the four public entry points. Each entry point calls this first and
		/// then switches the tooltip into its own mode.
		/// </summary>
		private static void ShowBase( BuildingControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.SetBuilding( _owner );
		}
		
		public static void ShowConstruct( BuildingControl _owner )
		{
			ShowBase( _owner );			
			// Runs after SetBuilding, so the mode is applied to a tooltip that already holds this
			// building.
			tooltip_.SetConstuct();
		}
		
		public static void ShowUpgrade( BuildingControl _owner )
		{
			ShowBase( _owner );			
			tooltip_.SetUpgrade();
		}
		
		public static void ShowProduct( BuildingControl _owner )
		{
			ShowBase( _owner );			
			tooltip_.SetProduct();
		}
		
		public static void ShowResearch( BuildingControl _owner )
		{
			ShowBase( _owner );			
			tooltip_.SetResearch();
		}
	}
	
	public class ProductCancel : StaticBase<_tooltip_product_cancel>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.ProductCancel.GetComponent<_tooltip_product_cancel>();
		}
		
		public static void Show( BuildingControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.SetBuilding( _owner );
		}
	}
	
	public class ConstructCancel : StaticBase<_tooltip_construct_cancel>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.ConstructCancel.GetComponent<_tooltip_construct_cancel>();
		}
		
		public static void Show( BuildingControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.SetBuilding( _owner );
		}
	}
	
	public class UnitCommand : StaticBase<_tooltip_unit_command>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.UnitCommand.GetComponent<_tooltip_unit_command>();
		}
		
		public static void ShowHeal( UnitControl _owner )
		{
			Show( _owner );
			tooltip_.SetHeal();
		}
		
		public static void ShowRevive( UnitControl _owner )
		{
			Show( _owner );
			tooltip_.SetRevive();
		}
		
		/// <summary>
		/// Unlike the building tooltips, this one is not positioned with the camera and is not
		/// registered with ControlCenter.
		/// </summary>
		private static void Show( UnitControl _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;
			tooltip_.SetUnitHandler( _owner );
		}
	}
	
	public class DeployUnitCommand : StaticBase<_tooltip_unit_command>
	{
		/// <summary>
		/// UnitCommand also derives from StaticBase&lt;_tooltip_unit_command&gt;, so the inherited
		/// field would be shared with it. This hiding field gives the deploy tooltip its own slot.
		/// </summary>
		protected static new _tooltip_unit_command tooltip_ = null;
		/// <summary>
		/// These members are redeclared with new because the inherited versions read the base
		/// field, not the hiding one.
		/// </summary>
		public static new GameObject Parent { get { return tooltip_.Parent; } }
		public static new _tooltip_unit_command Tooltip { get { return tooltip_; } }
		public static new bool Enabled { get { return null != tooltip_; } }

		/// <summary>
		/// Must stay separate from the base Hide, which would deactivate the UnitCommand tooltip
		/// instead of this one.
		/// </summary>
		public static new void Hide()
		{
			if( Enabled )
			{
				UIHelper.SetActive( tooltip_.gameObject, false );
				tooltip_.Parent = null;
			}
		}

		public static void Initialize()
		{
			// Reads from WarcloudApp.BF.SH, while every other kind here reads from
			// WarcloudApp.BC.SH.
			tooltip_ = WarcloudApp.BF.SH.DeployUnitCommand.GetComponent<_tooltip_unit_command>();
		}
		
		public static void ShowHeal( _SelectBattleUnit sbu )
		{
			Show( sbu );
			tooltip_.SetHeal();
		}
		
		public static void ShowRevive( _SelectBattleUnit sbu )
		{
			Show( sbu );
			tooltip_.SetRevive();
		}
		
		private static void Show( _SelectBattleUnit sbu )
		{
			if( false == Enabled )
			{
				Initialize();
			}
			
			tooltip_.SetActive( true );
			// No owner GameObject is recorded, so Parent stays null while shown. The selected
			// column unit is passed through SetColumnHandler instead.
			tooltip_.Parent = null;
			tooltip_.SetColumnHandler( sbu );
		}
	}
}
