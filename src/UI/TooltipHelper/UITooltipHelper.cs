/*
 * Pooled wrappers for in-world tooltips, each a DynamicBase subclass bound to one UI component
 * type. Alloc reuses a pooled wrapper or creates one and adds it to its class's pool, and Free
 * hides the wrapper and returns it. Each CO_Show override builds the tooltip object under the main
 * tooltip root the first time, while self_ is null and the wrapper is not Enabled. It then
 * activates the tooltip, parents it to the owner, positions it above the owner through the main
 * camera and fills it with the owner's data. Every coroutine yields once at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI.TooltipHelper
{
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	public class BuildRefinery : DynamicBase<_tooltip_refinery>
	{
		/// <summary>
		/// Static, so one pool is shared by every BuildRefinery wrapper.
		/// </summary>
		private static ObjectPool mPool = new ObjectPool();
		
		/// <summary>
		/// A null from the pool means none is free; the new wrapper is handed to the pool with Add
		/// before it is returned.
		/// </summary>
		public static BuildRefinery Alloc()
		{
			BuildRefinery obj = mPool.Alloc() as BuildRefinery;
			if ( obj == null )
			{
				obj = new BuildRefinery();
				mPool.Add( obj );
			}
			return obj;
		}
		
		/// <summary>
		/// Hides first, then returns the wrapper to the pool for a later Alloc.
		/// </summary>
		public void Free()
		{
			Hide();
			mPool.Free( this );
		}
		
		protected override IEnumerator	CO_Show( BuildingControl _owner )
		{
			// Creation and Init happen once; later shows reuse self_ and tooltip_.
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_build_refinery( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_tooltip_refinery>();
				tooltip_.Init();
			}
			
			if ( tooltip_ != null )
			{
				// Only towers get an offset. At level 2 or below it is 60 for a US force and 50
				// otherwise; above level 2 it is 30 for US and 60 otherwise. Other buildings keep
				// 0.
				float adjustY = 0.0f;
				
				if(_owner.isTower == true)
				{
					int buildingLevel = _owner.building_.jvalue_.level;
					if(buildingLevel <= 2)
					{
						// 하급 자원말풍선 준비중
						if(TypeUtil.isUS(Mode.me.force.nationality) == true)
						{
							adjustY = 60.0f;
						}
						else
						{
							adjustY = 50.0f;
						}
					}
					else
					{
						// 중급 이상
						if(TypeUtil.isUS(Mode.me.force.nationality) == true)
						{
							adjustY = 30.0f;
						}
						else
						{
							adjustY = 60.0f;
						}
					}
				}
				
				// The parent is set before positioning, so the top-sprite position is computed
				// relative to the owner.
				tooltip_.MakeThisActive();
				tooltip_.SetActive( true );
				tooltip_.Parent = _owner.gameObject;
				tooltip_.AdjustPositionSpriteTopEx( WarcloudApp.BC.Cameras.mainCamera, adjustY );
				tooltip_.SetBuilding( _owner );
			}
			
			yield return null;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	public class UnitBalloon : DynamicBase<_tooltip_unit_balloon>
	{
		private static ObjectPool mPool = new ObjectPool();
		
		public static UnitBalloon Alloc()
		{
			UnitBalloon obj = mPool.Alloc() as UnitBalloon;
			if ( obj == null )
			{
				obj = new UnitBalloon();
				mPool.Add( obj );
			}
			return obj;
		}
		
		public void Free()
		{
			Hide();
			mPool.Free( this );
		}
		
		protected override IEnumerator	CO_Show( UnitControl _owner )
		{
			// A missing or inactive owner ends the coroutine without showing anything.
			if ( _owner == null || _owner.gameObject == null || !_owner.gameObject.activeInHierarchy )
			{
				yield break;
			}			
			
			// Exceptions are swallowed and only logged when DebugHelper.enableLog is set, and the
			// coroutine still yields once.
			try
			{
				if ( !Enabled && self_ == null )
				{
					self_ = WarcloudApp.Main.Script.Create_tooltip_unit_balloon( WarcloudApp.Main.ToolTipObject );
					tooltip_ = self_.GetComponent<_tooltip_unit_balloon>();
					tooltip_.Init();
				}
				
				if ( tooltip_ != null )
				{
					// Active state and parent are written only when they differ, so repeated shows
					// on the same unit just reposition and refresh.
					if ( !tooltip_.gameObject.activeInHierarchy )
					{
						tooltip_.SetActive(true);
					}
					
					if ( tooltip_.Parent != _owner.gameObject )
					{
						tooltip_.Parent = _owner.gameObject;
					}
					
					tooltip_.AdjustPositionSpriteTop( WarcloudApp.BC.Cameras.mainCamera );
					tooltip_.ResetUnitInfo( _owner );
				}
			}
			catch(Exception e)
			{
				if(DebugHelper.enableLog)
				{
					Debug.LogWarning(e);
				}
			}			
			
			yield return null;
		}
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	public class UnitChat : DynamicBase<_unit_chat_panel>
	{
		private static ObjectPool mPool = new ObjectPool();
		
		public static UnitChat Alloc()
		{
			UnitChat obj = mPool.Alloc() as UnitChat;
			if ( obj == null )
			{
				obj = new UnitChat();
				mPool.Add( obj );
			}
			return obj;
		}
		
		public void Free()
		{
			Hide();
			mPool.Free( this );
		}
		
		protected override IEnumerator	CO_Show( UnitControl _owner )
		{
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_unit_chat( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_unit_chat_panel>();
				// The chat panel gets no Init call; its scale is forced to one, and no owner data
				// is filled in.
				tooltip_.transform.localScale = Vector3.one;
			}
			
			if ( tooltip_ != null )
			{
				tooltip_.SetActive(true);
				tooltip_.Parent = _owner.gameObject;
				tooltip_.AdjustPositionSpriteTop( WarcloudApp.BC.Cameras.mainCamera ); 
			}
			
			yield return null;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	public class HelpBuild : DynamicBase<_tooltip_help_build>
	{
		private static ObjectPool mPool = new ObjectPool();
		
		public static HelpBuild Alloc()
		{
			HelpBuild obj = mPool.Alloc() as HelpBuild;
			if ( obj == null )
			{
				obj = new HelpBuild();
				mPool.Add( obj );
			}
			return obj;
		}
		
		public void Free()
		{
			Hide();
			mPool.Free( this );
		}
		
		protected override IEnumerator	CO_Show( BuildingControl _owner )
		{
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_help_build( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_tooltip_help_build>();
				tooltip_.Init();
			}
			
			if ( tooltip_ != null )
			{
				tooltip_.SetActive( true );
				tooltip_.Parent = _owner.gameObject;
				// Lifted by half a tile height above the building's top sprite.
				tooltip_.AdjustPositionSpriteTopEx( WarcloudApp.BC.Cameras.mainCamera, WarcloudApp.TileHeight * 0.5f );
				tooltip_.ResetBuildInfo( _owner );
			}
			
			yield return null;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	public class HelpUnit : DynamicBase<_tooltip_help_unit>
	{
		private static ObjectPool mPool = new ObjectPool();
		
		public static HelpUnit Alloc()
		{
			HelpUnit obj = mPool.Alloc() as HelpUnit;
			if ( obj == null )
			{
				obj = new HelpUnit();
				mPool.Add( obj );
			}
			return obj;
		}
		
		public void Free()
		{
			Hide();
			mPool.Free( this );
		}
		
		protected override IEnumerator	CO_Show( UnitControl _owner )
		{
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_help_unit( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_tooltip_help_unit>();
				tooltip_.Init();
			}
			
			if ( tooltip_ != null )
			{
				tooltip_.SetActive( true );
				tooltip_.Parent = _owner.gameObject;
				tooltip_.AdjustPositionSpriteTopEx( WarcloudApp.BC.Cameras.mainCamera, WarcloudApp.TileHeight * 0.5f );
				tooltip_.ResetUnitInfo( _owner );
			}
			
			yield return null;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	public class HelpNeighborSupport : DynamicBase<_tooltip_help_neighbor_support>
	{
		private static ObjectPool mPool = new ObjectPool();
		
		public static HelpNeighborSupport Alloc()
		{
			HelpNeighborSupport obj = mPool.Alloc() as HelpNeighborSupport;
			if ( obj == null )
			{
				obj = new HelpNeighborSupport();
				mPool.Add( obj );
			}
			return obj;
		}
		
		public void Free()
		{
			Hide();
			mPool.Free( this );
		}
		
		/// <summary>
		/// Neighbor id passed to SetNeighbor by every show; it stays null unless SetInfo was called
		/// first. SetInfo keeps only the id, not the supports list.
		/// </summary>
		private string mNeighborID = null;
		
		public void SetInfo(string neighborID, List<JsonNeighborSupport> _supports)
		{
			mNeighborID = neighborID;
		}
		
		/// <summary>
		/// Lazy creation shared by the three CO_Show overloads.
		/// </summary>
		private void InitTooltip()
		{
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_help_neighbor_support( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_tooltip_help_neighbor_support>();
				tooltip_.Init();
			}			
		}
		protected override IEnumerator	CO_Show( BuildingControl _owner )
		{
			InitTooltip();
			
			if ( tooltip_ != null )
			{
				tooltip_.SetActive( true );
				tooltip_.Parent = _owner.gameObject;
				// A building owner gets no vertical offset, while a unit owner is lifted by half a
				// tile.
				tooltip_.AdjustPositionSpriteTopEx( WarcloudApp.BC.Cameras.mainCamera, 0.0f );
				tooltip_.SetNeighbor(mNeighborID);
			}
			
			yield return null;
		}			
		
		protected override IEnumerator	CO_Show( UnitControl _owner )
		{
			InitTooltip();
			
			if ( tooltip_ != null )
			{
				tooltip_.SetActive( true );
				tooltip_.Parent = _owner.gameObject;
				tooltip_.AdjustPositionSpriteTopEx( WarcloudApp.BC.Cameras.mainCamera, WarcloudApp.TileHeight * 0.5f );
				tooltip_.SetNeighbor(mNeighborID);
			}
			
			yield return null;
		}
		
		/// <summary>
		/// Shows at a world point with no parent. z is the common building depth at pos minus 5,
		/// which places the tooltip at a depth offset from buildings at that point.
		/// </summary>
		protected override IEnumerator	CO_Show( Vector3 pos )
		{
			InitTooltip();
			
			if ( tooltip_ != null )
			{
				tooltip_.SetActive( true );
				tooltip_.Parent = null;
				Vector3 adjustPos = pos;
				adjustPos.z = Util.GetCommonBuildingDepthZ(pos) - 5.0f;
				tooltip_.transform.position = adjustPos;
				tooltip_.SetNeighbor(mNeighborID);
			}
			
			yield return null;
		}
	}
	
}
