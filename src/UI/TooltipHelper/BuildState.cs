/*
 * Puts a waiting bar over a building or a unit, taken from a shared pool. Both CO_Show overloads
 * go through ShowOver, which only places the bar. Unlike the other balloons, it is given no data
 * about its owner.
 */
using UnityEngine;
using System.Collections;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The waiting bar over a building or unit while its request is on the way to the server.
	/// </summary>
	public class BuildState : DynamicBase<_tooltip_build_state>
	{
		private static ObjectPool mPool = new ObjectPool();

		public static BuildState Alloc()
		{
			BuildState obj = mPool.Alloc() as BuildState;
			if ( obj == null )
			{
				obj = new BuildState();
				mPool.Add( obj );
			}
			return obj;
		}

		public void Free()
		{
			Hide();
			mPool.Free( this );
		}

		protected override IEnumerator CO_Show( BuildingControl _owner )
		{
			ShowOver( _owner.gameObject );
			yield return null;
		}

		protected override IEnumerator CO_Show( UnitControl _owner )
		{
			ShowOver( _owner.gameObject );
			yield return null;
		}

		/// <summary>
		/// Init runs only when the panel is created, so a reused bar keeps its earlier setup. After
		/// that, the bar is turned on and pinned above the owner.
		/// </summary>
		void ShowOver( GameObject _owner )
		{
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_build_state( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_tooltip_build_state>();
				tooltip_.Init();
			}

			if ( tooltip_ != null )
			{
				tooltip_.SetActive( true );
				tooltip_.Parent = _owner;
				tooltip_.AdjustPositionSpriteTop( WarcloudApp.BC.Cameras.mainCamera );
			}
		}
	}
}
